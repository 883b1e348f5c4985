namespace TabTale
{
    /// <summary>
    /// A popup to show: its prefab path and its mask.
    /// </summary>
    public interface IModalHandle
    {
        string Path { get; }
        IModalMaskType MaskType { get; }
    }
}
