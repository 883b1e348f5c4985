/// <summary>
/// Set while a level is played from an event, so that the map opens the event popup on return.
/// </summary>
public static class EventModeGlobalVars
{
    public static bool isLevelEventMode;
}
