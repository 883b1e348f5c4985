// Plain stand-in for the analytics upload: each event is one JSON line in the file ANALYTICS_LOG names, and kept in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace TabTale.Analytics
{
    /// <summary>
    /// The two-argument LogEvent passes false to the three-argument one, which deep-copies the
    /// parameters (null becomes an empty dictionary), wraps them with the name as an event/params
    /// object, and serializes that with relaxed escaping, so non-ASCII text is written as is,
    /// before storing and appending it.
    /// </summary>
    public class AnalyticsService : IAnalyticsService
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public List<LoggedEvent> events = new List<LoggedEvent>();

        public long Targets { get; set; }

        public void LogEvent(string eventName, IDictionary<string, object> eventParams)
        {
            LogEvent(eventName, eventParams, false);
        }

        // The flag changes nothing here: every event is written at once.
        public void LogEvent(string eventName, IDictionary<string, object> eventParams, bool flag)
        {
            Dictionary<string, object> parameters = (Dictionary<string, object>)Snapshot(eventParams ?? new Dictionary<string, object>());
            Dictionary<string, object> line = new Dictionary<string, object> { ["event"] = eventName, ["params"] = parameters };
            string json = JsonSerializer.Serialize(line, Options);
            events.Add(new LoggedEvent { name = eventName, parameters = parameters, json = json });
            string path = Environment.GetEnvironmentVariable("ANALYTICS_LOG");
            if (!string.IsNullOrEmpty(path))
            {
                File.AppendAllText(path, json + "\n");
            }
        }

        // The caller refills the same dictionaries, so nested dictionaries and lists are copied.
        private static object Snapshot(object value)
        {
            if (value is IDictionary<string, object> generic)
            {
                Dictionary<string, object> copy = new Dictionary<string, object>();
                foreach (KeyValuePair<string, object> e in generic)
                {
                    copy[e.Key] = Snapshot(e.Value);
                }
                return copy;
            }
            if (value is IDictionary dict)
            {
                Dictionary<string, object> copy = new Dictionary<string, object>();
                foreach (DictionaryEntry e in dict)
                {
                    copy[e.Key.ToString()] = Snapshot(e.Value);
                }
                return copy;
            }
            if (value is string)
            {
                return value;
            }
            if (value is IEnumerable list)
            {
                List<object> copy = new List<object>();
                foreach (object e in list)
                {
                    copy.Add(Snapshot(e));
                }
                return copy;
            }
            return value;
        }
    }
}
