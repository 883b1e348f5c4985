/*
 * Holds the player's saved map progress: tutorial and popup flags, the pin position, and lists of
 * unlocked items, shown prompts, used revives, currency-unlocked gates and finished pin
 * animations. ToLogString joins the main lists into one readable summary. Clone produces an
 * independent copy.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace TabTale
{
	
	[Serializable]
	public class MapStateData : IStateData
	{
        /// <summary>
        /// These flags start false on a fresh state and are copied one by one in Clone.
        /// </summary>
        public bool tutorialFirstPowerupUpgradeShown;
        public bool tutorialFirstOpenCharacterSelection;
        public bool tutorialGoToCorridorShown;
        public bool tutorialCheckNextDoorInCorridorShown;
        public bool tutorialClickOnFirstDoorInCorridorShown;
        public bool tutorialFirstEventShown;
        public int dayOfYearLastVideoEdgar;
        public bool introVideoShowed;
        public bool tutorialMysteryBoxShown;
        public bool tutorialLifesOnMapShown;
        public bool selectHeroPopupShown;
        public int LevelIndexPositionOfPin;


		public List<string> unlocked = new List<string>();
		public List<string> unlockedDoorsInCorridor = new List<string>();
		public List<string> unlockedHUDButtons = new List<string>();
		public List<string> pickedHardCurrenciesForDoors = new List<string>();
		/// <summary>
		/// ToLogString reports these ints as the levels at which each prompt was shown.
		/// </summary>
		public List<int> fbshowed = new List<int>();
		public List<int> rateusshowed = new List<int>();
		public List<string> freeRevivesUsedInLevels = new List<string>();
		public List<int> gatesUnlockedWithCurrency = new List<int>();
        public List<int> levelsWithFinishedPinAnimation = new List<int>();
        /// <summary>
        /// Starts as NONE on a fresh state.
        /// </summary>
        public GameDefinitions.Cheaters selectedChar = GameDefinitions.Cheaters.NONE;


        public MapStateData()
		{
		}
		
		public string GetStateName ()
		{
			return "mapState";
		}
		
		/// <summary>
		/// Builds the summary. Id lists put a comma between items, e.g. ["a","b"] gives "a,b". The
		/// two int lists put a comma after every item, e.g. [3,7] gives "3,7,".
		/// </summary>
		public string ToLogString ()
		{
			string unlockedLogStr = string.Empty;
			string pickedHardCurrenciesForDoorsLogStr = string.Empty;
			string unlockedDoorsInCorridorLogStr = string.Empty;
			string fbShowedLogStr = string.Empty;
			string rateusShowedLogStr = string.Empty;

			foreach(string id in unlocked) 
			{
				// An empty result means no id has been written yet, so the first one goes in
				// without a leading comma.
				if(unlockedLogStr != string.Empty) 
				{
					unlockedLogStr = unlockedLogStr + "," + id;
				}
				else 
				{
					unlockedLogStr += id;
				}
			}

			foreach(string id in pickedHardCurrenciesForDoors) 
			{
				if(pickedHardCurrenciesForDoorsLogStr != string.Empty) 
				{
					pickedHardCurrenciesForDoorsLogStr = pickedHardCurrenciesForDoorsLogStr + "," + id;
				}
				else 
				{
					pickedHardCurrenciesForDoorsLogStr += id;
				}      
			}

			foreach(string id in unlockedDoorsInCorridor)
			{
				if(unlockedDoorsInCorridorLogStr != string.Empty)
				{
					unlockedDoorsInCorridorLogStr = unlockedDoorsInCorridorLogStr + "," + id;
				}
				else
				{
					unlockedDoorsInCorridorLogStr += id;
				}
			}

			// An empty list is written as "Never Showed" rather than left blank.
			if(fbshowed.Count > 0) {
				foreach(int index in fbshowed)
				{
					fbShowedLogStr = fbShowedLogStr + index + ",";

				}
			} else 
			{
				fbShowedLogStr = "Never Showed";
			}

			if(rateusshowed.Count > 0) {
				foreach(int index in rateusshowed)
				{
					rateusShowedLogStr = rateusShowedLogStr + index + ",";

				}
			} else 
			{
				rateusShowedLogStr = "Never Showed";
			}

			return "Map State: unlocked = " + unlockedLogStr + " \n pickedHardCurrenciesForDoorsLogStr: " + pickedHardCurrenciesForDoorsLogStr + " \n Unlocked Doors in Corridor: " + unlockedDoorsInCorridorLogStr + "  \n FB showed : " + fbShowedLogStr + " at levels.  \n Rate US showed : " + rateusShowedLogStr + " at levels.";


		}

		/// <summary>
		/// Copies every field, and each list becomes a new list. Since the elements are strings,
		/// ints and enum values, changing the clone never touches this instance.
		/// </summary>
		public IStateData Clone()
		{
			MapStateData ret = new MapStateData();
			
			ret.unlocked = new List<string>(unlocked);
			ret.pickedHardCurrenciesForDoors = new List<string>(pickedHardCurrenciesForDoors);
			ret.unlockedHUDButtons = new List<string>(unlockedHUDButtons);
			ret.unlockedDoorsInCorridor = new List<string>(unlockedDoorsInCorridor);
			ret.fbshowed = new List<int>(fbshowed);
			ret.rateusshowed = new List<int>(rateusshowed);
            ret.levelsWithFinishedPinAnimation = new List<int>(levelsWithFinishedPinAnimation);

            ret.tutorialFirstPowerupUpgradeShown = tutorialFirstPowerupUpgradeShown;
            ret.tutorialFirstOpenCharacterSelection = tutorialFirstOpenCharacterSelection;
            ret.tutorialGoToCorridorShown = tutorialGoToCorridorShown;
            ret.tutorialCheckNextDoorInCorridorShown = tutorialCheckNextDoorInCorridorShown;
            ret.tutorialClickOnFirstDoorInCorridorShown = tutorialClickOnFirstDoorInCorridorShown;
            ret.tutorialFirstEventShown = tutorialFirstEventShown;
            ret.tutorialMysteryBoxShown = tutorialMysteryBoxShown;
            ret.dayOfYearLastVideoEdgar = dayOfYearLastVideoEdgar;
			ret.freeRevivesUsedInLevels = new List<string>(freeRevivesUsedInLevels);
            ret.selectHeroPopupShown = selectHeroPopupShown;
            ret.selectedChar = selectedChar;
            ret.gatesUnlockedWithCurrency = new List<int>();
			// Copied element by element, which gives the same result as the list constructor used
			// for the other lists.
			for(int i = 0, sizei = gatesUnlockedWithCurrency.Count; i < sizei; i++)
			{
				int gateIndex = gatesUnlockedWithCurrency[i];
				ret.gatesUnlockedWithCurrency.Add(gateIndex);
			}
            ret.introVideoShowed = introVideoShowed;
            ret.tutorialLifesOnMapShown = tutorialLifesOnMapShown;
            ret.LevelIndexPositionOfPin = LevelIndexPositionOfPin;


			return ret;
		}
	}
}
