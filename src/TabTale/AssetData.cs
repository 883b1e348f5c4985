namespace TabTale
{
    /// <summary>
    /// A named asset of an item: a prefab or an image path.
    /// </summary>
    public class AssetData
    {
        public string id;
        public string value;
        public AssetType assetType;
    }
}
