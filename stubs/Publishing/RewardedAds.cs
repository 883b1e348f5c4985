// Plain stand-in for the ad SDK's rewarded ads: ready, and a shown ad closes watched on the next frame, unless a test says otherwise.
using System;
using TabTale.Publishing;
using UnityEngine;

namespace TabTale.Plugins.Ads
{
    public class RewardedAds : TabTale.Publishing.IRewardedAds
    {
        public bool ready = true;
        public bool watched = true;

        public bool IsAdReady()
        {
            return ready;
        }

        public void ShowAd(Action<bool> onClosed)
        {
            GameObject ad = new GameObject("RewardedAd");
            UnityEngine.Object.DontDestroyOnLoad(ad);
            ad.AddComponent<ShownAd>().Show(watched, onClosed);
        }

        /// <summary>
        /// The ad on the screen, until the next frame.
        /// </summary>
        private class ShownAd : MonoBehaviour
        {
            private bool watched;
            private Action<bool> onClosed;

            public void Show(bool watched, Action<bool> onClosed)
            {
                this.watched = watched;
                this.onClosed = onClosed;
            }

            void Update()
            {
                Destroy(gameObject);
                onClosed(watched);
            }
        }
    }
}
