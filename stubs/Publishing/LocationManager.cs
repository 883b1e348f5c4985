// Plain stand-in for the ad SDK's location (ad placement) manager: a shown interstitial closes on the next frame.
using System;
using TabTale.Publishing;

namespace TabTale.Plugins.Ads
{
    public class LocationManager : ILocationManager
    {
        public void Show(Action<LocationResult> onClosed)
        {
            ShownAd.Show("Interstitial", () => onClosed(new LocationResult { success = true }));
        }
    }
}
