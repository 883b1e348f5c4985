using System.Collections.Generic;

namespace TabTale
{
    /// <summary>
    /// Keeps the back key's listeners, the last added on top.
    /// </summary>
    public class BackButtonService : IBackButtonService
    {
        public List<IBackButtonListener> listeners = new List<IBackButtonListener>();

        public void AddListener(IBackButtonListener listener)
        {
            listeners.Remove(listener);
            listeners.Add(listener);
        }

        public void RemoveListener(IBackButtonListener listener)
        {
            listeners.Remove(listener);
        }
    }
}
