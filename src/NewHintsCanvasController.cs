/*
 * Sets up one shared reward popup for many reward sources: video, daily bag, sharing, sign-in,
 * follow, roulette, missions and subscription. Each SwitchTo method records the source in
 * newHintsType, fills in the caption texts and bottles, and chooses which of the ok button, back
 * button and sand clock are shown. The "not available" variants run a countdown, updated once a
 * second by InvokeRepeating. When it reaches zero, the ok button appears but behaves like back,
 * because _okAsBack is set. Ok and back trigger the Disappear animation and tell popupManager
 * after a fixed delay, and OnDisable cancels any pending calls.
 */
using HM;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class NewHintsCanvasController : MonoBehaviour
{
	public Text subCaption;
	public Text freeHints;

	public GameObject freeHintsBlock;

	public GameObject backButton;
	public GameObject okButton;
	public GameObject sandClockImage;

	public Text timerText;

	[SerializeField]
	private NewHintsBottleController bottle1Controller;

	[SerializeField]
	private NewHintsBottleController bottle2Controller;

	[Space]
	[SerializeField]
	private GameObject bottlesContainer;

	[SerializeField]
	private GameObject chipsContainer;

	[HideInInspector]
	public PopupManager.NewHintsPopupType newHintsType;

	/// <summary>
	/// When set, the next OnEnable skips the Default animator trigger once and clears the flag.
	/// Every later enable resets the animator.
	/// </summary>
	[HideInInspector]
	public bool firstStarted;

    [Header("Video")]
	public GameObject videoLabelContainer;
	public WeekElementController[] videoLabelsControllers;
	public Text[] dropsText;

	/// <summary>
	/// Seconds left on the countdown. UpdateTimer shows it and lowers it by one.
	/// </summary>
	private int _timeLeft;
	/// <summary>
	/// Set when a countdown finishes. OkButtonPressed then closes through the back path instead of
	/// reporting yes. The SwitchToTokens and SwitchToHints calls clear it.
	/// </summary>
	private bool _okAsBack;

	void OnEnable()
	{
		if (!firstStarted)
		{
			GetComponent<Animator>().SetTrigger("Default");
		}
		else
		{
			firstStarted = false;
		}
	}

	void OnDisable()
	{
		// Stops the countdown and any pending CloseNow or OkNow. If the popup is disabled within
		// the delay, popupManager gets no report.
		CancelInvoke();
	}

	/// <summary>
	/// Switches the display from bottles to chips. The SwitchToTokens methods below do not update
	/// the bottles themselves.
	/// </summary>
	public void SwitchToTokens()
	{
		_okAsBack = false;
		bottlesContainer.SetActive(false);
		chipsContainer.SetActive(true);
	}

	public void SwitchToHints()
	{
		_okAsBack = false;
		bottlesContainer.SetActive(true);
		chipsContainer.SetActive(false);
	}

	public void SwitchToHintsForVideo(int videoNumber, int[] hintsForVideo, bool noHints = false, int timeLeft = 0)
	{
		newHintsType = PopupManager.NewHintsPopupType.Video;

		videoLabelContainer.SetActive(true);

		// Fills the drop labels up to the shorter of the two arrays, so extra labels or extra
		// rewards are left alone.
		for (int i = 0; i < dropsText.Length && i < hintsForVideo.Length; i++)
		{
			dropsText[i].text = "+" + hintsForVideo[i].ToString();
		}

		if (!noHints)
		{
			// videoNumber indexes into hintsForVideo, so it must be a valid index here.
			int numberOfHints = hintsForVideo[videoNumber];

			UpdateBottles(numberOfHints);

			string str = ScriptLocalization.Popups.EarnedHintsForVideo.ToUpper();
			str = str.Replace("{[FREEHINTS]}", numberOfHints.ToString());
			str = str.Replace("{[HINT]}", WWConstants.HintsStringForNumber(numberOfHints).ToUpper());

			freeHints.text = str;

			okButton.SetActive(true);
			backButton.SetActive(false);
			sandClockImage.SetActive(false);

			// Previews the next video's reward, or wraps to the first one after the last video,
			// which also switches the caption. Example: rewards [1,2,3] and video 1 earn 2 and
			// preview 3 with the video-reward caption. Video 2 earns 3 and previews 1 with the
			// not-available caption.
			numberOfHints = videoNumber >= hintsForVideo.Length - 1 ? hintsForVideo[0] : hintsForVideo[videoNumber + 1];
			str = videoNumber >= hintsForVideo.Length - 1 ? ScriptLocalization.Popups.VideoNotAvailTime.ToUpper() : ScriptLocalization.Popups.VideoReward.ToUpper();
			str = str.Replace("{[FREEHINTS]}", numberOfHints.ToString());
			str = str.Replace("{[HINT]}", WWConstants.HintsStringForNumber(numberOfHints).ToUpper());

			subCaption.text = str;

			// Labels for earlier videos are opened with a delay of 0, and the current one with 0.2
			// and a different flag. This is skipped when videoNumber has no label.
			if (videoNumber < videoLabelsControllers.Length)
			{
				for (int i = 0; i < videoNumber; i++)
				{
					videoLabelsControllers[i].SwitchToOpened(0f, false, false);
				}
                videoLabelsControllers[videoNumber].SwitchToOpened(0.2f, true, false);
            }
		}
		else
		{
			freeHints.text = ScriptLocalization.Popups.VideoRewardCaption.ToUpper();

			okButton.SetActive(false);
			backButton.SetActive(true);
			sandClockImage.SetActive(true);

			// Here the whole caption is uppercased after the placeholders are replaced, unlike the
			// branch above, which uppercases the template first.
			StartTimer(timeLeft);

			UpdateBottles(0);

			string str = ScriptLocalization.Popups.VideoNotAvailTime;
			str = str.Replace("{[FREEHINTS]}", hintsForVideo[0].ToString());
			str = str.Replace("{[HINT]}", WWConstants.HintsStringForNumber(hintsForVideo[0]).ToUpper());
			subCaption.text = str.ToUpper();
		}
	}

	public void SwitchToNoHintsForBagNow(int waitTime)
	{
		newHintsType = PopupManager.NewHintsPopupType.No;

		UpdateBottles(0);

		videoLabelContainer.SetActive(false);

		okButton.SetActive(false);
		sandClockImage.SetActive(true);

		freeHints.text = ScriptLocalization.Popups.DailyRewardCaption.ToUpper();
		backButton.SetActive(true);

        subCaption.text = ScriptLocalization.Popups.RewardNotAvail.ToUpper();

		StartTimer(waitTime);
	}

	public void SwitchToNoHintsForVideoNoInternetNow()
	{
		newHintsType = PopupManager.NewHintsPopupType.No;

		UpdateBottles(0);

		videoLabelContainer.SetActive(false);

		okButton.SetActive(false);
		sandClockImage.SetActive(true);

		freeHints.text = ScriptLocalization.Popups.VideoRewardCaption.ToUpper();
		backButton.SetActive(true);

        subCaption.text = ScriptLocalization.Popups.VideoNotLoaded.ToUpper();

        // With a time of 0, StartTimer shows zero and starts no countdown. UpdateTimer never runs,
        // so the ok button stays hidden and only back is offered.
        StartTimer(0);
	}

	public void SwitchToHintsForShareScore(int numberOfHints)
	{
		newHintsType = PopupManager.NewHintsPopupType.SharingScore;

		videoLabelContainer.SetActive(false);

		UpdateBottles(numberOfHints);
		freeHints.text = numberOfHints.ToString() + " " + WWConstants.HintsStringForNumber(numberOfHints).ToUpper();

        subCaption.text = ScriptLocalization.Popups.ShareReward.ToUpper();

		okButton.SetActive(true);
		sandClockImage.SetActive(false);
		backButton.SetActive(false);
	}

	public void SwitchToHintsForSharePack(int numberOfHints)
	{
		newHintsType = PopupManager.NewHintsPopupType.SharingPack;

		videoLabelContainer.SetActive(false);

		UpdateBottles(numberOfHints);
		freeHints.text = numberOfHints.ToString() + " " + WWConstants.HintsStringForNumber(numberOfHints).ToUpper();

        subCaption.text = ScriptLocalization.Popups.ShareReward.ToUpper();

		okButton.SetActive(true);
		sandClockImage.SetActive(false);
		backButton.SetActive(false);
	}

	public void SwitchToHintsForBag(int numberOfHints)
	{
		newHintsType = PopupManager.NewHintsPopupType.Bag;

		UpdateBottles(numberOfHints);
		freeHints.text = numberOfHints.ToString() + " " + WWConstants.HintsStringForNumber(numberOfHints).ToUpper();

        subCaption.text = ScriptLocalization.Popups.BagReward.ToUpper();

		videoLabelContainer.SetActive(false);

		okButton.SetActive(true);
		sandClockImage.SetActive(false);
		backButton.SetActive(false);
	}

	public void SwitchToHintsForSignIn(int numberOfHints)
	{
		newHintsType = PopupManager.NewHintsPopupType.SignIn;

		UpdateBottles(numberOfHints);
		freeHints.text = numberOfHints.ToString() + " " + WWConstants.HintsStringForNumber(numberOfHints).ToUpper();

        subCaption.text = ScriptLocalization.Popups.RewardSignIn.ToUpper();

		videoLabelContainer.SetActive(false);

		okButton.SetActive(true);
		sandClockImage.SetActive(false);
		backButton.SetActive(false);
	}

	public void SwitchToHintsForFollowUs(int numberOfHints)
	{
		newHintsType = PopupManager.NewHintsPopupType.FollowUs;

		UpdateBottles(numberOfHints);
		freeHints.text = numberOfHints.ToString() + " " + WWConstants.HintsStringForNumber(numberOfHints).ToUpper();

        subCaption.text = ScriptLocalization.Popups.RewardFollow.ToUpper();

		videoLabelContainer.SetActive(false);

		okButton.SetActive(true);
		sandClockImage.SetActive(false);
		backButton.SetActive(false);
	}

	public void SwitchToHintsForRoulette(int numberOfHints)
	{
		newHintsType = PopupManager.NewHintsPopupType.RouletteHints;

		UpdateBottles(numberOfHints);

		// A roulette result of zero shows the empty and try-again captions instead of a count.
		if (numberOfHints > 0)
		{
			freeHints.text = numberOfHints.ToString() + " " + WWConstants.HintsStringForNumber(numberOfHints).ToUpper();
	        subCaption.text = ScriptLocalization.Popups.RewardRoulette.ToUpper();
		}
		else
		{
			freeHints.text = ScriptLocalization.Popups.Empty.ToUpper();
			subCaption.text = ScriptLocalization.Popups.TryNextTime.ToUpper();
		}

		videoLabelContainer.SetActive(false);

		okButton.SetActive(true);
		sandClockImage.SetActive(false);
		backButton.SetActive(false);
	}

	public void SwitchToHintsForMission(int numberOfHints, string missionDesc)
	{
		newHintsType = PopupManager.NewHintsPopupType.MissionHints;

		UpdateBottles(numberOfHints);
		freeHints.text = numberOfHints.ToString() + " " + WWConstants.HintsStringForNumber(numberOfHints).ToUpper();
		// The caller's mission text may contain a {[TIMES]} placeholder, which takes the uppercase
		// times word for the hint count.
		missionDesc = missionDesc.Replace("{[TIMES]}", WWConstants.TimesStringForNumber(numberOfHints).ToUpper());

		subCaption.text = missionDesc;

		videoLabelContainer.SetActive(false);

		okButton.SetActive(true);
		sandClockImage.SetActive(false);
		backButton.SetActive(false);
	}

	public void SwitchToTokensForRoulette(int numberOfTokens)
	{
		newHintsType = PopupManager.NewHintsPopupType.RouletteTokens;

		freeHints.text = numberOfTokens.ToString() + " " + WWConstants.SpinsStringForNumber(numberOfTokens).ToUpper();
        subCaption.text = ScriptLocalization.Popups.RewardRoulette.ToUpper();

		videoLabelContainer.SetActive(false);

		okButton.SetActive(true);
		sandClockImage.SetActive(false);
		backButton.SetActive(false);
	}

	public void SwitchToTokensForMission(int numberOfTokens, string missionDesc)
	{
		newHintsType = PopupManager.NewHintsPopupType.MissionTokens;

		freeHints.text = numberOfTokens.ToString() + " " + WWConstants.SpinsStringForNumber(numberOfTokens).ToUpper();

		subCaption.text = missionDesc;

		videoLabelContainer.SetActive(false);

		okButton.SetActive(true);
		sandClockImage.SetActive(false);
		backButton.SetActive(false);
	}

	public void SwitchToHintsForSubscription(int numberOfHints)
	{
		newHintsType = PopupManager.NewHintsPopupType.SubscriptionHints;

		UpdateBottles(numberOfHints);
		freeHints.text = numberOfHints + " " + WWConstants.HintsStringForNumber(numberOfHints).ToUpper();

		subCaption.text = ScriptLocalization.Popups.RewardSubscription.ToUpper();

		videoLabelContainer.SetActive(false);

		okButton.SetActive(true);
		sandClockImage.SetActive(false);
		backButton.SetActive(false);
	}

	public void BackButtonPressed()
	{
		HMSingleton<Toolbox>.Instance.soundManager.PlayButtonSound();

		GetComponent<Animator>().SetTrigger("Disappear");
		// The Disappear animation starts now. popupManager is told to close after the fixed delay,
		// through CloseNow.
		Invoke("CloseNow", 0.41666666f);
	}

	public void OkButtonPressed()
	{
		// After a finished countdown, ok closes the popup like back instead of reporting yes.
		if (!_okAsBack)
		{
			HMSingleton<Toolbox>.Instance.soundManager.PlayButtonSound();

			GetComponent<Animator>().SetTrigger("Disappear");
			Invoke("OkNow", 0.41666666f);
		}
		else
		{
			BackButtonPressed();
		}
	}

	void CloseNow()
	{
		HMSingleton<Toolbox>.Instance.popupManager.PopupClosePressed();
	}

	void OkNow()
	{
		HMSingleton<Toolbox>.Instance.popupManager.PopupYesPressed(PopupManager.PopupType.NewHints);
	}

	private void StartTimer(int timeLeft)
	{
		// A positive time starts a repeating call, first at once and then every second. Zero or
		// less only shows the zero time.
		if (timeLeft > 0)
		{
			_timeLeft = timeLeft;
			InvokeRepeating("UpdateTimer", 0f, 1);
		}
		else
		{
			timerText.text = WWConstants.ConvertSecondsToString(0);
		}
	}

	/// <summary>
	/// Shows the time left, then lowers it. Example: from 3 it shows 3, 2 and 1 at 0, 1 and 2
	/// seconds. At 3 seconds it stops, hides the sand clock and shows ok with _okAsBack set. The
	/// text keeps the last value shown.
	/// </summary>
	void UpdateTimer()
	{
		if (_timeLeft > 0)
		{
			string result = WWConstants.ConvertSecondsToString(_timeLeft);
			timerText.text = result;
			_timeLeft--;
		}
		else
		{
			CancelInvoke("UpdateTimer");
			sandClockImage.SetActive(false);
			okButton.SetActive(true);
			_okAsBack = true;
		}
	}

	private void UpdateBottles(int hints)
	{
		// Both bottles always show the same count.
		bottle1Controller.SetHintsNumber(hints);
		bottle2Controller.SetHintsNumber(hints);
	}
}
