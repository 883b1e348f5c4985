namespace TabTale
{
    /// <summary>
    /// A popup by its prefab path.
    /// </summary>
    public class AppModalHandle : IModalHandle
    {
        public string Path { get; private set; }
        public IModalMaskType MaskType { get; private set; }

        public AppModalHandle(string path, IModalMaskType maskType)
        {
            Path = path;
            MaskType = maskType;
        }
    }
}
