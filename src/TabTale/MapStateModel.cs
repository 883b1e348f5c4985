using System.Linq;

namespace TabTale
{
    /// <summary>
    /// The player's progress on the map and in the corridor: intro video, revives, lives, levels.
    /// </summary>
    public class MapStateModel : StateModel<MapStateData>
    {
        [Inject]
        public LevelStateModel levelStateModel { get; set; }

        [Inject]
        public MapConfigModel mapConfigModel { get; set; }

        [Inject]
        public GeneralParameterConfigModel generalParameterConfigModel { get; set; }

        /// <summary>
        /// How far the player got: the number of the last map level won with a star, 0 for none.
        /// </summary>
        public int IndexOfLastLevelFinish()
        {
            var levelNames = mapConfigModel.GetMapConfigById().levelNames;
            for (int i = levelNames.Count - 1; i >= 0; i--)
            {
                if (levelStateModel.GetLevelProgress(levelNames[i], Game.LevelProgress.LEVEL_STARS).value > 0)
                {
                    return i + 1;
                }
            }
            return 0;
        }

        public bool IntroVideoIsDisplayed()
        {
            return _data.introVideoShowed;
        }

        public void SetIntroVideoIsShowed(bool showed)
        {
            _data.introVideoShowed = showed;
            Save();
        }

        public bool DoorIsUnlocked(string doorId)
        {
            return _data.unlockedDoorsInCorridor.Contains(doorId);
        }

        public void AddToUnlockedDoors(string doorId)
        {
            _data.unlockedDoorsInCorridor.Add(doorId);
            Save();
        }

        /// <summary>
        /// Marks a gift's group as unlocked.
        /// </summary>
        public void AddToUnlocked(string groupId)
        {
            _data.unlocked.Add(groupId);
            Save();
        }

        /// <summary>
        /// Records that the door's graduation caps were picked up.
        /// </summary>
        public void AddToPickedHardCurrenciesForDoors(string doorId)
        {
            _data.pickedHardCurrenciesForDoors.Add(doorId);
            Save();
        }

        /// <summary>
        /// Whether the map's pin has finished its walk to the level: the level is passed.
        /// </summary>
        public bool IsFinishedPinAnimation(int levelIndex)
        {
            return _data.levelsWithFinishedPinAnimation.Contains(levelIndex);
        }

        /// <summary>
        /// The furthest level the pin has reached, 0 for none.
        /// </summary>
        public int GetLastLevelIndexWithFinishedPinAnim()
        {
            return _data.levelsWithFinishedPinAnimation.Count == 0 ? 0 : _data.levelsWithFinishedPinAnimation.Max();
        }

        public bool IsFreeReviveUsedInLevel(string levelId)
        {
            return _data.freeRevivesUsedInLevels.Contains(levelId);
        }

        public void UseFreeReviveOnLevel(string levelId)
        {
            _data.freeRevivesUsedInLevels.Add(levelId);
            Save();
        }

        /// <summary>
        /// Whether the rate-us popup was shown at the given map level.
        /// </summary>
        public bool RateUsShowedAtLevel(int levelIndex)
        {
            return _data.rateusshowed.Contains(levelIndex);
        }

        public void AddLevelIndexWhereRateUsShowed(int levelIndex)
        {
            _data.rateusshowed.Add(levelIndex);
            Save();
        }

        /// <summary>
        /// Lives are spent from the configured level number on.
        /// </summary>
        public bool isEnergySystemEnabled(int levelNumber)
        {
            int startLevel = generalParameterConfigModel.GetInt("EnergySystemStartLevel", 0);
            return startLevel > 0 && levelNumber >= startLevel;
        }
    }
}
