/*
 * Drives the daily-puzzle popup in three views: a countdown until the next puzzle, a solved
 * message, and a last-day box-opening view when the popup manager's day is 6. The Show methods
 * pick the view, fill localization parameters from the reward table in the state persister, and
 * light the week's elements. In the countdown view, a once-per-second invoke updates the timer and
 * swaps in the OK button when it reaches zero. OK and Back both play a disappear animation, then
 * report the result to the popup manager after 0.25 s.
 */
using HM;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class DailyPuzzleViewController : MonoBehaviour
{
	[Header("Localization")]
	public LocalizationParamsManager lastDayStringParams;
	[Space]
	public Localize solvedLocalize;
	public LocalizationParamsManager solvedSubCaptionParams;
	public LocalizationParamsManager solvedCaptionParams;
	[Space]
	public Localize soonLocalize;
	public LocalizationParamsManager soonSubCaptionParams;
	public LocalizationParamsManager soonCaptionParams;
	[Header("Game objects")]
	public WeekElementController[] elementControllers;
	[Header("SoonContainerObjects")]
	[SerializeField]
	private GameObject soonOkButton;
	[SerializeField]
	private GameObject soonButton;
	public GameObject backButton;
	public GameObject lastDayContainer;
	public GameObject solvedContainer;
	public GameObject soonContainer;
	public Text soonTimerText;
	public Animator boxAnimator;
	public ParticleSystem particleEmitter;
	/// <summary>
	/// Taken in Awake so Start's reward setup and every Show call can read it.
	/// </summary>
	private StatePersister _sp;
	private int _timerCounter;
	private float _timeForBGState;
	private int _dayForDaily;
	private Result _result;

	private enum Result 
	{
		OkPressed,
		ClosePressed
	}

	private void Awake()
	{
		_sp = Toolbox.Instance.statePersister;
	}

	private void Start()
	{
		UpdateRewards();
	}

	private void OnDestroy()
	{
		StopTimer();
	}

	public void OkButtonPressed()
	{
		// While the delayed completion is pending, further presses are ignored, so the popup
		// manager is notified only once.
		if (IsInvoking("DisappearAnimationComplete"))
		{
			return;
		}
		Toolbox.Instance.soundManager.PlayButtonSound();
		_result = Result.OkPressed;
		ShowDisappearAnimation();
		// A 0.25 s delay lets the disappear animation play before the popup manager acts.
		Invoke("DisappearAnimationComplete", 0.25f);
	}

	public void BackButtonPressed()
	{
		if (IsInvoking("DisappearAnimationComplete"))
		{
			return;
		}
		Toolbox.Instance.soundManager.PlayButtonSound();
		_result = Result.ClosePressed;
		ShowDisappearAnimation();
		Invoke("DisappearAnimationComplete", 0.25f);
	}

	public void ShowAsNewPuzzleSoon()
	{
		SetLocalizationParamsSoon();

		// Day index 6 shows the box already opened instead of replaying the opening.
		if (Toolbox.Instance.popupManager.dayForDaily == 6)
		{
			boxAnimator.SetTrigger("BoomedIdle");
		}

		ColorElements(false);
		backButton.SetActive(true);
		lastDayContainer.SetActive(false);
		solvedContainer.SetActive(false);
		soonContainer.SetActive(true);

		// The remaining seconds come from TimeManager under a per-language key: the language
		// string followed by "DailyTimerTimer".
		_timerCounter =
			TimeManager.Instance.FireTimeWithTimeInterval(_sp.DailyPuzzlePeriodTime,
				_sp.LanguageStr + "DailyTimerTimer");
		StartTimer();
	}

	public void ShowAsPuzzleSolved(int dayForDaily)
	{
		_dayForDaily = dayForDaily;
		SetLocalizationParamsSolved();
		ColorElements(true);
		backButton.SetActive(false);
		soonContainer.SetActive(false);

		if (Toolbox.Instance.popupManager.dayForDaily == 6)
		{
			lastDayContainer.SetActive(true);
			solvedContainer.SetActive(false);
			boxAnimator.SetTrigger("Boom");
			Toolbox.Instance.soundManager.PlayBoxOpenedSound();
		}
		else
		{
			lastDayContainer.SetActive(false);
			solvedContainer.SetActive(true);
		}
	}

	public void ShowAsTimeForNewPuzzle()
	{
		soonButton.SetActive(false);
		soonOkButton.SetActive(true);
	}

	private void ColorElements(bool withAnimation)
	{
		var puzzleDay = Toolbox.Instance.popupManager.dayForDaily;
		for (int i = 0; i < elementControllers.Length; i++)
		{
			// Elements before the current day open instantly without animation. The current day
			// opens after 0.5 s, animated only when requested, and later days are left untouched.
			// For example, day 2 opens elements 0 and 1 at once and element 2 after the delay.
			if (i < puzzleDay)
			{
				elementControllers[i].SwitchToOpened(0, false, false);
			}

			if (i == puzzleDay)
			{
				elementControllers[i].SwitchToOpened(0.5f, withAnimation, withAnimation);
			}
		}
	}

	void UpdateRewards()
	{
		var puzzledRewards = _sp.DailyPuzzleRewards;

		for (var index = 0; index < elementControllers.Length; index++)
		{
			// Element i shows reward i, so the reward array must be at least as long as
			// elementControllers.
			elementControllers[index].dropText.text = "+" + puzzledRewards[index];
		}
	}

	void StartTimer()
	{
		InvokeRepeating(nameof(UpdateTimer), 0f, 1f);
	}

	void StopTimer()
	{
		if (IsInvoking(nameof(UpdateTimer)))
		{
			CancelInvoke(nameof(UpdateTimer));
		}
	}

	void UpdateTimer()
	{
		// The counter is decremented before display, so the first tick shows one second less than
		// fetched. At zero the timer keeps running and re-applies the button swap every second.
		if (_timerCounter > 0)
		{
			_timerCounter--;
			soonTimerText.text = WWConstants.ConvertSecondsToString(_timerCounter);
		}
		else
		{
			ShowAsTimeForNewPuzzle();
		}
	}

	private void OnApplicationPause(bool pauseState)
	{
		// The counter is re-read on resume, because no ticks ran while the app was paused.
		if (!pauseState && soonContainer.activeSelf)
		{
			_timerCounter =
				TimeManager.Instance.FireTimeWithTimeInterval(_sp.DailyPuzzlePeriodTime,
					_sp.LanguageStr + "DailyTimerTimer");
		}
	}

	void SetLocalizationParamsSolved()
	{
		var hintsReward = _sp.DailyPuzzleRewards[_dayForDaily];
		int tomorrowsReward;


		// On the last reward index, the term switches to the seventh-day text and tomorrow wraps
		// to reward 0. For example, with 7 rewards and day 6, tomorrow shows rewards[0].
		if (_dayForDaily >= _sp.DailyPuzzleRewards.Length - 1)
		{
			solvedLocalize.SetTerm("UI/YouWinHints7thDay");
			tomorrowsReward = _sp.DailyPuzzleRewards[0];
		}
		else
		{
			tomorrowsReward = _sp.DailyPuzzleRewards[_dayForDaily + 1];
		}

		solvedCaptionParams.SetParameterValue("WINHINTSTODAY", hintsReward.ToString());
		solvedCaptionParams.SetParameterValue("HINT", WWConstants.HintsStringForNumber(hintsReward));

		solvedSubCaptionParams.SetParameterValue("WINHINTSTOMORROW", tomorrowsReward.ToString());
		solvedSubCaptionParams.SetParameterValue("HINT", WWConstants.HintsStringForNumber(tomorrowsReward));

		lastDayStringParams.SetParameterValue("HINTSFORGIFT",
			_sp.DailyPuzzleRewards[_sp.DailyPuzzleRewards.Length - 1].ToString());
		lastDayStringParams.SetParameterValue("TIMEFORDOUBLESCORE",
			(_sp.WeekLastPuzzleDoubleScoreTimeReward/60/60).ToString());
		lastDayStringParams.SetParameterValue("HINT",
			WWConstants.HintsStringForNumber(_sp.DailyPuzzleRewards[_sp.DailyPuzzleRewards.Length - 1]));
	}

	void SetLocalizationParamsSoon()
	{
		var puzzleDay = Toolbox.Instance.popupManager.dayForDaily;

		if (puzzleDay == _sp.DailyPuzzleRewards.Length - 1)
		{
			soonLocalize.SetTerm("UI/YouWinHints7thDay");
		}

		// Tomorrow's reward is indexed by PlayingDailyPuzzleDayNumber rather than by the popup
		// manager's day.
		var tomorrowsReward = _sp.DailyPuzzleRewards[_sp.PlayingDailyPuzzleDayNumber];

		soonSubCaptionParams.SetParameterValue("WINHINTSTOMORROW", tomorrowsReward.ToString());
		soonSubCaptionParams.SetParameterValue("HINT", WWConstants.HintsStringForNumber(tomorrowsReward));
	}

	void ShowDisappearAnimation()
	{
		var anim = GetComponent<Animator>();
		if (anim != null)
		{
			anim.SetTrigger("Disappear");
		}
	}

	private void DisappearAnimationComplete()
	{
		// Missions are re-checked if either the daily-puzzle or the weekly-challenge mission is
		// still incomplete.
		if (!_sp.MissionCompleteDailyPuzzle
			|| !_sp.MissionCompleteWeeklyChallenge)
		{
			Toolbox.Instance.missionsManager.CheckMissionsForCompletition(false);
		}

		// The stored result picks the callback: Back closes the popup, and OK runs the
		// daily-puzzle close.
		if (_result == Result.ClosePressed)
		{
			Toolbox.Instance.popupManager.PopupClosePressed();
		}
		else if (_result == Result.OkPressed)
		{
			Toolbox.Instance.popupManager.PopupDailyPuzzleClose();
		}
	}
}
