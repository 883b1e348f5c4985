/*
 * Runs named countdowns on the server's clock and calls each one's action once its end time
 * passes. Init creates a hidden object that survives scene loads and calls Tick every frame.
 * StartTimer replaces any timer with the same id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace TabTale
{
    /// <summary>
    /// Counts named timers down on the server's clock and runs each one's action when it ends.
    /// </summary>
    public class TickerService
    {
        [Inject]
        public ServerTime serverTime { get; set; }

        private readonly Dictionary<string, KeyValuePair<DateTime, Action>> timers = new Dictionary<string, KeyValuePair<DateTime, Action>>();

        public string EnergyTimerID
        {
            get { return "Energy"; }
        }

        [PostConstruct]
        public void Init()
        {
            GameObject ticker = new GameObject("Ticker");
            Object.DontDestroyOnLoad(ticker);
            ticker.AddComponent<Ticker>().service = this;
        }

        public void StartTimer(string id, DateTime end, Action onEnd)
        {
            timers[id] = new KeyValuePair<DateTime, Action>(end, onEnd);
        }

        public void StopTimer(string id)
        {
            timers.Remove(id);
        }

        /// <summary>
        /// The time left as minutes and seconds, rounded up; "00:00" when the timer isn't running.
        /// </summary>
        public string TimerCounter(string id)
        {
            KeyValuePair<DateTime, Action> timer;
            double left = timers.TryGetValue(id, out timer) ? (timer.Key - serverTime.GetLocalTime()).TotalSeconds : 0;
            // Rounds up and clamps at zero: 61.2 seconds left gives 62, shown as "01:02"; an end
            // already passed gives "00:00".
            int seconds = Math.Max(0, (int)Math.Ceiling(left));
            return string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
        }

        private void Tick()
        {
            DateTime now = serverTime.GetLocalTime();
            // Loops over a copy of the keys so a timer can be removed inside the loop.
            foreach (string id in new List<string>(timers.Keys))
            {
                KeyValuePair<DateTime, Action> timer = timers[id];
                if (timer.Key <= now)
                {
                    // Removed before its action runs, so an action that starts the same id again
                    // keeps its new timer.
                    timers.Remove(id);
                    timer.Value();
                }
            }
        }

        /// <summary>
        /// Checks the timers each frame.
        /// </summary>
        private class Ticker : MonoBehaviour
        {
            public TickerService service;

            void Update()
            {
                service.Tick();
            }
        }
    }
}
