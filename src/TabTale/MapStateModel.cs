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

        public int NumOfUnlockedDoors()
        {
            return _data.unlockedDoorsInCorridor.Count;
        }

        /// <summary>
        /// How many graduation-cap rewards were picked up for the door.
        /// </summary>
        public int CountPickedHardCurrenciesForDoor(string doorId)
        {
            return _data.pickedHardCurrenciesForDoors.FindAll(id => id == doorId).Count;
        }

        public bool ItemIsUnlocked(string itemId)
        {
            return _data.unlocked.Contains(itemId);
        }

        public bool IsTutorialGoToCorridorShown()
        {
            return _data.tutorialGoToCorridorShown;
        }

        public void SetTutorialGoToCorridorShown()
        {
            _data.tutorialGoToCorridorShown = true;
            Save();
        }

        public bool IsTutorialCheckNextDoorInCorridorShown()
        {
            return _data.tutorialCheckNextDoorInCorridorShown;
        }

        public void SetTutorialCheckNextDoorInCorridorShown()
        {
            _data.tutorialCheckNextDoorInCorridorShown = true;
            Save();
        }

        public bool IsTutorialClickOnFirstDoorInCorridorShown()
        {
            return _data.tutorialClickOnFirstDoorInCorridorShown;
        }

        public void SetTutorialClickOnFirstDoorInCorridorShown()
        {
            _data.tutorialClickOnFirstDoorInCorridorShown = true;
            Save();
        }

        public bool IsTutorialFirstPowerupUpgradeShown()
        {
            return _data.tutorialFirstPowerupUpgradeShown;
        }

        public void SetTutorialFirstPowerupUpgradeShown()
        {
            _data.tutorialFirstPowerupUpgradeShown = true;
            Save();
        }

        public bool IsMysteryBoxTutorialShown()
        {
            return _data.tutorialMysteryBoxShown;
        }

        public void SetMysteryBoxTutorial()
        {
            _data.tutorialMysteryBoxShown = true;
            Save();
        }

        public bool IsTutorialFirstOpenCharacterSelectionShown()
        {
            return _data.tutorialFirstOpenCharacterSelection;
        }

        public void SetTutorialFirstOpenCharacterSelectionShown()
        {
            _data.tutorialFirstOpenCharacterSelection = true;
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

        /// <summary>
        /// Records the map level at which the social prompt was shown.
        /// </summary>
        public void AddLevelIndexWhereFBookShowed(int levelIndex)
        {
            _data.fbshowed.Add(levelIndex);
            Save();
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
    

        public bool HudButtonIsUnlocked(string button)
        {
            return _data.unlockedHUDButtons.Contains(button);
        }

        public void AddToUnlockedHudButtons(string button)
        {
            _data.unlockedHUDButtons.Add(button);
            Save();
        }

        public void AddLevelWithFinishedPinAnimation(int levelIndex)
        {
            _data.levelsWithFinishedPinAnimation.Add(levelIndex);
            _data.LevelIndexPositionOfPin = levelIndex;
            Save();
        }

        public bool FBShowedAtLevel(int levelIndex)
        {
            return _data.fbshowed.Contains(levelIndex);
        }

        public bool IsGateUnlockedWithCurrency(int gate)
        {
            return _data.gatesUnlockedWithCurrency.Contains(gate);
        }

        /// <summary>
        /// Records the gate, by its index on its door's map, as opened with currency.
        /// </summary>
        public void AddGateUnlockedWithCurrency(int gate)
        {
            _data.gatesUnlockedWithCurrency.Add(gate);
            Save();
        }

        public bool IsSelectHeroPopupShown()
        {
            return _data.selectHeroPopupShown;
        }

        public void SetSelectHeroPopupShown()
        {
            _data.selectHeroPopupShown = true;
            Save();
        }

        public GameDefinitions.Cheaters GetSelectedChar()
        {
            return _data.selectedChar;
        }

        public void SetSelectedChar(GameDefinitions.Cheaters selectedChar)
        {
            _data.selectedChar = selectedChar;
            Save();
        }

        public bool IsTutorialFirstEventShown()
        {
            return _data.tutorialFirstEventShown;
        }

        public void SetTutorialFirstEventShown()
        {
            _data.tutorialFirstEventShown = true;
            Save();
        }

        public void SetLifesOnMapTutorial()
        {
            _data.tutorialLifesOnMapShown = true;
            Save();
        }

        /// <summary>
        /// The daily video is watched once a day: the day of the year it was last watched.
        /// </summary>
        public bool isEdgarVideoUsedToday(int dayOfYear)
        {
            return _data.dayOfYearLastVideoEdgar == dayOfYear;
        }

        public void setDayEdgarVideoWatched(int dayOfYear)
        {
            _data.dayOfYearLastVideoEdgar = dayOfYear;
            Save();
        }
    }
}
