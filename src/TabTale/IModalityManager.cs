namespace TabTale
{
    /// <summary>
    /// Shows popups from their prefab paths, one over another.
    /// </summary>
    public interface IModalityManager
    {
        void Add(IModalHandle handle, bool closeOthers, bool animate = false);
    }
}
