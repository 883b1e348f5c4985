/*
 * Owns the current match: StartMatchInLevel replaces the whole record with a fresh Playing one,
 * and the setters change score, progress and earned currency, saving after every change. EndMatch
 * stores the outcome; only a win also writes the best score and the progress into LevelStateModel.
 * Both signals get a clone, so listeners hold their own lists rather than the model's.
 */
namespace TabTale
{
    /// <summary>
    /// Starts and ends the match in a level, and announces both; a won match's result is saved to
    /// the level.
    /// </summary>
    public class MatchStateModel : StateModel<MatchStateData>
    {
        [Inject]
        public MatchStartedSignal matchStartedSignal { get; set; }

        [Inject]
        public MatchEndedSignal matchEndedSignal { get; set; }

        [Inject]
        public LevelStateModel levelStateModel { get; set; }

        public void StartMatchInLevel(string levelConfigId)
        {
            _data = new MatchStateData() { levelConfigId = levelConfigId, status = MatchStatus.Playing };
            Save();
            matchStartedSignal.Dispatch((MatchStateData)_data.Clone());
        }

        public void EndMatch(MatchStatus status)
        {
            _data.status = status;
            Save();
            if (status == MatchStatus.Won)
            {
                LevelStateData level = levelStateModel.GetLevel(_data.levelConfigId);
                // Example: saved best 120 and match score 90 store 120; a first win with no saved
                // record stores the match score.
                int bestScore = level == null ? _data.score : System.Math.Max(level.score, _data.score);
                // The level gets the match's own progress list, not a copy; the next
                // StartMatchInLevel gives the match a new list.
                levelStateModel.SetLevel(new LevelStateData() { id = _data.levelConfigId, score = bestScore, status = status, progress = _data.progress });
            }
            matchEndedSignal.Dispatch((MatchStateData)_data.Clone());
        }

        public string GetLevel()
        {
            return _data.levelConfigId;
        }

        public void SetScore(int score)
        {
            _data.score = score;
            Save();
        }

        /// <summary>
        /// With keepBest, the level's saved value stands if it is higher.
        /// </summary>
        public void SetProgress(Game.LevelProgress progress, int value, bool keepBest)
        {
            string key = progress.ToString();
            if (keepBest)
            {
                // Example: value 3 while the level has 5 saved keeps 5. An unplayed level reads 0,
                // so with keepBest a negative value becomes 0.
                value = System.Math.Max(value, levelStateModel.GetLevelProgress(_data.levelConfigId, progress).value);
            }
            _data.progress.RemoveAll(p => p.key == key);
            _data.progress.Add(new GameElementData(GameElementType.State, key, value));
            Save();
        }

        public void IncreaseCurrencyEarned(Currency currency, int amount)
        {
            string key = currency.ToString();
            // Totals add up per currency name: calls of 10 and then 5 for the same currency leave
            // one entry worth 15.
            GameElementData earned = _data.currencyEarned.Find(c => c.key == key);
            if (earned == null)
            {
                earned = new GameElementData(GameElementType.Currency, key, 0);
                _data.currencyEarned.Add(earned);
            }
            earned.value += amount;
            Save();
        }
    }
}
