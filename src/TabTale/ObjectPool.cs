using System.Collections.Generic;
using UnityEngine;

namespace TabTale
{
    /// <summary>
    /// Keeps made but hidden copies of the prefabs in it, so that showing one again makes nothing
    /// new; they live across scenes.
    /// </summary>
    public class ObjectPool
    {
        private readonly Dictionary<string, List<GameObject>> pool = new Dictionary<string, List<GameObject>>();

        public bool IsInPool(string path)
        {
            return pool.ContainsKey(path);
        }

        public void AddToPool(string path, int count)
        {
            List<GameObject> copies;
            if (!pool.TryGetValue(path, out copies))
            {
                copies = pool[path] = new List<GameObject>();
            }
            GameObject prefab = Resources.Load(path) as GameObject;
            for (int i = 0; i < count && prefab != null; i++)
            {
                GameObject copy = Object.Instantiate(prefab);
                copy.SetActive(false);
                Object.DontDestroyOnLoad(copy);
                copies.Add(copy);
            }
        }

        public void RemoveFromPool(string path)
        {
            List<GameObject> copies;
            if (pool.TryGetValue(path, out copies))
            {
                copies.ForEach(copy => Object.Destroy(copy));
                pool.Remove(path);
            }
        }

        /// <summary>
        /// A hidden copy of the prefab, or null when the pool has none free.
        /// </summary>
        public GameObject Take(string path)
        {
            List<GameObject> copies;
            if (!pool.TryGetValue(path, out copies))
            {
                return null;
            }
            return copies.Find(copy => copy != null && !copy.activeSelf);
        }

        /// <summary>
        /// Takes back a copy made by the pool, hidden; false for anything else.
        /// </summary>
        public bool Return(string path, GameObject copy)
        {
            List<GameObject> copies;
            if (!pool.TryGetValue(path, out copies) || !copies.Contains(copy))
            {
                return false;
            }
            copy.SetActive(false);
            return true;
        }
    }
}
