/*
 * Tracks the player's missions. It builds a catalogue of every mission, keeps up to six of them on
 * show, works out each one's progress from StatePersister counters, and stores the rewarded IDs
 * and the showing IDs in SecurePlayerPrefs. Start calls RecreateAllMissions, which builds the
 * catalogue and then runs a coroutine. That coroutine loads the rewarded IDs, then the showing
 * IDs, and fills any gaps from the catalogue. When a mission is claimed, MarkMissionAsRewarded
 * records its ID and ChangeMissionAsSolvedToNext swaps in a successor. Every selection step reads
 * the rewarded list and the showing list, which together form the shared state.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using HM;
using SecPlayerPrefs;
using UnityEngine;

/// <summary>
/// Lives on a GameObject kept across scene loads. The serialized sp reference must be assigned,
/// because progress, series steps and rewards all read it.
/// </summary>
public class MissionsManager : MonoBehaviour
{

	private const string kRewardedMissionsPrefskey = "MissionsRewardedMissions";
	private const string kCurrentMissionsPrefskey = "MissionsCurrentMissions";
	/// <summary>
	/// Placed between saved IDs but never after the last one; an ID containing &lt; or &gt; would
	/// be cut apart on load.
	/// </summary>
	private const string kSeparator = "<>";
	/// <summary>
	/// Size of the showing list. PrepareCurrentMissions stops filling at this count, and
	/// LoadCurrentMissions restores a saved list only when it holds exactly this many IDs.
	/// </summary>
	private const int kMaxMissionInCurrent = 6;

	public List<MissionsDB.MissionStruct> currentShowingMissionsList;
	/// <summary>
	/// When true, the next load ignores saved state: the saved rewarded IDs are wiped and the saved
	/// showing list is not read, so six missions are picked fresh. LoadSavedMissions resets it to
	/// false once loading ends.
	/// </summary>
	public bool clearRewardedMissionsAfterLoad;

	[SerializeField]
	private ParseManager pm;
	[SerializeField]
	private StatePersister sp;

	private List<MissionsDB.MissionStruct> _allMissionsList;
	private List<string> _rewardedMissionIDs;

	/// <summary>
	/// Set by CheckMissionsForCompletition when any showing mission reaches progress 1. Only
	/// MarkMissionAsRewarded or ChangeMissionAsSolvedToNext clear it, so it stays true across later
	/// checks until a claim.
	/// </summary>
	private bool _newMissionsSolved;
	private int[] _missionsRewardHints;

	private bool _needToMarkMissionsProgressAfterLoad;
	/// <summary>
	/// Pack number held from MarkMissionsProgressAfterFBSyncAfterLoad until the next load runs
	/// MarkMissionsProgressAfterFBSync.
	/// </summary>
	private int _lastOpenedLevelPackToMark;

	private bool _needToMarkMissionsScoreAfterLoad;


	public bool NewMissionsSolved { get { return _newMissionsSolved; } }


	private void Awake ()
	{
		// Keeps the manager alive across scene loads; the Toolbox registration lets other code
		// reach it through Toolbox.Instance.missionsManager.
		DontDestroyOnLoad (gameObject);

		Toolbox.Instance.missionsManager = this;
	}
	private void Start ()
	{
		// Both lists must exist before RecreateAllMissions runs, because the loaders and the
		// selection code read them and add to them.
		_rewardedMissionIDs = new List<string> ();
		currentShowingMissionsList = new List<MissionsDB.MissionStruct> ();
		
		RecreateAllMissions ();
	}

	/// <summary>
	/// The catalogue is built synchronously, but the saved lists load in a coroutine, so the
	/// showing list is empty or stale until that coroutine finishes. Passing withClear true sets
	/// the clear flag before loading; false leaves the flag's current value alone.
	/// </summary>
	public void RecreateAllMissions (bool withClear = false)
	{
		if (withClear)
			clearRewardedMissionsAfterLoad = true;

		CreateAllMissionsList ();
		StartCoroutine (LoadSavedMissions ());
	}

	/// <summary>
	/// Only arms a flag. The marking runs at the end of the next LoadSavedMissions, so it takes
	/// effect only after a later RecreateAllMissions call.
	/// </summary>
	public void MarkMissionsProgressAfterFBSyncAfterLoad (int lolp)
	{
		_lastOpenedLevelPackToMark = lolp;
		_needToMarkMissionsProgressAfterLoad = true;
	}
	public void MarkMissionsScoreAfterFBSyncAfterLoad ()
	{
		_needToMarkMissionsScoreAfterLoad = true;

	}

	/// <summary>
	/// Sets currentProgress on each showing mission as a fraction of its target, where 1 or more
	/// means done. Counter tasks divide a StatePersister count by targetValue: for example, an
	/// AllScore of 2500 against a target of 5000 gives 0.5. Flag tasks set 1 when their flag is
	/// true and otherwise leave progress unchanged. Passing quick true sets GetAllStarsInNLevels
	/// progress to 0 instead of reading FullyPassedPacks.
	/// </summary>
	public void CheckMissionsForCompletition (bool quick = false)
	{
		for (int i = 0; i < currentShowingMissionsList.Count; i++) {
			MissionsDB.MissionStruct mission = currentShowingMissionsList [i];


			if (mission.taskType == MissionsDB.MissionTaskType.ScoreNPoints) {
				mission.currentProgress = (float)sp.AllScore / mission.targetValue;
			}
			else if (mission.taskType == MissionsDB.MissionTaskType.OpenLevelPackN) {
				// LastOpenedLevelPack is counted from zero here, so a value of 4 against a target
				// of 5 gives (4+1)/5 = 1.
				mission.currentProgress = (float)(sp.LastOpenedLevelPack + 1) / mission.targetValue;
			}
			else if (mission.taskType == MissionsDB.MissionTaskType.NewLvlPackOpened) {
				if (sp.MissionNewLevelPackOpened)
					mission.currentProgress = 1;
			}
			else if (mission.taskType == MissionsDB.MissionTaskType.CompleteDaylyPuzzle) {
				if (sp.MissionCompleteDailyPuzzle)
					mission.currentProgress = 1;
			}
			else if (mission.taskType == MissionsDB.MissionTaskType.CompleteWeekly) {
				if (sp.MissionCompleteWeeklyChallenge)
					mission.currentProgress = 1;
				else
					mission.currentProgress = (float)sp.PlayingDailyPuzzleDayNumber / 7;
			}
			else if (mission.taskType == MissionsDB.MissionTaskType.CompleteTutorial) {
				if (sp.TutorialFinishedUntillMission)
					mission.currentProgress = 1;
			}
			else if (mission.taskType == MissionsDB.MissionTaskType.LoginToFB) {
				if (sp.FBLoginAchieved)
					mission.currentProgress = 1;
			}
			else if (mission.taskType == MissionsDB.MissionTaskType.SpinWheelOfFortNTimes) {
				mission.currentProgress = (float)sp.MissionSpinsPerformedNumber / mission.targetValue;
			}
			else if (mission.taskType == MissionsDB.MissionTaskType.OpenFreeBag) {
				mission.currentProgress = (float)sp.MissionOpenFreeBagNumber / mission.targetValue;
			}
			else if (mission.taskType == MissionsDB.MissionTaskType.UseHints) {
				mission.currentProgress = (float)sp.MissionHintsUsedNumber / mission.targetValue;
			}
			else if (mission.taskType == MissionsDB.MissionTaskType.SolveWOHints) {
				if (sp.MissionSolvedWOHints)
					mission.currentProgress = 1;
			}
			if (!quick) {
				if (mission.taskType == MissionsDB.MissionTaskType.GetAllStarsInNLevels) {
					mission.currentProgress = (float)sp.FullyPassedPacks / mission.targetValue;
				}
			}
			else if (mission.taskType == MissionsDB.MissionTaskType.GetAllStarsInNLevels) {
				mission.currentProgress = 0;
			}
			
			
			if (mission.currentProgress >= 1)
				_newMissionsSolved = true;
		}
	}
	/// <summary>
	/// The claim event is sent before the check, even for an ID that is not showing. The ID is
	/// recorded only if it is currently showing, so this must run before
	/// ChangeMissionAsSolvedToNext replaces that slot; otherwise the ID is never stored as
	/// rewarded.
	/// </summary>
	public void MarkMissionAsRewarded (string idToMark, bool checkAllMissions = false)
	{
		Toolbox.Instance.facebookManager.RegisterEventMissionsClaim (idToMark);

		for (int i = 0; i < currentShowingMissionsList.Count; i++) {
			if (currentShowingMissionsList [i].id == idToMark) {
				_rewardedMissionIDs.Add (idToMark);
				SaveRewardedMissions ();
				_newMissionsSolved = false;
				break;
			}
		}
	}

	/// <summary>
	/// The old mission is still in the list while GetNextMissionLikeThis searches, so it cannot be
	/// picked again. Afterwards, rewards are recomputed, the list is saved, and progress is
	/// rechecked in full mode so the new mission can raise the solved flag at once. missionIndex
	/// must be a valid slot.
	/// </summary>
	public void ChangeMissionAsSolvedToNext (int missionIndex)
	{
		MissionsDB.MissionStruct mission = GetNextMissionLikeThis (currentShowingMissionsList [missionIndex].taskType);
		currentShowingMissionsList [missionIndex] = mission;
		_newMissionsSolved = false;
		UpdatePricesInCurrentMissions ();

		SaveCurrentMissions ();

		CheckMissionsForCompletition (false);
	}

	/// <summary>
	/// Missions restored by LoadCurrentMissions keep their catalogue reward until this method or
	/// PrepareCurrentMissions applies GetRewardForMissionType.
	/// </summary>
	public void UpdatePricesInCurrentMissions ()
	{
		for (int i = 0; i < currentShowingMissionsList.Count; i++) {
			MissionsDB.MissionStruct mission = currentShowingMissionsList [i];
			mission.rewardValue = GetRewardForMissionType (mission.taskType);
		}
	}

	/// <summary>
	/// Marks as rewarded every unrewarded ScoreNPoints mission in the whole catalogue, showing or
	/// not, whose target the current AllScore already meets. For example, an AllScore of 12000
	/// marks targets 10000 and 12000 but not 15000. Saves only when at least one mission was added.
	/// </summary>
	private void MarkMissionsScoreAfterFBSync ()
	{
		int markedCount = 0;
		for (int i = 0; i < _allMissionsList.Count; i++) {
			MissionsDB.MissionStruct mission = _allMissionsList [i];

			bool markThis = !_rewardedMissionIDs.Contains (mission.id);
			if (!markThis)
				continue;

			if (mission.taskType == MissionsDB.MissionTaskType.ScoreNPoints) {
				if (mission.targetValue <= sp.AllScore) {
					_rewardedMissionIDs.Add (mission.id);
					markedCount++;
				}
			}
		}
		
		if (markedCount > 0) {
			clearRewardedMissionsAfterLoad = false;
			MyDebug.LogWhite ("MissionsManager: " + markedCount + " score missions marked auto");
			SaveRewardedMissions ();
		}
	}

	private void MarkMissionsProgressAfterFBSync ()
	{
		int markedCount = 0;
		for (int i = 0; i < _allMissionsList.Count; i++) {
			MissionsDB.MissionStruct mission = _allMissionsList [i];

			bool markThis = !_rewardedMissionIDs.Contains (mission.id);
			if (!markThis)
				continue;

			if (mission.taskType == MissionsDB.MissionTaskType.OpenLevelPackN) {
				// The comparison is strict: with a pack value of 10, a target of 9 is marked but a
				// target of 10 is not.
				if (mission.targetValue < _lastOpenedLevelPackToMark) {
					_rewardedMissionIDs.Add (mission.id);
					markedCount++;
				}
			}
			if (mission.taskType == MissionsDB.MissionTaskType.CompleteTutorial) {
				if (Toolbox.Instance.statePersister.TutorialFinishedAll) {

					_rewardedMissionIDs.Add (mission.id);
					markedCount++;
				}
			}
		}
		
		if (markedCount > 0) {
			clearRewardedMissionsAfterLoad = false;
			MyDebug.LogWhite ("MissionsManager: " + markedCount + " progress missions marked auto");
			SaveRewardedMissions ();
		}
	}

	/// <summary>
	/// Writes the emptied list back, so the cleared state survives a restart.
	/// </summary>
	private void ClearRewardedMissions ()
	{
		_rewardedMissionIDs.Clear ();
		SaveRewardedMissions ();
		Debug.Log ("MissionsManager: Rewarded missions cleared");
	}

	/// <summary>
	/// Three tiers: the first unrewarded mission of the same task type not already showing, then any
	/// unrewarded mission not already showing, then a placeholder with target 10e6 (10,000,000) that
	/// stands in once everything is used up.
	/// </summary>
	private MissionsDB.MissionStruct GetNextMissionLikeThis (MissionsDB.MissionTaskType taskType)
	{
		// Placeholder returned when no tier finds a mission. Its ID is not in the catalogue, so
		// LoadCurrentMissions drops it from a saved list and refills that slot.
		MissionsDB.MissionStruct newMission = new MissionsDB.MissionStruct ("LastMissionID",
		                                                                    "Score 10000000 points",MissionsDB.MissionTaskType.ScoreNPoints, MissionsDB.MissionRewardType.Hint, 1, (int)10e6, 0);
		bool found = false;

		// Catalogue order decides. One-time and multi missions come first, then each generated
		// series in the order its targets were made, so the earliest unclaimed mission of the type
		// is chosen.
		for (int i = 0; i < _allMissionsList.Count; i++) {
			MissionsDB.MissionStruct missionFromAll = _allMissionsList [i];
			if (missionFromAll.taskType == taskType) {
				bool isRewarded = false;

				for (int r = 0; r < _rewardedMissionIDs.Count; r++) {
					if (_rewardedMissionIDs [r] == missionFromAll.id) {
						isRewarded = true;
						break;
					}
				
				}

				if (!isRewarded && !currentShowingMissionsList.Any (c => c.id == missionFromAll.id)) {

					newMission = missionFromAll;
					found = true;
				
					break;
				}
			
			}
		
		}

		if (!found) {
			// The second tier ignores task type and takes the first unrewarded, unshown mission
			// anywhere in the catalogue.
			for (int i = 0; i < _allMissionsList.Count; i++) {
				MissionsDB.MissionStruct missionFromAll = _allMissionsList [i];
				{
					
					bool isRewarded = false;
					
					for (int r = 0; r < _rewardedMissionIDs.Count; r++) {
						if (_rewardedMissionIDs [r] == missionFromAll.id) {
							isRewarded = true;
							break;
						}
						
					}

					bool alreadySelected = false;
					if (!isRewarded) {
						for (int c = 0; c < currentShowingMissionsList.Count; c++) {
							if (currentShowingMissionsList [c].id == missionFromAll.id) {
								alreadySelected = true;
								break;
							}
						
						}
					}

					if (!isRewarded && !alreadySelected) {
					
						found = true;
						newMission = missionFromAll;
					
						break;
					}
					
				}
				
			}
		
		}

		if (!found) {
			newMission = new MissionsDB.MissionStruct ("LastMissionID",
			                                           "Score 10000000 points",MissionsDB.MissionTaskType.ScoreNPoints, MissionsDB.MissionRewardType.Hint, 1, (int)10e6, 0);
		}

		return newMission;
	}

	/// <summary>
	/// Walks the catalogue in order and adds each mission that is neither rewarded nor already
	/// showing, with its reward set from GetRewardForMissionType. It appends to whatever is already
	/// there, so LoadCurrentMissions can call it after a partial restore.
	/// </summary>
	private void PrepareCurrentMissions ()
	{
		MyDebug.Log ("MissionsManager: Prepare current missions");
		// The tutorial counts as done if either check says so, and a done tutorial keeps its
		// CompleteTutorial mission off the list.
		bool isTutorialFinishedAll = Toolbox.Instance.statePersister.TutorialFinishedAll
			|| Toolbox.Instance.statePersister.IfLevelPassed (0, 4);
		
		for (int i = 0; i < _allMissionsList.Count; i++) {
			if (currentShowingMissionsList.Count >= kMaxMissionInCurrent)
				break;


			MissionsDB.MissionStruct mission = _allMissionsList [i];

			bool isRewarded = false;
			bool isAlreadyInCurrent = false;

			// With the clear flag set, the rewarded and duplicate checks are skipped. On that load
			// the showing list was emptied and the rewarded IDs were wiped, so every catalogue
			// mission is treated as open.
			if (!clearRewardedMissionsAfterLoad) {
				for (int r = 0; r < _rewardedMissionIDs.Count; r++) {
					if (mission.id == _rewardedMissionIDs [r]) {
						isRewarded = true;
						break;
					}
					
				}
				
				if (!isRewarded) {
					for (int c = 0; c < currentShowingMissionsList.Count; c++) {
						if (mission.id == currentShowingMissionsList [c].id) {
							isAlreadyInCurrent = true;
							break;
						}
					
					}
				}
			}

			if (!isRewarded && !isAlreadyInCurrent) {
				if (mission.taskType == MissionsDB.MissionTaskType.CompleteTutorial) {
					if (isTutorialFinishedAll)
						continue;
					
				}

				mission.rewardValue = GetRewardForMissionType (mission.taskType);

				currentShowingMissionsList.Add (mission);
			}
		}

		// Saved even when nothing was added, so the stored list matches memory after every fill.
		SaveCurrentMissions ();
	}

	/// <summary>
	/// Builds the catalogue from fresh copies of the one-time and multi missions, taking the
	/// LoginToFB reward from FBLoginBonusHints, then appends six generated series.
	/// </summary>
	private void CreateAllMissionsList ()
	{
		_allMissionsList = new List<MissionsDB.MissionStruct> ();

		for (int o = 0; o < MissionsDB.onetimeMissions.Length; o++) {
			MissionsDB.MissionStruct mOne = MissionsDB.onetimeMissions [o];
			if (mOne.taskType == MissionsDB.MissionTaskType.LoginToFB) {
				mOne.rewardValue = Toolbox.Instance.statePersister.FBLoginBonusHints;
			}
			_allMissionsList.Add (new MissionsDB.MissionStruct (mOne.id, mOne.description, mOne.taskType, mOne.rewardType, mOne.rewardValue, mOne.targetValue, 0));
		}

		for (int o = 0; o < MissionsDB.multiMissions.Length; o++) {
			MissionsDB.MissionStruct mOne = MissionsDB.multiMissions [o];
			_allMissionsList.Add (new MissionsDB.MissionStruct (mOne.id, mOne.description, mOne.taskType, mOne.rewardType, mOne.rewardValue, mOne.targetValue, 0));
		}



		// Each series starts from its base and grows by a StatePersister step before each use, so
		// the first target is the base plus one step. For example, with a
		// ScorePointsTargetAddition of 5000, score targets run 10000, 15000 … 190000, which makes
		// 37 missions with IDs such as MissionScore_10000.
		int targetPoints = 5000;
		int targetLvlPackOpen = 31;
		int targetSpin = 50;
		int targetFullyPassedLevelPacks = 50;
		int targetFreeBag = 50;
		int targetUseHints = 150;
		bool createNextMission = true;
		// The loop repeats while any series added a mission this round and ends only when all six
		// targets pass their caps, so every step value must be positive or the loop never stops. A
		// finished series keeps growing but adds nothing more.
		while (createNextMission) {
			createNextMission = false;
			
			targetPoints += sp.ScorePointsTargetAddition;
			if (targetPoints <= 190000) {
				MissionsDB.MissionStruct mPoints = new MissionsDB.MissionStruct ("MissionScore_" + targetPoints,
				                                                                "Missions/ScorePoints",
				                                                                MissionsDB.MissionTaskType.ScoreNPoints,  MissionsDB.MissionRewardType.Hint, 
				                                                                2, targetPoints, 0);

				_allMissionsList.Add (mPoints);
				createNextMission = true;
				
			}
			
			targetLvlPackOpen += sp.OpenLvlPackTargetAddition;
			if (targetLvlPackOpen <= 175) {
				MissionsDB.MissionStruct mLvlPack = new MissionsDB.MissionStruct ("MissionOpenLvlPack_" + targetLvlPackOpen,
				                                                                "Missions/OpenLvlPack",
				                                                                MissionsDB.MissionTaskType.OpenLevelPackN,  MissionsDB.MissionRewardType.Spin, 
				                                                                1, targetLvlPackOpen, 0);
				
				_allMissionsList.Add (mLvlPack);
				createNextMission = true;
				
			}

			targetSpin += sp.SpinWheelTargetAddition;
			if (targetSpin <= 420) {
				MissionsDB.MissionStruct mSpin = new MissionsDB.MissionStruct ("MissionSpinWheelofFortune_" + targetSpin,
				                                                                "Missions/SpinWheelofFortune",
				                                                                MissionsDB.MissionTaskType.SpinWheelOfFortNTimes,  MissionsDB.MissionRewardType.Hint, 
				                                                                1, targetSpin, 0);
				
				_allMissionsList.Add (mSpin);
				createNextMission = true;
				
			}

			targetFullyPassedLevelPacks += sp.GetAllStarsTargetAddition;
			if (targetFullyPassedLevelPacks <= 180) {
				MissionsDB.MissionStruct mAllStars = new MissionsDB.MissionStruct ("MissionGetAllStars_" + targetFullyPassedLevelPacks,
				                                                                "Missions/GetAllStars",
				                                                                MissionsDB.MissionTaskType.GetAllStarsInNLevels,  MissionsDB.MissionRewardType.Hint, 
				                                                                5, targetFullyPassedLevelPacks, 0);
				
				_allMissionsList.Add (mAllStars);
				createNextMission = true;
				
			}

			targetFreeBag += sp.OpenFreeBagTargetAddition;
			if (targetFreeBag <= 790) {
				MissionsDB.MissionStruct mFreeBag = new MissionsDB.MissionStruct ("MissionOpenFreeBag_" + targetFreeBag,
				                                                                "Missions/OpenChest",
				                                                                MissionsDB.MissionTaskType.OpenFreeBag,  MissionsDB.MissionRewardType.Hint, 
				                                                                1, targetFreeBag, 0);
				
				_allMissionsList.Add (mFreeBag);
				createNextMission = true;
				
			}

			targetUseHints += sp.UseHintsTargetAddition;
			if (targetUseHints <= 6700) {
				MissionsDB.MissionStruct mUseHints = new MissionsDB.MissionStruct ("MissionUseHints_" + targetUseHints,
				                                                                "Missions/UseHints",
				                                                                MissionsDB.MissionTaskType.UseHints,  MissionsDB.MissionRewardType.Spin, 
				                                                                1, targetUseHints, 0);
				
				_allMissionsList.Add (mUseHints);
				createNextMission = true;
				
			}
			
		}

		MyDebug.Log ("MissionsManager: Mission created - " + _allMissionsList.Count + " items");

	}

	/// <summary>
	/// Rebuilds the whole stored string on each call; for example, IDs a, b, c become
	/// a&lt;&gt;b&lt;&gt;c, and an empty list saves an empty string. Save flushes to storage at
	/// once.
	/// </summary>
	private void SaveRewardedMissions ()
	{
		string missionsToSave = string.Empty;

		for (int i = 0; i < _rewardedMissionIDs.Count; i++) {
			var missionID = _rewardedMissionIDs [i];

			if (i != _rewardedMissionIDs.Count - 1)
				missionID += kSeparator;

			missionsToSave += missionID;
		}

		SecurePlayerPrefs.SetString (kRewardedMissionsPrefskey, missionsToSave);
		SecurePlayerPrefs.Save ();

		MyDebug.Log ("MissionManager: Saved " + _rewardedMissionIDs.Count + " rewarded missions");
	}
	/// <summary>
	/// Stores only the IDs of the showing missions, in slot order. Progress and rewards are not
	/// saved; they come from the catalogue on load.
	/// </summary>
	private void SaveCurrentMissions ()
	{
		string missionsToSave = string.Empty;

		for (int i = 0; i < currentShowingMissionsList.Count; i++) {
			var mission = currentShowingMissionsList [i];

			var missionUniqueID = mission.id;
			if (i != currentShowingMissionsList.Count - 1)
				missionUniqueID += kSeparator;
		
			missionsToSave += missionUniqueID;
		}

		SecurePlayerPrefs.SetString (kCurrentMissionsPrefskey, missionsToSave);
		SecurePlayerPrefs.Save ();
	}

	/// <summary>
	/// Rewarded IDs must load before the showing list, because PrepareCurrentMissions skips
	/// rewarded missions. The armed marking steps run last so they see the full rewarded list, and
	/// each flag is cleared before its step runs.
	/// </summary>
	private IEnumerator LoadSavedMissions ()
	{
		yield return StartCoroutine (LoadRewardedMissions ());
		yield return StartCoroutine (LoadCurrentMissions ());
		// The clear is done once both lists are rebuilt; later loads keep what is saved.
		clearRewardedMissionsAfterLoad = false;

		if (_needToMarkMissionsProgressAfterLoad) {
			_needToMarkMissionsProgressAfterLoad = false;
			MarkMissionsProgressAfterFBSync ();
		}
		if (_needToMarkMissionsScoreAfterLoad) {
			_needToMarkMissionsScoreAfterLoad = false;
			MarkMissionsScoreAfterFBSync ();
		}

		
	}



	/// <summary>
	/// If the key is missing, the rewarded list keeps what it already had (on first run, the empty
	/// list from Start), and no clear happens even when the clear flag is set.
	/// </summary>
	private IEnumerator LoadRewardedMissions ()
	{
		if (SecurePlayerPrefs.HasKey (kRewardedMissionsPrefskey)) {
			
			// Split uses the separator's characters one by one. RemoveEmptyEntries drops the empty
			// piece between < and >, so a<>b returns a and b.
			_rewardedMissionIDs = SecurePlayerPrefs.GetString (kRewardedMissionsPrefskey).Split (kSeparator.ToCharArray (),
			                                                                                    System.StringSplitOptions.RemoveEmptyEntries).ToList ();
			
			Debug.Log ("MissionsManager: Rewarded mission loaded - " + _rewardedMissionIDs.Count + " items");
			
			if (clearRewardedMissionsAfterLoad)
				ClearRewardedMissions ();
			
			yield return null;
		}
	}
	private IEnumerator LoadCurrentMissions ()
	{
		
		List<string> missionIDs = null;
		
		// Saved IDs are not read under the clear flag, which sends control to the regenerate
		// branch below.
		if (SecurePlayerPrefs.HasKey (kCurrentMissionsPrefskey) && !clearRewardedMissionsAfterLoad) {
			
			var loadedData = SecurePlayerPrefs.GetString (kCurrentMissionsPrefskey);
			missionIDs = loadedData.Split (kSeparator.ToCharArray (),
				System.StringSplitOptions.RemoveEmptyEntries).ToList ();
			Debug.Log ("MissionsManager: Current missions loaded - " + missionIDs.Count + " items");
			yield return null;
		}
		
		
		bool isTutorialFinishedAll = Toolbox.Instance.statePersister.TutorialFinishedAll
			|| Toolbox.Instance.statePersister.IfLevelPassed (0, 4);
		
		// Cleared in every case, so a reload never adds to the missions from an earlier load.
		currentShowingMissionsList.Clear ();
		
		// A saved list is used only when it has exactly six IDs; any other count, or no saved
		// list, regenerates. Each ID is matched against the catalogue; IDs no longer there are
		// dropped, and so is CompleteTutorial once the tutorial is done.
		if (missionIDs != null && missionIDs.Count == kMaxMissionInCurrent) {
			
			for (int i = 0; i < missionIDs.Count; i++) {
				for (int m = 0; m < _allMissionsList.Count; m++) {
					MissionsDB.MissionStruct mission = _allMissionsList [m];
					
					if (mission.id == missionIDs [i]) {
						
						if (mission.taskType == MissionsDB.MissionTaskType.CompleteTutorial) {
							if (isTutorialFinishedAll)
								break;
						}

						currentShowingMissionsList.Add (mission);
						break;
					}
					
					
					
				}
				
			}

			// Dropped entries leave gaps that PrepareCurrentMissions fills from the catalogue,
			// keeping the restored missions first and appending the new ones.
			if (currentShowingMissionsList.Count < kMaxMissionInCurrent)
				PrepareCurrentMissions ();
		} else {
			MyDebug.Log ("MissionManager: Current missions was not saved, regenerating");
			PrepareCurrentMissions ();
		}
		
		
	}

	/// <summary>
	/// The reward for each task type comes from an entry of sp.MissionsRewardHints, indexed 0 to 5
	/// in the order of the cases below, so that array needs at least six entries. LoginToFB uses
	/// FBLoginBonusHints, and any other type gets 1.
	/// </summary>
	private int GetRewardForMissionType (MissionsDB.MissionTaskType taskType)
	{
		int rewardMultiplier = 1;
		switch (taskType)
		{
		case MissionsDB.MissionTaskType.ScoreNPoints:
			return sp.MissionsRewardHints[0] * rewardMultiplier;
		case MissionsDB.MissionTaskType.OpenLevelPackN:
			return sp.MissionsRewardHints[1] * rewardMultiplier;
		case MissionsDB.MissionTaskType.SpinWheelOfFortNTimes:
			return sp.MissionsRewardHints[2] * rewardMultiplier;
		case MissionsDB.MissionTaskType.GetAllStarsInNLevels:
			return sp.MissionsRewardHints[3] * rewardMultiplier;
		case MissionsDB.MissionTaskType.OpenFreeBag:
			return sp.MissionsRewardHints[4] * rewardMultiplier;
		case MissionsDB.MissionTaskType.UseHints:
			return sp.MissionsRewardHints[5] * rewardMultiplier;
		case MissionsDB.MissionTaskType.LoginToFB:
			return sp.FBLoginBonusHints;
		default:
			return rewardMultiplier;
		}
	}


}
