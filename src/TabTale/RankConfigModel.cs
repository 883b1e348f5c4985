namespace TabTale
{
    /// <summary>
    /// The player ranks.
    /// </summary>
    public class RankConfigModel : ConfigModel<RankConfigData>
    {
    }
}
