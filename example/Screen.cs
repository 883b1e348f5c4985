/*
 * Renders the live scene as an indented text tree. Describe walks each root from
 * Engine.RootObjects depth-first and appends one line per active, unclipped object, with its text,
 * sprite, button state and, under a loading bar, its width. Print writes that tree under the
 * loaded level's name. When a context exists, it then lists the loops the SoundManager reports as
 * playing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using strange.extensions.context.impl;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// What the player would see: the active objects, with their texts, images and buttons.
    /// </summary>
    public static class Screen
    {
        /// <summary>
        /// One StringBuilder is shared across all roots, so the trees appear in the order
        /// Engine.RootObjects returns them, each root starting at depth 0.
        /// </summary>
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
            if (Context.firstContext != null)
            {
                // The first context is cast to MVCSContext, and the loops and mute flags come from
                // the SoundManager bound in its injection binder.
                SoundManager sound = ((MVCSContext)Context.firstContext).injectionBinder.GetInstance<SoundManager>();
                foreach (KeyValuePair<CustomSoundMapping.Map, SoundLayer> loop in sound.playingLoops)
                {
                    Console.WriteLine("playing " + loop.Key + " on " + loop.Value + (sound.IsLayerMuted(loop.Value) ? " (muted)" : ""));
                }
            }
        }

        /// <summary>
        /// A scroll view shows only the part of its content inside its window.
        /// </summary>
        private static bool Clipped(Transform t)
        {
            // Only a grandchild of a ScrollRect can be clipped: t's parent must be the scroll's
            // content. A missing parent or grandparent leaves scroll null, so nothing is clipped.
            ScrollRect scroll = t.parent == null || t.parent.parent == null ? null : t.parent.parent.GetComponent<ScrollRect>();
            if (scroll == null || scroll.content != t.parent)
            {
                return false;
            }
            RectTransform window = (RectTransform)scroll.transform;
            // Only the vertical axis is tested, against half the window's height. For a window
            // 1000 high centred at y 0, an object at y 600 gives 600 > 500 and is clipped, while
            // one at y 400 is shown.
            return Mathf.Abs(t.position.y - window.position.y) > window.sizeDelta.y / 2f;
        }

        private static void Describe(Transform t, int depth, StringBuilder sb)
        {
            // Returning here skips the recursion below, so an inactive or clipped object hides its
            // whole subtree as well.
            if (!t.gameObject.activeSelf || Clipped(t))
            {
                return;
            }
            List<string> parts = new List<string>();
            Text text = t.GetComponent<Text>();
            if (text != null)
            {
                parts.Add("\"" + text.text + "\"");
            }
            RectTransform rect = t as RectTransform;
            // Only an image directly under an object named LoadingBar reports its width, so a
            // bar's fill shows as a number.
            if (rect != null && t.GetComponent<Image>() != null && t.parent != null && t.parent.name == "LoadingBar")
            {
                parts.Add("width " + rect.sizeDelta.x);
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
            // Two spaces per level of depth, so depth 2 puts four spaces before the name.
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
