// Plain stand-in for the platform's game service: it records what it is told.
using System.Collections.Generic;

namespace TabTale
{
    public class SocialService : ISocialService
    {
        public bool initialized;
        public List<KeyValuePair<string, int>> reported = new List<KeyValuePair<string, int>>();
        public List<KeyValuePair<string, long>> scores = new List<KeyValuePair<string, long>>();

        // Signed in to the platform's game service once it is started.
        public bool IsAuthenticated
        {
            get { return initialized; }
        }

        public void Init()
        {
            initialized = true;
        }

        public void ReportProgress(string achievementId, int percent)
        {
            reported.Add(new KeyValuePair<string, int>(achievementId, percent));
        }

        public void SetPlayerScore(string leaderboardId, long score)
        {
            scores.Add(new KeyValuePair<string, long>(leaderboardId, score));
        }
    }
}
