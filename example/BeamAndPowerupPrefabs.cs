using UnityEngine;

namespace Example
{
    /// <summary>
    /// The prefabs of the watcher with its beam, and of the power-up lying at a seat.
    /// </summary>
    public static class BeamAndPowerupPrefabs
    {
        public static void Register()
        {
            Engine.RegisterPrefab("Prefabs/watcher_jon", BuildWatcher);
            Engine.RegisterPrefab("Prefabs/principal", BuildWatcher);
            Engine.RegisterPrefab("Prefabs/Pickup", BuildPickup);
        }

        /// <summary>
        /// The watcher, his warning mark, the toy he hides while he watches, and his beam with one
        /// hidden look per beam.
        /// </summary>
        private static void BuildWatcher(GameObject root)
        {
            Watcher watcher = root.AddComponent<Watcher>();
            watcher.animator = root.AddComponent<Animator>();
            watcher.elementsForHide.Add(Scenes.Child("Toy", root.transform));
            Scenes.Child("Watcher_warning", root.transform);
            watcher.watcherBeam = Scenes.Add<WatcherBeam>("WatcherBeam", root.transform);
            Scenes.Child("NormalBeam", watcher.watcherBeam.transform).SetActive(false);
            Scenes.Child("RedBeam", watcher.watcherBeam.transform).SetActive(false);
        }

        private static void BuildPickup(GameObject root)
        {
            root.AddComponent<Pickup>();
            root.AddComponent<Powerup>();
        }
    }
}
