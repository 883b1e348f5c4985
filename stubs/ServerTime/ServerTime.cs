// Plain stand-in for the game server's time: here it is this machine's clock.
using System;

namespace TabTale
{
    public class ServerTime
    {
        public DateTime GetLocalTime()
        {
            return DateTime.Now;
        }
    }
}
