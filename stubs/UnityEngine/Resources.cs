// Part of the headless stand-in for the Unity engine: Resources (registered prefabs, text files, placeholder art) and the asset types.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            GameObject template = Engine.GetTemplate(path);
            if (template != null)
            {
                if (systemTypeInstance.IsInstanceOfType(template))
                {
                    return template;
                }
                if (typeof(Component).IsAssignableFrom(systemTypeInstance))
                {
                    return template.GetComponent(systemTypeInstance);
                }
            }
            if (systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(TextAsset))
            {
                return LoadText(path);
            }
            if (systemTypeInstance == typeof(GameObject) || typeof(Component).IsAssignableFrom(systemTypeInstance) || systemTypeInstance.IsAbstract)
            {
                return null;
            }
            // For a concrete asset type with nothing at the path, this stub makes a new instance
            // once per type and path and caches it until Reset, where Unity gives null.
            string key = systemTypeInstance.FullName + ":" + path;
            if (!placeholders.TryGetValue(key, out Object asset))
            {
                asset = (Object)Activator.CreateInstance(systemTypeInstance, true);
                asset.name = path.Substring(path.LastIndexOf('/') + 1);
                placeholders[key] = asset;
            }
            return asset;
        }

        private static TextAsset LoadText(string path)
        {
            // Only .json, .txt and .bytes files are found here, where Unity also takes other text
            // extensions such as .xml or .csv; a path with none of these gives null.
            foreach (string ext in new[] { ".json", ".txt", ".bytes" })
            {
                string file = Path.Combine(Engine.ResourcesFolder, path + ext);
                if (File.Exists(file))
                {
                    byte[] bytes = File.ReadAllBytes(file);
                    TextAsset t = new TextAsset(Encoding.UTF8.GetString(bytes));
                    t.m_Bytes = bytes;
                    t.name = path.Substring(path.LastIndexOf('/') + 1);
                    return t;
                }
            }
            return null;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // The operation is complete before it is returned, where in Unity it finishes in a
            // later frame.
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }

        internal static void Reset()
        {
            placeholders.Clear();
        }
    }

    public class TextAsset : Object
    {
        internal byte[] m_Bytes;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }

        public byte[] bytes
        {
            get { return m_Bytes ?? Encoding.UTF8.GetBytes(text); }
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            return (ScriptableObject)Activator.CreateInstance(type, true);
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public class Texture2D : Texture
    {
        public Texture2D()
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height)
        {
        }

        public void SetPixel(int x, int y, Color color)
        {
        }

        public void Apply()
        {
        }
    }

    public class Sprite : Object
    {
        public Rect rect;
        public Texture2D texture;
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Vector2 mainTextureScale = Vector2.one;
    }

    public class Font : Object
    {
    }

    public class RuntimeAnimatorController : Object
    {
    }
}

namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
    }
}
