using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// What Unity builds from the game's scenes and prefabs, built here in code: just the objects,
    /// components, names and references that the game's code looks up.
    /// </summary>
    public static class Scenes
    {
        public const string First = "Start";

        public static void RegisterAll()
        {
            Engine.RegisterScene(First, BuildStart);
        }

        public static T Add<T>(string name, Transform parent) where T : Component
        {
            GameObject go = new GameObject(name);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            return go.AddComponent<T>();
        }

        public static GameObject Child(string name, Transform parent)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>
        /// The first scene: the context view, the start's definitions, and the privacy settings
        /// button.
        /// </summary>
        private static void BuildStart()
        {
            new GameObject("Context").AddComponent<GameContextView>();
            new GameObject("LoadingDefinitions").AddComponent<LoadingDefinitions>();

            PrivacySettingsCanvas privacy = Add<PrivacySettingsCanvas>("PrivacySettingsCanvas", null);
            Button button = Add<Button>("PrivacySettingsButton", privacy.transform);
            button.onClick.AddListener(privacy.OnClickPrivacySettings);
        }
    }
}
