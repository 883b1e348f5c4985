using System.Collections.Generic;

namespace TabTale
{
    /// <summary>
    /// A level's saved result: its best score, its progress (stars, score) and how it ended.
    /// </summary>
    public class LevelStateData
    {
        public string id;
        public int score;
        public MatchStatus status;
        public List<GameElementData> progress = new List<GameElementData>();
    }
}
