// Part of the headless stand-in for the Unity engine: the built-in layers by name.
namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public static int NameToLayer(string layerName)
        {
            return System.Array.IndexOf(builtIn, layerName);
        }
    }
}
