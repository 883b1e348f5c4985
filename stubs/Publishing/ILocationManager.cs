// Stand-in for the ad SDK's location (ad placement) manager interface: it shows the interstitial.
using System;

namespace TabTale.Publishing
{
    public interface ILocationManager
    {
        void Show(Action<LocationResult> onClosed);
    }
}
