namespace TabTale
{
    /// <summary>
    /// What an asset's path names: a prefab or an image.
    /// </summary>
    public enum AssetType
    {
        Prefab,
        Image
    }
}
