/*
 * Tracks progress and completion for each achievement. The state keeps a dictionary for lookups,
 * skipped by JSON, plus two parallel lists that carry the same pairs through serialization;
 * Initialize rebuilds the dictionary from the lists. The model creates a record on first request
 * and keeps all three collections aligned.
 */
using System;
using LitJson;
using System.Collections.Generic;

namespace TabTale {
	

	[Serializable]
	public class AchievementTrackerData {
		public string id = string.Empty;
		public int progress;
		public bool isDone;

	}

	public class AchievementStateData : IStateData {
		[JsonIgnore]
		public Dictionary<string, AchievementTrackerData> achievements = new Dictionary<string, AchievementTrackerData>();

		public List<string> achievementKeys = new List<string>();
		public List<AchievementTrackerData> achievementValues = new List<AchievementTrackerData>();

		/// <summary>
		/// Pairs keys and values by index, so both lists must be the same length; a shorter value
		/// list throws. A repeated key keeps its last value.
		/// </summary>
		public void Initialize() {
			achievements.Clear();
			for(int i=0, len = achievementKeys.Count; i<len; i++) {
				string key = achievementKeys[i];
				AchievementTrackerData value = achievementValues[i];
				achievements[key] = value;
			}
		}

		public string GetStateName() {
			return "achievementState";
		}

		public string ToLogString() {
			return string.Format("[achievements={0}]", achievements);
		}

		/// <summary>
		/// Rebuilds the dictionary first so it matches the lists. The copy gets new collections
		/// that still point at the same tracker objects.
		/// </summary>
		public IStateData Clone() {
			Initialize();
			return new AchievementStateData() { achievementKeys=new List<string>(achievementKeys), achievementValues=new List<AchievementTrackerData>(achievementValues), achievements=new Dictionary<string, AchievementTrackerData>(achievements) };
		}
	}

	

	public class AchievementStateModel : StateModel<AchievementStateData> {

		/// <summary>
		/// Returns the stored record, or creates one with progress 0 and not done. The new record
		/// is added to the dictionary and both lists, then saved at once.
		/// </summary>
		public AchievementTrackerData GetAchievementTrackerData(string achievementConfigId) {

			AchievementTrackerData retVal = null;

			if (_data.achievements.TryGetValue (achievementConfigId, out retVal)) {
				return retVal;
			} 

				// create new data
			retVal = new AchievementTrackerData ();
				retVal.id = achievementConfigId;
				retVal.progress = 0;
				retVal.isDone = false;

				_data.achievements.Add (achievementConfigId, retVal);

				 _data.achievementKeys.Add (achievementConfigId);
				 _data.achievementValues.Add (retVal);

				Save ();
			

			return retVal;
		
		
		}

		public bool SaveAchievementProgress()
		{
			return Save();
		}

		/// <summary>
		/// An unknown id reads as 0 here and as false in GetAchievementStatus, and no record is
		/// created.
		/// </summary>
		public int GetAchievementProgress(string achievementConfigId)
		{
			AchievementTrackerData achievementTrackerData = null;

			if (_data.achievements.TryGetValue (achievementConfigId, out achievementTrackerData)) {
				return achievementTrackerData.progress;
			}

			return 0;
		}

		public bool GetAchievementStatus(string achievementConfigId)
		{
			AchievementTrackerData achievementTrackerData = null;

			if (_data.achievements.TryGetValue (achievementConfigId, out achievementTrackerData)) {
				return achievementTrackerData.isDone;
			}

			return false;
		}
	}
}
