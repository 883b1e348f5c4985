/*
 * Keeps one saved record per played level in a list: it finds a record by id, reads one progress
 * value with 0 as the fallback, and replaces a record whole before saving.
 */
namespace TabTale
{
    /// <summary>
    /// Each level's saved result.
    /// </summary>
    public class LevelStateModel : StateModel<LevelsStateData>
    {
        public LevelStateData GetLevel(string levelId)
        {
            return _data.levels.Find(level => level.id == levelId);
        }

        /// <summary>
        /// A level never played reads 0.
        /// </summary>
        public GameElementData GetLevelProgress(string levelId, Game.LevelProgress progress)
        {
            LevelStateData level = GetLevel(levelId);
            // Progress is stored under the enum member's name, so renaming a LevelProgress member
            // loses values saved under the old name.
            string key = progress.ToString();
            GameElementData value = level == null ? null : level.progress.Find(p => p.key == key);
            return value ?? new GameElementData(GameElementType.State, key, 0);
        }

        public void SetLevel(LevelStateData level)
        {
            // RemoveAll drops every record with this id, so at most one is left, and the new
            // record goes to the end of the list.
            _data.levels.RemoveAll(l => l.id == level.id);
            _data.levels.Add(level);
            Save();
        }
    }
}
