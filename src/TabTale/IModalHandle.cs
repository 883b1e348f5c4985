namespace TabTale
{
    /// <summary>
    /// A popup to show: its prefab path and its mask, told when it opens and when it has closed.
    /// </summary>
    public interface IModalHandle
    {
        string Path { get; }
        IModalMaskType MaskType { get; }
        void Opened(AppModalView view);
        void Closed();
    }
}
