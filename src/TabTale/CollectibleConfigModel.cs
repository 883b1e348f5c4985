namespace TabTale
{
    /// <summary>
    /// The collectibles.
    /// </summary>
    public class CollectibleConfigModel : ConfigModel<CollectibleConfigData>
    {
    }
}
