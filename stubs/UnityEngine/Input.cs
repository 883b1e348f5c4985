// Part of the headless stand-in for the Unity engine: Input, whose state the host sets for a frame.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only some of Unity's key codes are defined here, so a key that Unity has but this list lacks
    /// cannot be named.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
        public int tapCount;
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        private static readonly List<Touch> touches = new List<Touch>();

        /// <summary>
        /// Unlike Unity, where this follows the real pointer, it changes only through
        /// SetMousePosition and is zero after Reset.
        /// </summary>
        public static Vector3 mousePosition { get; private set; }

        public static int touchCount
        {
            get { return touches.Count; }
        }

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return up.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return GetKey(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return GetKeyDown(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return GetKeyUp(KeyCode.Mouse0 + button);
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        // Host calls (not Unity API). Down/up flags and touches last until the end of the next Engine.Frame.
        public static void SetKeyDown(KeyCode key)
        {
            SetKey(key, true);
            down.Add(key);
        }

        public static void SetKeyUp(KeyCode key)
        {
            SetKey(key, false);
            up.Add(key);
        }

        /// <summary>
        /// Key states come only from these host calls, never from a device as in Unity; pressing a
        /// key that is already held sets no new down flag.
        /// </summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && held.Add(key))
            {
                down.Add(key);
            }
            else if (!pressed && held.Remove(key))
            {
                up.Add(key);
            }
        }

        public static void SetMouseButton(int button, bool pressed)
        {
            SetKey(KeyCode.Mouse0 + button, pressed);
        }

        public static void SetMousePosition(Vector3 position)
        {
            mousePosition = position;
        }

        public static void SetTouches(params Touch[] frameTouches)
        {
            touches.Clear();
            touches.AddRange(frameTouches);
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            touches.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            held.Clear();
            mousePosition = Vector3.zero;
        }
    }
}
