using System;

namespace TabTale
{
    /// <summary>
    /// A popup by its prefab path; it tells when the popup opens and when it has closed.
    /// </summary>
    public class AppModalHandle : IModalHandle
    {
        public string Path { get; private set; }
        public IModalMaskType MaskType { get; private set; }
        public AppModalView AppModalView { get; set; }

        public event Action OpenHandlerEvent;
        public event Action CloseHandlerEvent;

        public AppModalHandle(string path, IModalMaskType maskType)
        {
            Path = path;
            MaskType = maskType;
        }

        public void Opened(AppModalView view)
        {
            AppModalView = view;
            if (OpenHandlerEvent != null)
            {
                OpenHandlerEvent();
            }
        }

        public void Closed()
        {
            if (CloseHandlerEvent != null)
            {
                CloseHandlerEvent();
            }
        }
    }

    /// <summary>
    /// A popup shown with the data it presents.
    /// </summary>
    public class AppModalHandle<T> : AppModalHandle
    {
        public T Data { get; private set; }

        public AppModalHandle(string path, T data) : base(path, IModalMaskType.Masked)
        {
            Data = data;
        }
    }
}
