using System.Collections.Generic;
using UnityEngine;

namespace TabTale
{
    /// <summary>
    /// Shows each popup from its prefab, or from the pool when it holds a copy, over what is shown;
    /// a closed popup goes back to the pool or is destroyed.
    /// </summary>
    public class ModalityManager : IModalityManager
    {
        [Inject]
        public ObjectPool objectPool { get; set; }

        public List<AppModalView> shown = new List<AppModalView>();

        public bool IsModalPresent
        {
            get
            {
                shown.RemoveAll(view => view == null);
                return shown.Count > 0;
            }
        }

        public void Add(IModalHandle handle, bool overlay, bool animate = false)
        {
            GameObject popup = objectPool.Take(handle.Path);
            if (popup == null)
            {
                GameObject prefab = Resources.Load(handle.Path) as GameObject;
                if (prefab == null)
                {
                    Debug.LogError("No popup at " + handle.Path);
                    return;
                }
                popup = Object.Instantiate(prefab);
            }
            AppModalView view = popup.GetComponent<AppModalView>() ?? popup.AddComponent<AppModalView>();
            view.handle = handle;
            view.manager = this;
            shown.Add(view);
            popup.SetActive(true);
            handle.Opened(view);
        }

        public void Remove(AppModalView view)
        {
            shown.Remove(view);
            if (!objectPool.Return(view.handle.Path, view.gameObject))
            {
                Object.Destroy(view.gameObject);
            }
            view.handle.Closed();
        }
    }
}
