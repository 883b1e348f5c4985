// Plain stand-in for the game server's remote images: an image's download is a WWW with no network.
using UnityEngine;

namespace TabTale
{
    public class RemoteImageService
    {
        public WWW getCachedWWW(string url)
        {
            return new WWW(url);
        }
    }
}
