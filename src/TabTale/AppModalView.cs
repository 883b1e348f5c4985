using UnityEngine;

namespace TabTale
{
    /// <summary>
    /// A shown popup's own handle: closing it hands it back to the modality manager.
    /// </summary>
    public class AppModalView : MonoBehaviour
    {
        public IModalHandle handle;
        public ModalityManager manager;

        public void Close()
        {
            manager.Remove(this);
        }
    }
}
