using System;

/// <summary>
/// The missions that are always there. MissionsManager adds these to its list first, one-time ones before repeated
/// ones, and builds the longer series (score, packs, spins, stars, bags, hints) on top of them; the first six not yet
/// rewarded are the ones shown. Descriptions are localization terms; {[M_POINTS]} and {[TIMES]} in them take the
/// target and its word.
/// </summary>
public class MissionsDB
{
	public enum MissionTaskType
	{
		ScoreNPoints,
		OpenLevelPackN,
		SpinWheelOfFortNTimes,
		GetAllStarsInNLevels,
		OpenFreeBag,
		UseHints,
		NewLvlPackOpened,
		CompleteDaylyPuzzle,
		CompleteWeekly,
		CompleteTutorial,
		LoginToFB,
		SolveWOHints
	}

	/// <summary>
	/// Bonus is the hints reward under the name the missions canvas uses.
	/// </summary>
	public enum MissionRewardType
	{
		Hint,
		Spin,
		Bonus = Hint
	}

	/// <summary>
	/// The reward kinds under the names the mission card uses.
	/// </summary>
	public static class HintSpinReward
	{
		public const MissionRewardType Hints = MissionRewardType.Hint;
	}

	/// <summary>
	/// A class, not a struct: MissionsManager updates progress and reward through the entries of its lists.
	/// currentProgress runs from 0 to 1; 1 or more is done.
	/// </summary>
	[Serializable]
	public class MissionStruct
	{
		public string id;
		public string description;
		public MissionTaskType taskType;
		public MissionRewardType rewardType;
		public int rewardValue;
		public int targetValue;
		public float currentProgress;

		public MissionStruct(string id, string description, MissionTaskType taskType, MissionRewardType rewardType, int rewardValue, int targetValue, float currentProgress)
		{
			this.id = id;
			this.description = description;
			this.taskType = taskType;
			this.rewardType = rewardType;
			this.rewardValue = rewardValue;
			this.targetValue = targetValue;
			this.currentProgress = currentProgress;
		}
	}

	/// <summary>
	/// Missions done once. The tutorial one comes first, so it is shown while the tutorial runs.
	/// </summary>
	public static MissionStruct[] onetimeMissions =
	{
		new MissionStruct("MissionCompleteTutorial", "Missions/CompleteTutorial", MissionTaskType.CompleteTutorial, MissionRewardType.Hint, 3, 1, 0),
		new MissionStruct("MissionSolveWOHints", "Missions/SolveWOHints", MissionTaskType.SolveWOHints, MissionRewardType.Hint, 1, 1, 0),
		new MissionStruct("MissionCompleteDailyPuzzle", "Missions/CompleteDailyPuzzle", MissionTaskType.CompleteDaylyPuzzle, MissionRewardType.Hint, 2, 1, 0),
		new MissionStruct("MissionLoginToFB", "Missions/LoginToFB", MissionTaskType.LoginToFB, MissionRewardType.Hint, 5, 1, 0),
		new MissionStruct("MissionNewLvlPackOpened", "Missions/NewLvlPackOpened", MissionTaskType.NewLvlPackOpened, MissionRewardType.Spin, 1, 1, 0),
		new MissionStruct("MissionCompleteWeekly", "Missions/CompleteWeekly", MissionTaskType.CompleteWeekly, MissionRewardType.Hint, 5, 7, 0)
	};

	/// <summary>
	/// The first steps of the repeated series, below the targets MissionsManager starts its own series at. IDs
	/// follow its pattern (type and target), so none repeats.
	/// </summary>
	public static MissionStruct[] multiMissions =
	{
		new MissionStruct("MissionScore_1000", "Missions/ScorePoints", MissionTaskType.ScoreNPoints, MissionRewardType.Hint, 1, 1000, 0),
		new MissionStruct("MissionSpinWheelofFortune_3", "Missions/SpinWheelofFortune", MissionTaskType.SpinWheelOfFortNTimes, MissionRewardType.Hint, 1, 3, 0),
		new MissionStruct("MissionUseHints_5", "Missions/UseHints", MissionTaskType.UseHints, MissionRewardType.Spin, 1, 5, 0),
		new MissionStruct("MissionOpenFreeBag_1", "Missions/OpenChest", MissionTaskType.OpenFreeBag, MissionRewardType.Hint, 1, 1, 0),
		new MissionStruct("MissionOpenLvlPack_2", "Missions/OpenLvlPack", MissionTaskType.OpenLevelPackN, MissionRewardType.Spin, 1, 2, 0),
		new MissionStruct("MissionGetAllStars_1", "Missions/GetAllStars", MissionTaskType.GetAllStarsInNLevels, MissionRewardType.Hint, 3, 1, 0),
		new MissionStruct("MissionScore_2500", "Missions/ScorePoints", MissionTaskType.ScoreNPoints, MissionRewardType.Hint, 1, 2500, 0),
		new MissionStruct("MissionSpinWheelofFortune_10", "Missions/SpinWheelofFortune", MissionTaskType.SpinWheelOfFortNTimes, MissionRewardType.Hint, 1, 10, 0),
		new MissionStruct("MissionUseHints_20", "Missions/UseHints", MissionTaskType.UseHints, MissionRewardType.Spin, 1, 20, 0),
		new MissionStruct("MissionOpenFreeBag_5", "Missions/OpenChest", MissionTaskType.OpenFreeBag, MissionRewardType.Hint, 1, 5, 0),
		new MissionStruct("MissionOpenLvlPack_3", "Missions/OpenLvlPack", MissionTaskType.OpenLevelPackN, MissionRewardType.Spin, 1, 3, 0),
		new MissionStruct("MissionGetAllStars_3", "Missions/GetAllStars", MissionTaskType.GetAllStarsInNLevels, MissionRewardType.Hint, 3, 3, 0),
		new MissionStruct("MissionScore_5000", "Missions/ScorePoints", MissionTaskType.ScoreNPoints, MissionRewardType.Hint, 2, 5000, 0),
		new MissionStruct("MissionSpinWheelofFortune_25", "Missions/SpinWheelofFortune", MissionTaskType.SpinWheelOfFortNTimes, MissionRewardType.Hint, 1, 25, 0),
		new MissionStruct("MissionUseHints_50", "Missions/UseHints", MissionTaskType.UseHints, MissionRewardType.Spin, 1, 50, 0),
		new MissionStruct("MissionOpenFreeBag_20", "Missions/OpenChest", MissionTaskType.OpenFreeBag, MissionRewardType.Hint, 1, 20, 0),
		new MissionStruct("MissionOpenLvlPack_5", "Missions/OpenLvlPack", MissionTaskType.OpenLevelPackN, MissionRewardType.Spin, 1, 5, 0),
		new MissionStruct("MissionGetAllStars_10", "Missions/GetAllStars", MissionTaskType.GetAllStarsInNLevels, MissionRewardType.Hint, 5, 10, 0)
	};
}
