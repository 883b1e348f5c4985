// Stand-in for the ad SDK's location (ad placement) manager interface; nothing calls a member yet.
namespace TabTale.Publishing
{
    public interface ILocationManager
    {
    }
}
