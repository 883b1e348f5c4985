// Plain stand-in for the publishing SDK's events: the host raises "ready" once the SDK would be.
using System;

namespace TabTale.Plugins.PSDK
{
    public class PsdkEventSystem
    {
        public event Action onPsdkReady;

        public void RaiseReady()
        {
            if (onPsdkReady != null)
            {
                onPsdkReady();
            }
        }
    }
}
