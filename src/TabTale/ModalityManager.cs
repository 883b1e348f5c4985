using System.Collections.Generic;
using UnityEngine;

namespace TabTale
{
    /// <summary>
    /// Shows each popup from its prefab, over what is shown.
    /// </summary>
    public class ModalityManager : IModalityManager
    {
        public List<GameObject> shown = new List<GameObject>();

        public void Add(IModalHandle handle, bool closeOthers, bool animate = false)
        {
            GameObject prefab = Resources.Load(handle.Path) as GameObject;
            if (prefab == null)
            {
                Debug.LogError("No popup at " + handle.Path);
                return;
            }
            shown.Add(Object.Instantiate(prefab));
        }
    }
}
