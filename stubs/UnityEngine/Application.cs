// Part of the headless stand-in for the Unity engine: Application (scene loads, recorded Quit/OpenURL) and Handheld (recorded movies).
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public static class Application
    {
        private static string s_PersistentDataPath;

        // Not Unity API: what the game asked for, readable by tests; cleared by Engine.Reset.
        public static bool quitRequested;
        public static readonly List<string> openedUrls = new List<string>();

        /// <summary>
        /// platform and version are writable fields here instead of Unity's read-only properties,
        /// and isEditor and isPlaying below are fixed at false and true.
        /// </summary>
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static string version = "1.0";
        public static int targetFrameRate = -1;
        public static string loadedLevelName { get; internal set; } = "";
        public static int loadedLevel { get; internal set; } = -1;

        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;

        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null)
                {
                    s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "unity-headless", "persistent");
                    Directory.CreateDirectory(s_PersistentDataPath);
                }
                return s_PersistentDataPath;
            }
            // Unity gives persistentDataPath no setter.
            set { s_PersistentDataPath = value; }
        }

        /// <summary>
        /// Quit only sets quitRequested and nothing stops, whereas a Unity player exits.
        /// </summary>
        public static void Quit()
        {
            quitRequested = true;
        }

        public static void OpenURL(string url)
        {
            openedUrls.Add(url);
        }

        public static void LoadLevel(string name)
        {
            Engine.LoadScene(name, false);
        }

        public static void LoadLevel(int index)
        {
            Engine.LoadScene(index, null, false);
        }

        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            return Engine.LoadSceneAsync(Engine.SceneIndex(levelName), levelName, false);
        }

        public static AsyncOperation LoadLevelAsync(int index)
        {
            return Engine.LoadSceneAsync(index, null, false);
        }

        public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
        {
            return Engine.LoadSceneAsync(Engine.SceneIndex(levelName), levelName, true);
        }

        internal static void Reset()
        {
            quitRequested = false;
            openedUrls.Clear();
            platform = RuntimePlatform.Android;
            version = "1.0";
            targetFrameRate = -1;
            loadedLevelName = "";
            loadedLevel = -1;
        }
    }

    public enum FullScreenMovieControlMode
    {
        Full,
        Minimal,
        CancelOnInput,
        Hidden
    }

    public enum FullScreenMovieScalingMode
    {
        None,
        AspectFit,
        AspectFill,
        Fill
    }

    public static class Handheld
    {
        // Not Unity API: the paths of the movies asked for, in order; cleared by Engine.Reset.
        public static readonly List<string> playedMovies = new List<string>();

        public static void PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            // Only records the path: no movie plays and the call returns at once.
            playedMovies.Add(path);
        }

        public static void PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
        {
            PlayFullScreenMovie(path, bgColor, controlMode, FullScreenMovieScalingMode.AspectFit);
        }

        internal static void Reset()
        {
            playedMovies.Clear();
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
    }
}
