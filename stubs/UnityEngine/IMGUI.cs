// Part of the headless stand-in for the Unity engine: the immediate-mode GUI types, which draw nothing (OnGUI is never sent).
namespace UnityEngine
{
    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;

        public RectOffset()
        {
        }

        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }
    }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public TextAnchor alignment;
        public int fontSize;
        public RectOffset padding = new RectOffset();
    }

    public class GUIContent
    {
        public string text;
        public Texture image;
        public string tooltip;

        public GUIContent()
        {
        }

        public GUIContent(string text)
        {
            this.text = text;
        }
    }

    /// <summary>
    /// Only Label is provided here and it draws nothing, whereas Unity's GUI also has Button, Box
    /// and TextField, and draws labels during OnGUI.
    /// </summary>
    public static class GUI
    {
        public static void Label(Rect position, string text)
        {
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
        }

        public static void Label(Rect position, GUIContent content)
        {
        }

        public static void Label(Rect position, GUIContent content, GUIStyle style)
        {
        }
    }
}
