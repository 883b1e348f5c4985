// Part of the stand-in for the analytics upload: one event as it was logged.
using System.Collections.Generic;

namespace TabTale.Analytics
{
    public class LoggedEvent
    {
        public string name;
        public Dictionary<string, object> parameters;
        public string json;
    }
}
