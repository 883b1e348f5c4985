using UnityEngine;

namespace Example
{
    /// <summary>
    /// The corridor: the camera that slides along the doors (the doors' controller), the doors'
    /// parent and the tiled background, the back handler; the HUD with its arrows; the door and
    /// watcher prefabs that the doors' configs name.
    /// </summary>
    public static class CorridorScene
    {
        public static void Register()
        {
            Engine.RegisterScene("Corridor", BuildCorridor);
            Engine.RegisterScene("CorridorUI", BuildCorridorUI);
            Engine.RegisterPrefab("Prefabs/Corridor/Door", BuildDoor);
            Engine.RegisterPrefab("Prefabs/Corridor/Watchers/WatcherMrsB", root => root.AddComponent<Animator>());
            Engine.RegisterPrefab("Prefabs/Corridor/Watchers/WatcherMrK", root => root.AddComponent<Animator>());
        }

        private static void BuildCorridor()
        {
            GameObject camera = new GameObject("Main Camera");
            camera.AddComponent<Camera>();
            camera.transform.position = new Vector3(0f, 0f, -10f);
            DoorsController doors = camera.AddComponent<DoorsController>();
            doors.DoorsParent = new GameObject("Doors").transform;
            doors.Background = new GameObject("Background").transform;
            doors.Background.gameObject.AddComponent<MeshRenderer>();
            new GameObject("MapNativeBackHandler").AddComponent<MapNativeBackHandler>();
        }

        /// <summary>
        /// A door: the collider that a tap hits, the holder of its watcher and the watcher's
        /// warning bubble.
        /// </summary>
        private static void BuildDoor(GameObject root)
        {
            root.AddComponent<BoxCollider>().size = new Vector3(5f, 8f, 1f);
            Scenes.Child("WatcherHolder", root.transform);
            Scenes.Child("Bubble", Scenes.Child("WarningHolder", root.transform).transform);
        }

        /// <summary>
        /// The HUD, as on the map, with the arrows that move along the doors.
        /// </summary>
        private static void BuildCorridorUI()
        {
            MapScene.BuildHud(Scenes.Add<Canvas>("CorridorCanvas", null).transform, null);
        }
    }
}
