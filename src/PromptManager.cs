/// <summary>
/// Where the social prompt was asked for: the map level last reported to it.
/// </summary>
public static class PromptManager
{
    public static int GetPromptLevelIndex { get; set; }
}
