namespace TabTale
{
    /// <summary>
    /// Shows popups from their prefab paths, one over another.
    /// </summary>
    public interface IModalityManager
    {
        bool IsModalPresent { get; }

        void Add(IModalHandle handle, bool overlay, bool animate = false);
    }
}
