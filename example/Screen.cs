using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// What the player would see: the active objects, with their texts, images and buttons.
    /// </summary>
    public static class Screen
    {
        public static string Describe()
        {
            StringBuilder sb = new StringBuilder();
            foreach (GameObject root in Engine.RootObjects())
            {
                Describe(root.transform, 0, sb);
            }
            return sb.ToString();
        }

        public static void Print()
        {
            Console.WriteLine("--- screen (" + Application.loadedLevelName + ") ---");
            Console.Write(Describe());
        }

        private static void Describe(Transform t, int depth, StringBuilder sb)
        {
            if (!t.gameObject.activeSelf)
            {
                return;
            }
            List<string> parts = new List<string>();
            Text text = t.GetComponent<Text>();
            if (text != null)
            {
                parts.Add("\"" + text.text + "\"");
            }
            Image image = t.GetComponent<Image>();
            if (image != null && image.sprite != null)
            {
                parts.Add("image " + image.sprite.name);
            }
            Button button = t.GetComponent<Button>();
            if (button != null)
            {
                parts.Add(button.interactable ? "button" : "button (disabled)");
            }
            sb.Append(new string(' ', depth * 2)).Append(t.name);
            if (parts.Count > 0)
            {
                sb.Append(": ").Append(string.Join(", ", parts));
            }
            sb.AppendLine();
            foreach (Transform child in t)
            {
                Describe(child, depth + 1, sb);
            }
        }
    }
}
