/// <summary>
/// The game's sounds, by name.
/// </summary>
public class CustomSoundMapping
{
    /// <summary>
    /// Screen.Print shows these names as the keys of the SoundManager's playing loops.
    /// </summary>
    public enum Map
    {
        /// <summary>
        /// Enum values follow declaration order from zero, so inserting a name shifts every value
        /// after it.
        /// </summary>
        MusicStartScreen,
        MusicMenu,
        GameMusic,
        MusicPowerupTom,
        MenuTap,
        MenuClose,
        TapLevelOnMap,
        MapStarsAnimation,
        GiftOpen,
        GiftShakeLoop,
        CoinCounterLoop,
        GarfieldEats,
        LevelBusted,
        LevelWinBig,
        LevelWinSmall,
        Star1,
        Star2,
        Star3,
        Revive,
        PowerupOdieDistract,
        TomAppear,
        TomLeave
    }
}
