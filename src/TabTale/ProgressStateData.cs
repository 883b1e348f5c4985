/*
 * Saved-state record named progressState, holding keyed progress values; Clone gives the copy its
 * own list while the GameElementData entries stay shared.
 */
using System.Collections.Generic;

namespace TabTale
{
    /// <summary>
    /// Saved overall progress, by key.
    /// </summary>
    public class ProgressStateData : IStateData
    {
        public List<GameElementData> progress = new List<GameElementData>();

        public string GetStateName()
        {
            return "progressState";
        }

        public IStateData Clone()
        {
            return new ProgressStateData() { progress = new List<GameElementData>(progress) };
        }

        public string ToLogString()
        {
            return "ProgressStateData";
        }
    }
}
