// Plain stand-in for the social network's sync of friends' scores: each refresh is recorded.
using System.Collections.Generic;

namespace TabTale
{
    public class SocialSync : ISocialSync
    {
        public List<string> refreshed = new List<string>();

        public void RefreshRelationsScores(string level)
        {
            refreshed.Add(level);
        }
    }
}
