// Part of the headless stand-in for the Unity engine: GameObject (components, active state, tags, Find).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;
        internal SceneData m_Scene;
        internal string m_Tag = "Untagged";
        /// <summary>
        /// A plain field in this stub that takes any int, unlike Unity, whose layer setter rejects
        /// values outside 0 to 31 with an error.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, typeof(Transform), Engine.assetMode, Engine.assetMode ? null : Engine.CurrentScene)
        {
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        internal GameObject(string name, Type transformType, bool asset, SceneData scene)
        {
            m_Name = name;
            m_IsAsset = asset;
            m_Scene = scene;
            Transform t = (Transform)Activator.CreateInstance(transformType, true);
            t.m_GameObject = this;
            m_Components.Add(t);
            if (!asset)
            {
                Engine.objects.Add(this);
            }
        }

        public Transform transform
        {
            get { return (Transform)m_Components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform p = transform.m_Parent;
                return m_ActiveSelf && (p == null || p.gameObject.activeInHierarchy);
            }
        }

        public string tag
        {
            get { return m_Tag; }
            // Any string is stored here, unlike Unity, which throws when the tag is not defined in
            // the project's tag list.
            set { m_Tag = value; }
        }

        public Scene scene
        {
            get { return new Scene(m_Scene); }
        }

        public bool CompareTag(string tag)
        {
            return m_Tag == tag;
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            if (!m_IsAsset && !m_Destroyed && was != activeInHierarchy)
            {
                Engine.ActiveChanged(this, !was);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return AddComponentInternal(componentType, true);
        }

        internal Component AddComponentInternal(Type type, bool wake)
        {
            // A plain Transform type never adds a second component: the existing transform is
            // returned. Unity instead logs an error and returns null. A subtype replaces the
            // transform and keeps its parent, children and local values.
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (!type.IsInstanceOfType(transform))
                {
                    ReplaceTransform(type);
                }
                return transform;
            }
            if (wake)
            {
                foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                {
                    foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    {
                        if (req != null && GetComponent(req) == null)
                        {
                            AddComponentInternal(req, true);
                        }
                    }
                }
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (!m_IsAsset && c is MonoBehaviour mb)
            {
                Engine.behaviours.Add(mb);
            }
            if (wake && !m_IsAsset && Engine.deferDepth == 0 && c is Behaviour b && activeInHierarchy)
            {
                Engine.Wake(b);
            }
            return c;
        }

        private void ReplaceTransform(Type type)
        {
            Transform old = transform;
            Transform t = (Transform)Activator.CreateInstance(type, true);
            t.m_GameObject = this;
            t.m_Parent = old.m_Parent;
            t.m_Children = old.m_Children;
            t.m_LocalPosition = old.m_LocalPosition;
            t.m_LocalRotation = old.m_LocalRotation;
            t.m_LocalScale = old.m_LocalScale;
            foreach (Transform child in t.m_Children)
            {
                child.m_Parent = t;
            }
            if (t.m_Parent != null)
            {
                t.m_Parent.m_Children[t.m_Parent.m_Children.IndexOf(old)] = t;
            }
            old.m_Children = new List<Transform>();
            old.m_Destroyed = true;
            m_Components[0] = t;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        /// <summary>
        /// The first component whose class has the given name.
        /// </summary>
        public Component GetComponent(string type)
        {
            return m_Components.Find(c => c.GetType().Name == type);
        }

        public Component[] GetComponents(Type type)
        {
            return m_Components.FindAll(c => type.IsInstanceOfType(c)).ToArray();
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            foreach (Component c in m_Components)
            {
                if (c is T t)
                {
                    result.Add(t);
                }
            }
            return result.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> result = new List<T>();
            CollectInChildren(this, includeInactive, result);
            return result.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.m_Components)
            {
                if (c is T t)
                {
                    result.Add(t);
                }
            }
            foreach (Transform child in go.transform.m_Children)
            {
                CollectInChildren(child.gameObject, includeInactive, result);
            }
        }

        /// <summary>
        /// Walks up the parents without checking active state, unlike Unity, which skips inactive
        /// objects here by default.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.m_Parent)
            {
                foreach (Component c in t.gameObject.m_Components)
                {
                    if (c is T found)
                    {
                        return found;
                    }
                }
            }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            bool rootOnly = name.StartsWith("/");
            string[] parts = name.TrimStart('/').Split('/');
            foreach (GameObject go in Engine.objects)
            {
                if (go.m_Destroyed || go.m_Name != parts[parts.Length - 1] || !go.activeInHierarchy)
                {
                    continue;
                }
                Transform t = go.transform.m_Parent;
                bool match = true;
                for (int i = parts.Length - 2; i >= 0 && match; i--)
                {
                    match = t != null && t.gameObject.m_Name == parts[i];
                    t = t?.m_Parent;
                }
                if (match && (!rootOnly || t == null))
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindWithTag(tag);
        }

        /// <summary>
        /// A tag that is not defined gives an empty result here, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.objects.FindAll(go => !go.m_Destroyed && go.m_Tag == tag && go.activeInHierarchy).ToArray();
        }
    }
}
