// Plain stand-in for an ad that the ad SDK puts on the screen: it closes on the next frame.
using System;
using UnityEngine;

namespace TabTale.Plugins.Ads
{
    /// <summary>
    /// The ad on the screen, until the next frame, when it closes.
    /// </summary>
    internal class ShownAd : MonoBehaviour
    {
        private Action onClosed;

        public static void Show(string name, Action onClosed)
        {
            GameObject ad = new GameObject(name);
            UnityEngine.Object.DontDestroyOnLoad(ad);
            ad.AddComponent<ShownAd>().onClosed = onClosed;
        }

        void Update()
        {
            Destroy(gameObject);
            onClosed();
        }
    }
}
