/*
 * Holds the match being played, saved as matchState: level id, status, score, and per-key progress
 * and currency totals, which MatchStateModel edits and sends out as clones.
 */
using System.Collections.Generic;

namespace TabTale
{
    /// <summary>
    /// A new record starts at Ready; MatchStateModel sets Playing on start and the passed status on
    /// end.
    /// </summary>
    public enum MatchStatus
    {
        Ready,
        Playing,
        Pause,
        Won,
        Lost
    }

    /// <summary>
    /// The match in play: its level, how it stands, its score and progress, and what it earned.
    /// </summary>
    public class MatchStateData : IStateData
    {
        public string levelConfigId = string.Empty;
        public MatchStatus status = MatchStatus.Ready;
        public int score;
        public List<GameElementData> progress = new List<GameElementData>();
        public List<GameElementData> currencyEarned = new List<GameElementData>();

        public string GetStateName()
        {
            return "matchState";
        }

        public string ToLogString()
        {
            return "MatchStateData: level:" + levelConfigId + " status:" + status + " score:" + score;
        }

        public IStateData Clone()
        {
            // The clone's lists are new, so changing them leaves this record's lists alone, but
            // the GameElementData entries inside are shared.
            return new MatchStateData() { levelConfigId = levelConfigId, status = status, score = score, progress = new List<GameElementData>(progress), currencyEarned = new List<GameElementData>(currencyEarned) };
        }
    }
}
