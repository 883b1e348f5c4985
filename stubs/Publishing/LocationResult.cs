// Plain stand-in for the ad SDK's result of showing an ad at a location.
namespace TabTale.Publishing
{
    public class LocationResult
    {
        public bool success;
    }
}
