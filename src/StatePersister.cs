using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using I2.Loc;
using Parse;
using SecPlayerPrefs;
using UnityEngine;

/// <summary>
/// The player's state. What must outlive a restart is kept in SecurePlayerPrefs: the progress of each language
/// (current and last opened level pack and level, passed levels), score, hints, leaves, spins, timers' counters,
/// purchases, settings and tutorial flags. A level in play (its words, colours, positions, floor, ice, hints and
/// rewarded words) is kept in a file of its own in Application.persistentDataPath. The public fields are the
/// remote settings, with their plain defaults. This object persists across scenes, and it registers itself as the
/// shared instance through Toolbox.
/// </summary>
public class StatePersister : MonoBehaviour
{
	public enum GameDeviceOrientation { Auto, Portrait, Landscape }

	const int kLevelsInPack = 10;
	const int kStartHints = 5;
	const int kSpinsToAdd = 1;
	const int kSubscriptionHintsPeriod = 24 * 60 * 60;
	const string kPassedLevelsPrefsKey = "PassedLevels";
	const string kNonSolvedLevelPrefsKey = "NonSolvedLevel";
	const string kRouletteTimerKey = "RouletteCanAddSpinsTimer";
	const string kSubscriptionTimerKey = "CheckSubcriptionLastTime";
	const string kDoubleCoinsTimerKey = "DoubleCoinsTimer";
	const string kDPLevelTimerKey = "DPLevelTimerToSolve";
	const string kLevelsFolder = "Levels";

	/// <summary>
	/// The language code goes before it, in the prefs and on the server's progress object ("enLastOpenedLevelPack").
	/// </summary>
	public readonly string kLastOpenedLevelPackPrefsKey = "LastOpenedLevelPack";

	public static event Action onUpdateHintsButtonNumber;
	public static event Action onLeavesNumberUpdated;
	public static event Action onLanguageChanged;
	public static event Action onSpecialScreenClosed;
	public static event Action onSyncCompleted;
	public static event Action onDeleteAllProgress;

	[Header("Remote settings")]
	public int ConnectTimeout = 10;
	public int NumberOfAllDownloadedLevelPacks = 7;
	public int[] ShopValues = { 10, 30, 80, 180, 500 };
	public int ShopBigInappSpinsValue = 5;
	public bool ShowPurchaseRemoveADS = true;
	public int HintsPerDayForSubscribe = 10;
	public int FBLoginBonusHints = 10;
	public bool FBLoginShowStars = true;
	public int BagAvailTime = 4 * 60 * 60;
	public int BagHints = 2;
	public int[] VideoADHints = { 1, 1, 2, 2, 3 };
	public int VideoAdsPeriodTime = 24 * 60 * 60;
	public int DailyPuzzlePeriodTime = 24 * 60 * 60;
	public int[] DailyPuzzleRewards = { 1, 2, 2, 3, 3, 4, 10 };
	public int WeekLastPuzzleDoubleScoreTimeReward = 24 * 60 * 60;
	public int RouletteTimeToAddSpins = 8 * 60 * 60;
	public int RouletteTokenSpins1 = 1;
	public int RouletteTokenSpins2 = 2;
	public int LeavesToHint = 10;
	public int LeavesToSend = 1;
	public int BombFloorOffsetTime = 10;
	public int[] MissionsRewardHints = { 2, 3, 2, 5, 2, 3 };
	public int ScorePointsTargetAddition = 5000;
	public int OpenLvlPackTargetAddition = 12;
	public int SpinWheelTargetAddition = 50;
	public int GetAllStarsTargetAddition = 10;
	public int OpenFreeBagTargetAddition = 50;
	public int UseHintsTargetAddition = 150;
	public int WhichGameOverShowInterstAD = 3;
	public int WhichLaunchOfferFB = 5;
	public int PeriodToShowDiamondPopup = 5;
	public int VIPPopupShowPacksPeriod1 = 5;
	public int VIPPopupShowPacksPeriod2 = 10;
	public int PackToStartShowingRateUs = 3;
	public string PrivacyURL = "https://example.com/privacy";
	public string TermsURL = "https://example.com/terms";
	public string SubscrURL = "https://example.com/subscription";
	public string ShareAndroidURL = "https://example.com/app";
	public string SupportEmail = "support@example.com";
	public bool fullInfoInEmail;
	[SerializeField]
	int _newsMessageIndex = 1;

	// This session only.
	[HideInInspector] public WWConstants.GameState gameState;
	[HideInInspector] public bool playingDailyPuzzle;
	[HideInInspector] public bool dailyLevelJustSolved;
	[HideInInspector] public bool dontShowPopupsNoFocus;
	[HideInInspector] public bool dontShowVideo;
	[HideInInspector] public bool exitToLevelsFromMain;
	[HideInInspector] public bool needToSelectNextLevelPackOnLevelsScene;
	[HideInInspector] public bool shopJustClosed;
	[HideInInspector] public bool startSceneFirstLoad = true;
	[HideInInspector] public int timeToBang = int.MaxValue;
	/// <summary>
	/// The share of passed levels, 0 to 1, as CalcProcentOfLevelsCompleted last counted it.
	/// </summary>
	[HideInInspector] public float procentOfLevelsComplited;

