/*
 * Shared static game definitions: the cheater and game-mode enums, the resource paths of popup
 * prefabs for the map and the level screens, and a few mutable global values.
 */
using System.Collections.Generic;

public class GameDefinitions
{
    public enum Cheaters
    {
        NONE,
        TOM,
        TAMMY
    }

    public enum GameModes
    {
        BASIC,
        ANGER_MANAGEMENT,
        FIRST_TO_FINISH,
        NOWHERE_TO_RUN,
        BELLY_RUMBLE,
        RIOT,
        EVENT_MODE
    }

    /// <summary>
    /// Starts empty; nothing in this class adds entries.
    /// </summary>
    public static Dictionary<GameModes, string> objectives = new Dictionary<GameModes, string>();

    public static string[] modalityPopupsForPoolMap = new string[]
    {
        "Prefabs/Popup/Map/PreLevelPopup",
        "Prefabs/Popup/Map/SettingsPopup",
        "Prefabs/Popup/Map/Shop",
        "Prefabs/Popup/Map/CharacterSelectionPopup",
        "Prefabs/Popup/Map/RateUsPopUp",
        "Prefabs/Popup/Map/DailyRewardPopUp",
        "Prefabs/Popup/Map/PromptPopup",
        "Prefabs/Facebook/ModalFacebookPermissionPopup",
        "Prefabs/Popup/Map/CreditsPanel",
        "Prefabs/Popup/Map/AllCharactersPopUp",
        "Prefabs/Popup/UnlockDoor",
        "Prefabs/Popup/Map/SelectHeroPopup"
    };

    public static string[] modalityPopupsForPoolLevel = new string[]
    {
        "Prefabs/Popup/Level/PausePanel",
        "Prefabs/Popup/Level/ReviveScreen",
        "Prefabs/Popup/Level/EndScreen",
        "Prefabs/Popup/Level/BigCountdown",
        "Prefabs/Popup/Level/PrelevelBooster"
    };

    /// <summary>
    /// These static values are process-wide and mutable, so they keep whatever was last set across
    /// scene loads.
    /// </summary>
    public static bool sharedImageHolderLoaded = false;
    public static Cheaters selectedCheater = Cheaters.NONE;
    /// <summary>
    /// Grades run from lowest to highest, so index 0 is "C" and index 3 is "A+".
    /// </summary>
    public static string[] votes = new string[] { "C", "B", "A", "A+" };
}
