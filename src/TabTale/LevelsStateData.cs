/*
 * Saved-state record named levelState, holding one LevelStateData per played level. Clone gives a
 * new list, but the level records in it are the same objects.
 */
using System.Collections.Generic;

namespace TabTale
{
    /// <summary>
    /// Saved progress of every level played.
    /// </summary>
    public class LevelsStateData : IStateData
    {
        public List<LevelStateData> levels = new List<LevelStateData>();

        public string GetStateName()
        {
            return "levelState";
        }

        public IStateData Clone()
        {
            return new LevelsStateData() { levels = new List<LevelStateData>(levels) };
        }

        public string ToLogString()
        {
            return "LevelsStateData";
        }
    }
}
