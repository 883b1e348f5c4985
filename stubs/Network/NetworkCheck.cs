// Plain stand-in for the device's network check: online unless a test sets it offline; the no-connection notice is counted.
namespace TabTale
{
    public class NetworkCheck
    {
        public bool online = true;
        public int noConnectionPopupsShown;

        public bool HasInternetConnection()
        {
            return online;
        }

        public void ShowNoConnectionPopup()
        {
            noConnectionPopupsShown++;
        }
    }
}
