using TabTale;

/// <summary>
/// Brings the level's power-ups into play and runs them.
/// </summary>
public class PowerupManager : GameView
{
    public Powerup activePower;

    public void ForcePowerupQuitOnReviveStart()
    {
    }
}
