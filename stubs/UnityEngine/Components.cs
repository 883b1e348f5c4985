// Part of the headless stand-in for the Unity engine: renderers, audio, particles, cameras and canvases (state only, no output).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public Material material;
    }

    public class MeshRenderer : Renderer
    {
        private Material[] instances;

        /// <summary>
        /// Copies of the renderer's material made on first use, as Unity instances them.
        /// </summary>
        public Material[] materials
        {
            get { return instances ?? (instances = new[] { new Material() { color = material != null ? material.color : Color.white } }); }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
        public bool flipY;
    }

    public class AudioSource : Behaviour
    {
        // Recorded for tests: "Play name", "PlayOneShot name" and "Stop", in order.
        public List<string> calls = new List<string>();
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool mute;
        public bool loop;
        public bool playOnAwake = true;
        public bool isPlaying;

        public void Play()
        {
            calls.Add("Play " + (clip != null ? clip.name : "null"));
            isPlaying = true;
        }

        public void Stop()
        {
            calls.Add("Stop");
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f)
        {
            calls.Add("PlayOneShot " + (oneShot != null ? oneShot.name : "null"));
        }
    }

    public class ParticleSystem : Component
    {
        // Recorded for tests: "Play", "Stop" and "Clear", in order. Nothing plays until Play; no particle outlives Stop.
        public List<string> calls = new List<string>();
        public bool isPlaying;
        public float startLifetime = 5f;

        public bool isStopped => !isPlaying;

        public void Play(bool withChildren = true)
        {
            calls.Add("Play");
            isPlaying = true;
        }

        public void Stop(bool withChildren = true)
        {
            calls.Add("Stop");
            isPlaying = false;
        }

        public void Clear(bool withChildren = true)
        {
            calls.Add("Clear");
        }

        public bool IsAlive(bool withChildren = true)
        {
            return isPlaying;
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public bool orthographic = true;
        public float fieldOfView = 60f;

        public static Camera main
        {
            get { return System.Array.Find(Object.FindObjectsOfType<Camera>(), c => c.enabled); }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return position;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return position;
        }

        /// <summary>
        /// A ray along z through the camera's position moved by the point, the screen's centre
        /// being 0,0 in world units.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(transform.position + new Vector3(position.x, position.y, 0f), Vector3.forward);
        }
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    public class Canvas : Behaviour
    {
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public bool overrideSorting;
        public RenderMode renderMode;
        public Camera worldCamera;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;
    }
}
