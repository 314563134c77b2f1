using UnityEngine;
using I2.Loc;

/// <summary>
/// The game's shared enums and the helpers that turn numbers into text.
/// </summary>
public static class WWConstants
{
	public enum GameState
	{
		WaitingTurn,
		SelectingBones,
		AllBonesFlyingUp,
		RevealingBones,
		WaitingRestart,
		ShowingUnlockLevelScreen,
		SettingsScreen,
		// In a level with the turn the player's: the level's name for WaitingTurn.
		Level = WaitingTurn
	}

	/// <summary>
	/// The order is the languages' index order: GetLangCodeByIndex and ParseManager's friend progress fields follow
	/// it, and the word lists are loaded by these names (WordsDB/words_N_English).
	/// </summary>
	public enum Languages
	{
		English,
		Russian,
		Belarusian,
		Spanish,
		Italian,
		Portuguese,
		German,
		French
	}

	/// <summary>
	/// Stone is the plain tile and value 0; random colours are values 1 to 3. Regular is the plain tile's other name.
	/// </summary>
	public enum BoneColor
	{
		Stone = 0,
		Green = 1,
		Pink = 2,
		Blue = 3,
		Black = 4,
		Regular = Stone
	}

	/// <summary>
	/// In the order the tutorial walks through them; Zero is the value before the tutorial manager has started.
	/// </summary>
	public enum TutorialStep
	{
		Zero,
		FirstStart,
		PopupSubscription,
		Level_1_RunShowAllFirstWord,
		Level_1_MovingHand,
		Level_1_WinScene,
		Level_2_RunShowAllOneColored,
		Level_2_WinScene,
		Level_3_RunShowAllTwoFloors,
		Level_3_WinScene,
		Level_4_RunShowAllBeforeExit,
		Level_4_LightLevelsButton,
		ShowLevelsSceneForMission,
		ShowMissionsAndTakeTutorialEnd,
		ShowHintGreenScreen,
		ShowMissionsLightBackButtonAfterTutorialEnd,
		ShowRouletteTutorial_Phase1_ShowRouletteButton,
		ShowRouletteTutorial_Phase2_PerformRoulette,
		ShowLevelsSceneFirstPackOnlyAfterRoulette,
		ShowMainScreensSwipe,
		TutorialEnded
	}

	static readonly string[] kLangCodes = { "en", "ru", "be", "es", "it", "pt", "de", "fr" };

	public static string GetLangCodeByIndex(int index)
	{
		return kLangCodes[index];
	}

	/// <summary>
	/// Hours are not padded: 3725 seconds give "1:02:05".
	/// </summary>
	public static string ConvertSecondsToString(int seconds)
	{
		return (seconds / 3600) + ":" + (seconds / 60 % 60).ToString("00") + ":" + (seconds % 60).ToString("00");
	}

	/// <summary>
	/// 125 seconds give "2:05".
	/// </summary>
	public static string ConvertSecondsToStringMinutes(int seconds)
	{
		return (seconds / 60) + ":" + (seconds % 60).ToString("00");
	}

	public static string HintsStringForNumber(int number)
	{
		return PluralForNumber("Hint", number);
	}

	public static string PlayersStringForNumber(int number)
	{
		return PluralForNumber("Player", number);
	}

	public static string SpinsStringForNumber(int number)
	{
		return PluralForNumber("Spin", number);
	}

	public static string TimesStringForNumber(int number)
	{
		return PluralForNumber("Time", number);
	}

	/// <summary>
	/// Reads the term Plurals/word1, word2 or word5, the form for 1, for 2 to 4 and for 5 or more. Russian and
	/// Belarusian choose it by the last digits (21 takes form 1, 22 form 2, 25 and 12 form 5); the other languages
	/// take form 1 for one and form 5 for any other number.
	/// </summary>
	static string PluralForNumber(string word, int number)
	{
		int n100 = Mathf.Abs(number) % 100;
		int n10 = n100 % 10;
		string form = Mathf.Abs(number) == 1 ? "1" : "5";
		Languages lang = Toolbox.Instance.statePersister.currentLanguage;
		if (lang == Languages.Russian || lang == Languages.Belarusian)
		{
			if (n10 == 1 && n100 != 11)
			{
				form = "1";
			}
			else if (n10 >= 2 && n10 <= 4 && (n100 < 12 || n100 > 14))
			{
				form = "2";
			}
			else
			{
				form = "5";
			}
		}
		return LocalizationManager.GetTranslation("Plurals/" + word + form);
	}
}
