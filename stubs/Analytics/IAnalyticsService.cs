// Stand-in for the analytics SDK's service interface (events uploaded to the analytics server).
using System.Collections.Generic;

namespace TabTale.Analytics
{
    public interface IAnalyticsService
    {
        long Targets { get; set; }
        void LogEvent(string eventName, IDictionary<string, object> eventParams);
        void LogEvent(string eventName, IDictionary<string, object> eventParams, bool flag);
    }
}
