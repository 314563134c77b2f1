/*
 * Shows an update message picked by messasgeIndex, whose localization term is
 * "Popups/UpdateMessage" followed by the index, so index 3 reads "Popups/UpdateMessage3". Close
 * and yes record which was pressed and trigger the Disappear animation. DisappearAnimationComplete
 * then reports close or yes for popupType to popupManager.
 */
using HM;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class NewsPopupController : MonoBehaviour
{
	private const string kTermPopupsPrefix = "Popups/";
	public PopupManager.PopupType popupType;

	[Space]
	[SerializeField]
	private Text mainText;

	// Hide in inspector
	[HideInInspector]
	public int messasgeIndex;

	private enum Result
	{
		OkPressed,
		ClosePressed
	}

	private Result _result;

	public event System.Action onAppear;

	void Start()
	{
		string termName = kTermPopupsPrefix + "UpdateMessage" + messasgeIndex.ToString();
		string translatedString = I2.Loc.LocalizationManager.GetTranslation(termName);

		mainText.text = translatedString;
	}

	public void JustAppeared()
	{
		if (onAppear != null)
			onAppear();
	}

	public void ClosePressed ()
	{
		HMSingleton<Toolbox>.Instance.soundManager.PlayButtonSound();
		_result = Result.ClosePressed;
		ShowDisappearAnimation();
	}

	public void YesPressed ()
	{
		HMSingleton<Toolbox>.Instance.soundManager.PlayButtonSound();
		_result = Result.OkPressed;
		ShowDisappearAnimation();
	}

	public void DisappearAnimationComplete()
	{
		if (_result == Result.ClosePressed)
		{
			HMSingleton<Toolbox>.Instance.popupManager.PopupClosePressed();
		}
		else if (_result == Result.OkPressed)
		{
			HMSingleton<Toolbox>.Instance.popupManager.PopupYesPressed(popupType);
		}
	}

	void ShowDisappearAnimation ()
	{
		Animator anim = GetComponent<Animator>();
		// With no Animator, nothing is triggered here, so this class gives no result to
		// DisappearAnimationComplete.
		if (anim != null)
		{
			anim.SetTrigger("Disappear");
		}
	}
}
