namespace TabTale
{
    /// <summary>
    /// The player's overall progress by key, saved; null for a key never reached.
    /// </summary>
    public class ProgressStateModel : StateModel<ProgressStateData>
    {
        [Inject]
        public MapStateModel mapStateModel { get; set; }

        /// <summary>
        /// The index of the farthest map level the player may play: the number of levels finished.
        /// </summary>
        public int GetMaxLevel()
        {
            return mapStateModel.IndexOfLastLevelFinish();
        }

        public GameElementData GetProgress(string key)
        {
            return _data.progress.Find(p => p.key == key);
        }

        public void SetProgress(string key, int value)
        {
            _data.progress.RemoveAll(p => p.key == key);
            _data.progress.Add(new GameElementData(GameElementType.State, key, value));
            Save();
        }
    }
}