	LevelRecord _record;
	string _recordPath;

	#region Level data types
	[Serializable]
	class IndexedInts
	{
		public int index;
		public List<int> values = new List<int>();
	}

	[Serializable]
	class WordPositions
	{
		public List<SerializableVector3> values = new List<SerializableVector3>();
	}

	/// <summary>
	/// Colours and positions go word by word, in the order of words. Ice and ice removal go by floor, hints by
	/// word index. Floor -1 means no floor has been finished yet.
	/// </summary>
	[Serializable]
	class LevelRecord
	{
		public List<string> words = new List<string>();
		public List<IndexedInts> colors = new List<IndexedInts>();
		public List<WordPositions> positions = new List<WordPositions>();
		public List<int> wordsOnFloors = new List<int>();
		public int floor = -1;
		public List<IndexedInts> ice = new List<IndexedInts>();
		public List<IndexedInts> iceRemoveSeq = new List<IndexedInts>();
		public List<IndexedInts> hints = new List<IndexedInts>();
		public List<string> rewardedWords = new List<string>();
	}
	#endregion

	#region Unity
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		Toolbox.Instance.statePersister = this;
		SessionCounter++;
		LocalizationManager.CurrentLanguageCode = LanguageStr;
	}

	IEnumerator Start()
	{
		if (Toolbox.Instance.parseManager != null)
		{
			Toolbox.Instance.parseManager.onProgressObjectUpdated.AddListener(SyncWithServerProgress);
		}

		// The language is asked on the first start; the popup queue is made in PopupManager's Start.
		yield return null;
		if (SessionCounter == 1)
		{
			Toolbox.Instance.popupManager.ShowLanguagePopupWhenPossible();
		}
	}
	#endregion

	#region Kept values
	public int NumberOfHints { get { return GetInt(nameof(NumberOfHints), kStartHints); } set { SetInt(nameof(NumberOfHints), value); } }
	public int NumberOfSpins { get { return GetInt(nameof(NumberOfSpins)); } set { SetInt(nameof(NumberOfSpins), value); } }
	public int AllLeaves { get { return GetInt(nameof(AllLeaves)); } set { SetInt(nameof(AllLeaves), value); } }
	public int AllScore { get { return GetInt(nameof(AllScore)); } private set { SetInt(nameof(AllScore), value); } }
	public int SessionCounter { get { return GetInt(nameof(SessionCounter)); } private set { SetInt(nameof(SessionCounter), value); } }
	public int FullyPassedPacks { get { return GetInt(nameof(FullyPassedPacks)); } set { SetInt(nameof(FullyPassedPacks), value); } }
	public int InterstADShowd { get { return GetInt(nameof(InterstADShowd)); } set { SetInt(nameof(InterstADShowd), value); } }
	public int VideoAdsDailyNumber { get { return GetInt(nameof(VideoAdsDailyNumber)); } set { SetInt(nameof(VideoAdsDailyNumber), value); } }
	public int PlayingDailyPuzzleDayNumber { get { return GetInt(nameof(PlayingDailyPuzzleDayNumber)); } set { SetInt(nameof(PlayingDailyPuzzleDayNumber), value); } }
	public int LastPackVipPopupShowed { get { return GetInt(nameof(LastPackVipPopupShowed)); } set { SetInt(nameof(LastPackVipPopupShowed), value); } }
	public int MissionHintsUsedNumber { get { return GetInt(nameof(MissionHintsUsedNumber)); } set { SetInt(nameof(MissionHintsUsedNumber), value); } }
	public int MissionOpenFreeBagNumber { get { return GetInt(nameof(MissionOpenFreeBagNumber)); } set { SetInt(nameof(MissionOpenFreeBagNumber), value); } }
	public int MissionSpinsPerformedNumber { get { return GetInt(nameof(MissionSpinsPerformedNumber)); } set { SetInt(nameof(MissionSpinsPerformedNumber), value); } }
	public GameDeviceOrientation Orientation { get { return (GameDeviceOrientation)GetInt(nameof(Orientation)); } set { SetInt(nameof(Orientation), (int)value); } }

	public bool MusicEnabled { get { return GetBool(nameof(MusicEnabled), true); } set { SetBool(nameof(MusicEnabled), value); } }
	public bool SoundEnabled { get { return GetBool(nameof(SoundEnabled), true); } set { SetBool(nameof(SoundEnabled), value); } }
	public bool TapticEnabledByUser { get { return GetBool(nameof(TapticEnabledByUser), true); } set { SetBool(nameof(TapticEnabledByUser), value); } }
	public bool NotificationsEnabledByUser { get { return GetBool(nameof(NotificationsEnabledByUser), true); } set { SetBool(nameof(NotificationsEnabledByUser), value); } }
	public bool NotificationPermissionsAsked { get { return GetBool(nameof(NotificationPermissionsAsked)); } private set { SetBool(nameof(NotificationPermissionsAsked), value); } }
	public bool RateUsCanShowStars { get { return GetBool(nameof(RateUsCanShowStars), true); } private set { SetBool(nameof(RateUsCanShowStars), value); } }
	public bool AdsEnabled { get { return GetBool(nameof(AdsEnabled), true); } set { SetBool(nameof(AdsEnabled), value); } }
	public bool SubscriptionActive { get { return GetBool(nameof(SubscriptionActive)); } set { SetBool(nameof(SubscriptionActive), value); } }
	public bool TrialSubscriptionUsed { get { return GetBool(nameof(TrialSubscriptionUsed)); } set { SetBool(nameof(TrialSubscriptionUsed), value); } }
	public bool FBLoginAchieved { get { return GetBool(nameof(FBLoginAchieved)); } set { SetBool(nameof(FBLoginAchieved), value); } }
	public bool GDPRMessageShowed { get { return GetBool(nameof(GDPRMessageShowed)); } set { SetBool(nameof(GDPRMessageShowed), value); } }
	public bool FirstTimeRouletteShowed { get { return GetBool(nameof(FirstTimeRouletteShowed)); } set { SetBool(nameof(FirstTimeRouletteShowed), value); } }
	public bool RouletteEnabled { get { return GetBool(nameof(RouletteEnabled)); } set { SetBool(nameof(RouletteEnabled), value); } }
	public bool PotPopupKlichnikShowd { get { return GetBool(nameof(PotPopupKlichnikShowd)); } set { SetBool(nameof(PotPopupKlichnikShowd), value); } }
	public bool HintTutorialShowed { get { return GetBool(nameof(HintTutorialShowed)); } set { SetBool(nameof(HintTutorialShowed), value); } }
	public bool HelpStartSecondPackHandShowed { get { return GetBool(nameof(HelpStartSecondPackHandShowed)); } set { SetBool(nameof(HelpStartSecondPackHandShowed), value); } }
	public bool TutorialFinishedAll { get { return GetBool(nameof(TutorialFinishedAll)); } set { SetBool(nameof(TutorialFinishedAll), value); } }
	public bool TutorialFinishedUntillMission { get { return GetBool(nameof(TutorialFinishedUntillMission)); } set { SetBool(nameof(TutorialFinishedUntillMission), value); } }
	public bool TutorialBagPassed { get { return GetBool(nameof(TutorialBagPassed)); } set { SetBool(nameof(TutorialBagPassed), value); } }
	public bool TutorialBombShowed { get { return GetBool(nameof(TutorialBombShowed)); } set { SetBool(nameof(TutorialBombShowed), value); } }
	public bool TutorialMultiboneShowed { get { return GetBool(nameof(TutorialMultiboneShowed)); } set { SetBool(nameof(TutorialMultiboneShowed), value); } }
	public bool TutorialRewardPotPassed { get { return GetBool(nameof(TutorialRewardPotPassed)); } set { SetBool(nameof(TutorialRewardPotPassed), value); } }
	public bool TutorialFirstRewardPotFull { get { return GetBool(nameof(TutorialFirstRewardPotFull)); } set { SetBool(nameof(TutorialFirstRewardPotFull), value); } }
	public bool MissionCompleteDailyPuzzle { get { return GetBool(nameof(MissionCompleteDailyPuzzle)); } set { SetBool(nameof(MissionCompleteDailyPuzzle), value); } }
	public bool MissionCompleteWeeklyChallenge { get { return GetBool(nameof(MissionCompleteWeeklyChallenge)); } set { SetBool(nameof(MissionCompleteWeeklyChallenge), value); } }
	public bool MissionNewLevelPackOpened { get { return GetBool(nameof(MissionNewLevelPackOpened)); } private set { SetBool(nameof(MissionNewLevelPackOpened), value); } }
	public bool MissionSolvedWOHints { get { return GetBool(nameof(MissionSolvedWOHints)); } set { SetBool(nameof(MissionSolvedWOHints), value); } }
	public bool NoNeedToShowBlackRestartScreen { get { return GetBool(nameof(NoNeedToShowBlackRestartScreen)); } private set { SetBool(nameof(NoNeedToShowBlackRestartScreen), value); } }

	/// <summary>
	/// Double score lasts WeekLastPuzzleDoubleScoreTimeReward seconds from when it was turned on.
	/// </summary>
	public bool doubleScoreEnabled
	{
		get { return GetBool(nameof(doubleScoreEnabled)) && TimeManager.Instance.FireTimeWithTimeInterval(WeekLastPuzzleDoubleScoreTimeReward, kDoubleCoinsTimerKey) > 0; }
		set
		{
			SetBool(nameof(doubleScoreEnabled), value);
			if (value)
			{
				TimeManager.Instance.ResetTimeStampForKey(kDoubleCoinsTimerKey);
			}
		}
	}
	#endregion

	#region Language
	public int LanguageIndex { get { return GetInt(nameof(LanguageIndex)); } }
	public WWConstants.Languages currentLanguage { get { return (WWConstants.Languages)LanguageIndex; } }
	/// <summary>
	/// The current language's code, as "en".
	/// </summary>
	public string LanguageStr { get { return WWConstants.GetLangCodeByIndex(LanguageIndex); } }

	/// <summary>
	/// Switches the language the game shows and plays in. Listeners hear of it through LanguageChanged.
	/// </summary>
	public void ChangeLanguageTo(WWConstants.Languages language)
	{
		SetInt(nameof(LanguageIndex), (int)language);
		LocalizationManager.CurrentLanguageCode = LanguageStr;
	}

	public void LanguageChanged()
	{
		if (onLanguageChanged != null)
		{
			onLanguageChanged();
		}
	}
	#endregion

	#region Level progress (each language has its own)
	public int CurrentLevelPack { get { return GetInt(LanguageStr + nameof(CurrentLevelPack)); } set { SetInt(LanguageStr + nameof(CurrentLevelPack), value); } }
	public int CurrentLevel { get { return GetInt(LanguageStr + nameof(CurrentLevel)); } set { SetInt(LanguageStr + nameof(CurrentLevel), value); } }
	public int LastOpenedLevelPack { get { return GetInt(LanguageStr + kLastOpenedLevelPackPrefsKey); } private set { SetInt(LanguageStr + kLastOpenedLevelPackPrefsKey, value); } }
	public int LastSelectedAsNewLevelPack { get { return GetInt(LanguageStr + nameof(LastSelectedAsNewLevelPack)); } set { SetInt(LanguageStr + nameof(LastSelectedAsNewLevelPack), value); } }

	public bool IfLevelPassed(int levelPack, int level)
	{
		List<int> masks = PassedMasks(LanguageStr);
		return levelPack < masks.Count && (masks[levelPack] & (1 << level)) != 0;
	}

	public bool IfLevelPackPassed(int levelPack)
	{
		return GetLastNonPassedLevel(levelPack) == kLevelsInPack;
	}

	/// <summary>
	/// Outside the daily puzzle: whether the current level was passed before.
	/// </summary>
	public bool CurrentLevelPassed()
	{
		return !playingDailyPuzzle && IfLevelPassed(CurrentLevelPack, CurrentLevel);
	}

	public void SetLevelAsPassed(int levelPack, int level)
	{
		List<int> masks = PassedMasks(LanguageStr);
		while (masks.Count <= levelPack)
		{
			masks.Add(0);
		}
		masks[levelPack] |= 1 << level;
		SecurePlayerPrefs.SetString(LanguageStr + kPassedLevelsPrefsKey, string.Join(",", masks));
		SaveData();
	}

	/// <summary>
	/// The first level of the pack not passed yet, 0 to 9; 10 when every level is passed.
	/// </summary>
	public int GetLastNonPassedLevel(int levelPack)
	{
		int level = 0;
		while (level < kLevelsInPack && IfLevelPassed(levelPack, level))
		{
			level++;
		}
		return level;
	}

	/// <summary>
	/// The current level becomes the first one of the current pack not passed yet, or level 0 of a passed pack.
	/// </summary>
	public void SetLastNonPassedLevel()
	{
		int level = GetLastNonPassedLevel(CurrentLevelPack);
		CurrentLevel = level < kLevelsInPack ? level : 0;
	}

	/// <summary>
	/// Opens the pack after the last opened one.
	/// </summary>
	public void UnlockNewLevelPack()
	{
		LastOpenedLevelPack++;
		MissionNewLevelPackOpened = true;
		SaveData();
	}

	/// <summary>
	/// Counts the passed levels of all downloaded packs, a pack a frame, into procentOfLevelsComplited.
	/// </summary>
	public IEnumerator CalcProcentOfLevelsCompleted()
	{
		List<int> masks = PassedMasks(LanguageStr);
		int passed = 0;
		for (int levelPack = 0; levelPack < masks.Count; levelPack++)
		{
			for (int level = 0; level < kLevelsInPack; level++)
			{
				if ((masks[levelPack] & (1 << level)) != 0)
				{
					passed++;
				}
			}
			yield return null;
		}
		procentOfLevelsComplited = passed / (float)(NumberOfAllDownloadedLevelPacks * kLevelsInPack);
	}

	/// <summary>
	/// The index of the fixed tutorial layout for the current level (DifficaltTemplates.tutorLevelsList), or -1 for
	/// a level built from its pack and for the daily puzzle.
	/// </summary>
	public int TutorialLevelIndex()
	{
		if (playingDailyPuzzle)
		{
			return -1;
		}
		for (int i = 0; i < DifficaltTemplates.tutorLevelsList.Length; i++)
		{
			Hashtable tutorLevel = DifficaltTemplates.tutorLevelsList[i];
			if ((int)tutorLevel["LevelPack"] == CurrentLevelPack && (int)tutorLevel["LevelNumber"] == CurrentLevel)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Marks the current level as one the player could not solve.
	/// </summary>
	public void AddNonSolveCurrentLevel()
	{
		SecurePlayerPrefs.SetString(kNonSolvedLevelPrefsKey, LanguageStr + CurrentLevelPack + "-" + CurrentLevel);
	}

	/// <summary>
	/// Solving the level last marked as not solvable shows the player has learnt to restart: the black restart
	/// screen is not shown again.
	/// </summary>
	public void CheckIfNeedToDisableBlackRestartScreen()
	{
		if (SecurePlayerPrefs.GetString(kNonSolvedLevelPrefsKey) == LanguageStr + CurrentLevelPack + "-" + CurrentLevel)
		{
			NoNeedToShowBlackRestartScreen = true;
		}
	}

	/// <summary>
	/// Every language's progress and the score start again from nothing, here and on the server; hints, purchases,
	/// settings and tutorial flags stay.
	/// </summary>
	public void DeleteAllProgress()
	{
		for (int i = 0; i < Enum.GetValues(typeof(WWConstants.Languages)).Length; i++)
		{
			string lang = WWConstants.GetLangCodeByIndex(i);
			SetInt(lang + nameof(CurrentLevelPack), 0);
			SetInt(lang + nameof(CurrentLevel), 0);
			SetInt(lang + kLastOpenedLevelPackPrefsKey, 0);
			SetInt(lang + nameof(LastSelectedAsNewLevelPack), 0);
			SecurePlayerPrefs.SetString(lang + kPassedLevelsPrefsKey, "");
		}
		AllScore = 0;
		FullyPassedPacks = 0;
		string folder = Path.Combine(Application.persistentDataPath, kLevelsFolder);
		if (Directory.Exists(folder))
		{
			Directory.Delete(folder, true);
		}
		_recordPath = null;
		if (Toolbox.Instance.parseManager != null)
		{
			Toolbox.Instance.parseManager.DeleteFBProgressOnServer();
		}
		SaveData();
		if (onDeleteAllProgress != null)
		{
			onDeleteAllProgress();
		}
	}

	List<int> PassedMasks(string lang)
	{
		return SecurePlayerPrefs.GetString(lang + kPassedLevelsPrefsKey).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
	}
	#endregion

	#region Score, hints, leaves
	/// <summary>
	/// Adds to the score and raises it on the server.
	/// </summary>
	public void AddScore(int score)
	{
		AllScore += score;
		if (Toolbox.Instance.parseManager != null)
		{
			Toolbox.Instance.parseManager.UpdateScoreOnServer(AllScore);
		}
	}

	/// <summary>
	/// The score as the server has it.
	/// </summary>
	public void SetScoreNow(int score)
	{
		AllScore = score;
	}

	/// <summary>
	/// Adds hints and saves. The buttons' numbers are left to the caller (potions fly to them one by one).
	/// </summary>
	public void AddHint(int hints)
	{
		NumberOfHints += hints;
		SecurePlayerPrefs.Save();
	}

	public void UpdateHintsButtonNumber()
	{
		if (onUpdateHintsButtonNumber != null)
		{
			onUpdateHintsButtonNumber();
		}
	}

	public void LeavesNumberUpdated()
	{
		if (onLeavesNumberUpdated != null)
		{
			onLeavesNumberUpdated();
		}
	}

	public void SpecialScreenClosed()
	{
		if (onSpecialScreenClosed != null)
		{
			onSpecialScreenClosed();
		}
	}
	#endregion

	#region Timers
	/// <summary>
	/// With no spins left, one comes once RouletteTimeToAddSpins has passed since the last came.
	/// </summary>
	public void CheckIfNeedToAddNewSpins()
	{
		if (NumberOfSpins <= 0 && TimeManager.Instance.FireTimeWithTimeInterval(RouletteTimeToAddSpins, kRouletteTimerKey) <= 0)
		{
			NumberOfSpins += kSpinsToAdd;
			TimeManager.Instance.ResetTimeStampForKey(kRouletteTimerKey);
		}
	}

	public void StartDoubleCoins()
	{
		doubleScoreEnabled = true;
	}

	/// <summary>
	/// A new daily puzzle is to be solved within DailyPuzzlePeriodTime.
	/// </summary>
	public void StartDPLevelTimerToSolve()
	{
		TimeManager.Instance.ResetTimeStampForKey(LanguageStr + kDPLevelTimerKey);
	}

	/// <summary>
	/// A saved daily puzzle whose time to solve has run out is thrown away, so a new one is made.
	/// </summary>
	public void CheckDailyPuzzleTimersAndRemoveIfNeeded()
	{
		if (IfDaylyPuzzleLevelSaved() && TimeManager.Instance.FireTimeWithTimeInterval(DailyPuzzlePeriodTime, LanguageStr + kDPLevelTimerKey) <= 0)
		{
			RemoveDailyPuzzleLevelData();
		}
	}

	/// <summary>
	/// While subscribed, each HintsPerDayForSubscribe comes a day after the last: the popup that gives them is
	/// queued with the time already run into the next day.
	/// </summary>
	public void CheckSubscription()
	{
		if (!SubscriptionActive)
		{
			return;
		}
		int elapsed = TimeManager.Instance.ElapsedTimeForKey(kSubscriptionTimerKey);
		if (elapsed >= kSubscriptionHintsPeriod)
		{
			Toolbox.Instance.popupManager.ShowSubscriptionHintsPopupWhenPossible(HintsPerDayForSubscribe, elapsed % kSubscriptionHintsPeriod);
		}
	}

	/// <summary>
	/// Queues the current news message; the popup manager shows each message once.
	/// </summary>
	public void CheckNewsMessage()
	{
		Toolbox.Instance.popupManager.ShowNewsPopupWhenPossible(_newsMessageIndex);
	}
	#endregion

	#region Device
	/// <summary>
	/// Asks the system for permission to notify; on this device asking is granting.
	/// </summary>
	public void AskForNotificationsPermission()
	{
		NotificationPermissionsAsked = true;
	}

	public bool NotificationsEnabledInSystem()
	{
		return NotificationPermissionsAsked;
	}

	/// <summary>
	/// Opens the game's page of the system settings.
	/// </summary>
	public void OpenSettings()
	{
		Application.OpenURL("app-settings:");
	}

	/// <summary>
	/// Opens the store page to rate the game; the settings' stars are not offered again.
	/// </summary>
	public void ShowRateUs(bool fromSettings)
	{
		RateUsCanShowStars = false;
		Application.OpenURL(ShareAndroidURL);
	}

	/// <summary>
	/// The state a support e-mail carries.
	/// </summary>
	public string GetAllSaveData()
	{
		return "Language: " + LanguageStr + "\nLevel pack: " + CurrentLevelPack + "\nLevel: " + CurrentLevel
			+ "\nLast opened level pack: " + LastOpenedLevelPack + "\nScore: " + AllScore + "\nHints: " + NumberOfHints
			+ "\nSpins: " + NumberOfSpins + "\nLeaves: " + AllLeaves + "\nSubscription: " + SubscriptionActive
			+ "\nSessions: " + SessionCounter + "\n";
	}
	#endregion

	#region Saving and server
	/// <summary>
	/// Writes the prefs out and sends every language's progress to the server's progress object.
	/// </summary>
	public void SaveData()
	{
		SecurePlayerPrefs.Save();
		ParseManager parseManager = Toolbox.Instance.parseManager;
		if (parseManager == null || parseManager.progressObject == null)
		{
			return;
		}
		for (int i = 0; i < Enum.GetValues(typeof(WWConstants.Languages)).Length; i++)
		{
			string lang = WWConstants.GetLangCodeByIndex(i);
			parseManager.progressObject[lang + kLastOpenedLevelPackPrefsKey] = GetInt(lang + kLastOpenedLevelPackPrefsKey);
			parseManager.progressObject[lang + kPassedLevelsPrefsKey] = SecurePlayerPrefs.GetString(lang + kPassedLevelsPrefsKey);
		}
		parseManager.SaveGameProgressToServer();
	}

	/// <summary>
	/// When the server's progress object has come: each language keeps the further of the two last opened packs and
	/// every level passed on either side; the result is saved both ways.
	/// </summary>
	void SyncWithServerProgress()
	{
		ParseObject progress = Toolbox.Instance.parseManager.progressObject;
		for (int i = 0; progress != null && i < Enum.GetValues(typeof(WWConstants.Languages)).Length; i++)
		{
			string lang = WWConstants.GetLangCodeByIndex(i);
			int serverPack;
			if (progress.TryGetValue(lang + kLastOpenedLevelPackPrefsKey, out serverPack) && serverPack > GetInt(lang + kLastOpenedLevelPackPrefsKey))
			{
				SetInt(lang + kLastOpenedLevelPackPrefsKey, serverPack);
			}
			string serverPassed;
			if (progress.TryGetValue(lang + kPassedLevelsPrefsKey, out serverPassed))
			{
				List<int> masks = PassedMasks(lang);
				List<int> serverMasks = serverPassed.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
				for (int p = 0; p < serverMasks.Count; p++)
				{
					if (p < masks.Count)
					{
						masks[p] |= serverMasks[p];
					}
					else
					{
						masks.Add(serverMasks[p]);
					}
				}
				SecurePlayerPrefs.SetString(lang + kPassedLevelsPrefsKey, string.Join(",", masks));
			}
		}
		SaveData();
		if (onSyncCompleted != null)
		{
			onSyncCompleted();
		}
	}

	static int GetInt(string key, int defaultValue = 0)
	{
		return SecurePlayerPrefs.HasKey(key) ? SecurePlayerPrefs.GetInt(key) : defaultValue;
	}

	static void SetInt(string key, int value)
	{
		SecurePlayerPrefs.SetInt(key, value);
	}

	static bool GetBool(string key, bool defaultValue = false)
	{
		return GetInt(key, defaultValue ? 1 : 0) != 0;
	}

	static void SetBool(string key, bool value)
	{
		SecurePlayerPrefs.SetBool(key, value);
	}
	#endregion

	#region Level data
	public bool IfCurrentLevelSaved()
	{
		LevelRecord record = LoadRecord(LevelPath(CurrentLevelPack, CurrentLevel, currentLanguage, playingDailyPuzzle));
		return record != null && record.words.Count > 0;
	}

	public bool IfDaylyPuzzleLevelSaved()
	{
		LevelRecord record = LoadRecord(LevelPath(0, 0, currentLanguage, true));
		return record != null && record.words.Count > 0;
	}

	/// <summary>
	/// Keeps a newly made level; what was kept of the level before (floor, ice, hints, rewarded words) goes.
	/// </summary>
	public void SaveLevelData(List<string> words, List<List<WWConstants.BoneColor>> colors, List<List<SerializableVector3>> positions,
		List<int> wordsOnFloors, int levelPack, int level, bool dailyPuzzle)
	{
		LevelRecord record = new LevelRecord();
		record.words.AddRange(words);
		for (int i = 0; i < colors.Count; i++)
		{
			record.colors.Add(new IndexedInts { index = i, values = colors[i].Select(c => (int)c).ToList() });
		}
		foreach (List<SerializableVector3> wordPositions in positions)
		{
			record.positions.Add(new WordPositions { values = new List<SerializableVector3>(wordPositions) });
		}
		record.wordsOnFloors.AddRange(wordsOnFloors);
		WriteRecord(LevelPath(levelPack, level, currentLanguage, dailyPuzzle), record);
	}

	/// <summary>
	/// False, with empty lists, when no level is kept there.
	/// </summary>
	public bool RetrieveLevelData(int levelPack, int level, out List<string> words, out List<List<WWConstants.BoneColor>> colors,
		out List<List<SerializableVector3>> positions, out List<int> wordsOnFloors, bool dailyPuzzle)
	{
		LevelRecord record = LoadRecord(LevelPath(levelPack, level, currentLanguage, dailyPuzzle));
		if (record == null || record.words.Count == 0)
		{
			record = new LevelRecord();
		}
		words = new List<string>(record.words);
		colors = record.colors.Select(c => c.values.Select(v => (WWConstants.BoneColor)v).ToList()).ToList();
		positions = record.positions.Select(p => new List<SerializableVector3>(p.values)).ToList();
		wordsOnFloors = new List<int>(record.wordsOnFloors);
		return words.Count > 0;
	}

	public void RemoveLevelData(int levelPack, int level, WWConstants.Languages language, bool dailyPuzzle = false)
	{
		string path = LevelPath(levelPack, level, language, dailyPuzzle);
		if (File.Exists(path))
		{
			File.Delete(path);
		}
		if (path == _recordPath)
		{
			_record = null;
		}
	}

	public void RemoveDailyPuzzleLevelData()
	{
		RemoveLevelData(0, 0, currentLanguage, true);
	}

	/// <summary>
	/// The floor the player has got down to.
	/// </summary>
	public void SaveFloorNumberData(int levelPack, int level, int floor, bool dailyPuzzle)
	{
		string path = LevelPath(levelPack, level, currentLanguage, dailyPuzzle);
		LevelRecord record = LoadRecord(path) ?? new LevelRecord();
		record.floor = floor;
		WriteRecord(path, record);
	}

	/// <summary>
	/// -1 when no floor is kept.
	/// </summary>
	public int RetrieveFloorNumberData(int levelPack, int level, bool dailyPuzzle)
	{
		LevelRecord record = LoadRecord(LevelPath(levelPack, level, currentLanguage, dailyPuzzle));
		return record == null ? -1 : record.floor;
	}

	/// <summary>
	/// Adds one frozen tile's index to the floor's ice; -1 only records that the floor was frozen without ice.
	/// </summary>
	public void SaveIceFloorData(int levelPack, int level, int floor, int boneIndex, bool dailyPuzzle)
	{
		string path = LevelPath(levelPack, level, currentLanguage, dailyPuzzle);
		LevelRecord record = LoadRecord(path) ?? new LevelRecord();
		Indexed(record.ice, floor, true).values.Add(boneIndex);
		WriteRecord(path, record);
	}

	/// <summary>
	/// The floor's frozen tile indexes; null when the floor has not been frozen yet.
	/// </summary>
	public int[] RetrieveIceFloorData(int levelPack, int level, int floor, bool dailyPuzzle)
	{
		LevelRecord record = LoadRecord(LevelPath(levelPack, level, currentLanguage, dailyPuzzle));
		IndexedInts ice = record == null ? null : Indexed(record.ice, floor, false);
		return ice == null ? null : ice.values.ToArray();
	}

	public void SaveIceRemoveSeqData(int levelPack, int level, int floor, List<int> sequence, bool dailyPuzzle)
	{
		string path = LevelPath(levelPack, level, currentLanguage, dailyPuzzle);
		LevelRecord record = LoadRecord(path) ?? new LevelRecord();
		Indexed(record.iceRemoveSeq, floor, true).values = new List<int>(sequence);
		WriteRecord(path, record);
	}

	/// <summary>
	/// An empty list when none is kept.
	/// </summary>
	public List<int> RetrieveIceRemoveSeqData(int levelPack, int level, int floor, bool dailyPuzzle)
	{
		LevelRecord record = LoadRecord(LevelPath(levelPack, level, currentLanguage, dailyPuzzle));
		IndexedInts sequence = record == null ? null : Indexed(record.iceRemoveSeq, floor, false);
		return sequence == null ? new List<int>() : new List<int>(sequence.values);
	}

	/// <summary>
	/// The next reads of level data come from the files again.
	/// </summary>
	public void LoadIceDataCacheFromDisk()
	{
		_recordPath = null;
	}

	/// <summary>
	/// Keeps a letter opened by a hint: its index in the word of that index.
	/// </summary>
	public void SaveHint(int charIndex, int wordIndex, int level, int levelPack, bool dailyPuzzle)
	{
		string path = LevelPath(levelPack, level, currentLanguage, dailyPuzzle);
		LevelRecord record = LoadRecord(path) ?? new LevelRecord();
		IndexedInts hints = Indexed(record.hints, wordIndex, true);
		if (!hints.values.Contains(charIndex))
		{
			hints.values.Add(charIndex);
		}
		WriteRecord(path, record);
	}

	/// <summary>
	/// The letters of the word opened by hints; an empty list when none.
	/// </summary>
	public List<int> RestoreHints(int wordIndex, int level, int levelPack, bool dailyPuzzle)
	{
		LevelRecord record = LoadRecord(LevelPath(levelPack, level, currentLanguage, dailyPuzzle));
		IndexedInts hints = record == null ? null : Indexed(record.hints, wordIndex, false);
		return hints == null ? new List<int>() : new List<int>(hints.values);
	}

	/// <summary>
	/// The extra words found in the level that have already given a leaf.
	/// </summary>
	public void SaveRewardedWords(int level, int levelPack, List<string> rewardedWords, WWConstants.Languages language, bool dailyPuzzle)
	{
		string path = LevelPath(levelPack, level, language, dailyPuzzle);
		LevelRecord record = LoadRecord(path) ?? new LevelRecord();
		record.rewardedWords = new List<string>(rewardedWords);
		WriteRecord(path, record);
	}

	/// <summary>
	/// An empty list when none.
	/// </summary>
	public List<string> RetrieveRewardedWords(int level, int levelPack, WWConstants.Languages language, bool dailyPuzzle)
	{
		LevelRecord record = LoadRecord(LevelPath(levelPack, level, language, dailyPuzzle));
		return record == null ? new List<string>() : new List<string>(record.rewardedWords);
	}

	/// <summary>
	/// A language's daily puzzle is kept apart from its levels, whatever pack and level are given with it.
	/// </summary>
	static string LevelPath(int levelPack, int level, WWConstants.Languages language, bool dailyPuzzle)
	{
		string lang = WWConstants.GetLangCodeByIndex((int)language);
		string name = dailyPuzzle ? "daily_" + lang : lang + "_" + levelPack + "_" + level;
		return Path.Combine(Application.persistentDataPath, kLevelsFolder, name + ".json");
	}

	/// <summary>
	/// The level read last is kept in memory; null when no file.
	/// </summary>
	LevelRecord LoadRecord(string path)
	{
		if (path != _recordPath)
		{
			_recordPath = path;
			_record = File.Exists(path) ? JsonUtility.FromJson<LevelRecord>(File.ReadAllText(path)) : null;
		}
		return _record;
	}

	void WriteRecord(string path, LevelRecord record)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, JsonUtility.ToJson(record));
		_recordPath = path;
		_record = record;
	}

	static IndexedInts Indexed(List<IndexedInts> list, int index, bool create)
	{
		IndexedInts found = list.FirstOrDefault(e => e.index == index);
		if (found == null && create)
		{
			found = new IndexedInts { index = index };
			list.Add(found);
		}
		return found;
	}
	#endregion
}
