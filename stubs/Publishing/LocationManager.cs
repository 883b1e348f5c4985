// Plain stand-in for the ad SDK's location (ad placement) manager.
using TabTale.Publishing;

namespace TabTale.Plugins.Ads
{
    public class LocationManager : ILocationManager
    {
    }
}
