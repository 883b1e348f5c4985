using System.Collections.Generic;
using UnityEngine;

namespace TabTale
{
    /// <summary>
    /// Keeps the back key's listeners, the last added on top, and hands each press of the back key
    /// to them from the top until one handles it.
    /// </summary>
    public class BackButtonService : IBackButtonService
    {
        public List<IBackButtonListener> listeners = new List<IBackButtonListener>();

        [PostConstruct]
        public void Init()
        {
            GameObject backKey = new GameObject("BackKey");
            Object.DontDestroyOnLoad(backKey);
            backKey.AddComponent<BackKey>().service = this;
        }

        public void AddListener(IBackButtonListener listener)
        {
            listeners.Remove(listener);
            listeners.Add(listener);
        }

        public void RemoveListener(IBackButtonListener listener)
        {
            listeners.Remove(listener);
        }

        private void HandleBackButtonPress()
        {
            for (int i = listeners.Count - 1; i >= 0; i--)
            {
                if (listeners[i].HandleBackButtonPress())
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Watches the back key each frame.
        /// </summary>
        private class BackKey : MonoBehaviour
        {
            public BackButtonService service;

            void Update()
            {
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    service.HandleBackButtonPress();
                }
            }
        }
    }
}
