/*
 * A language picker whose arrow buttons apply each step at once through statePersister. It
 * remembers the language it opened with, so closing puts that language back, while yes keeps the
 * new choice. Yes and Close only trigger the Disappear animation. DisappearAnimationComplete then
 * acts on the stored result and reports to popupManager.
 */
using HM;
using UnityEngine;

public class LanguagePopupController : MonoBehaviour
{
	public PopupManager.PopupType popupType;

	[SerializeField]
	private UILeftRightButtonController _leftButton;
	[SerializeField]
	private UILeftRightButtonController _rightButton;

	private enum Result
	{
		OkPressed,
		ClosePressed
	}

	/// <summary>
	/// Defaults to OkPressed, the enum's first value, so if DisappearAnimationComplete runs before
	/// any button press, the choice is kept.
	/// </summary>
	private Result _result;

	private int _currentLanguageIndex;
	/// <summary>
	/// Restored by RestoreLanguage when the popup is closed instead of confirmed.
	/// </summary>
	private int _languageIndexAtStart;
	private int _maxLanguages;


	void Start ()
	{
		// Indexes run from 0 to the number of enum values minus one, and SaveLanguage casts them
		// straight to the enum.
		_maxLanguages = System.Enum.GetValues(typeof(WWConstants.Languages)).Length;
		_currentLanguageIndex = HMSingleton<Toolbox>.Instance.statePersister.LanguageIndex;
		_languageIndexAtStart = _currentLanguageIndex;

		UpdateButtonsState();
	}

	/// <summary>
	/// Disables the arrow that would leave the valid range. Example: with 3 languages, index 0
	/// disables left, and index 2 disables right.
	/// </summary>
	void UpdateButtonsState()
	{
		_leftButton.State = _currentLanguageIndex == 0 ? UILeftRightButtonController.ButtonState.LeftDisabled : UILeftRightButtonController.ButtonState.LeftEnabled;
		_rightButton.State
			= _currentLanguageIndex == _maxLanguages - 1
				? UILeftRightButtonController.ButtonState.RightDisabled
				: UILeftRightButtonController.ButtonState.RightEnabled;
	}

	public event System.Action onAppear;

	public void LeftButtonPressed()
	{
		HMSingleton<Toolbox>.Instance.soundManager.PlayButtonSound();
		// The bound check keeps the index at 0, but the language is still saved again and the
		// buttons refreshed.
		if (_currentLanguageIndex > 0)
		{
			_currentLanguageIndex--;
		}

		SaveLanguage();
		UpdateButtonsState();
	}

	public void RightButtonPressed()
	{
		HMSingleton<Toolbox>.Instance.soundManager.PlayButtonSound();
		if (_currentLanguageIndex < _maxLanguages - 1)
		{
			_currentLanguageIndex++;
		}

		SaveLanguage();
		UpdateButtonsState();
	}

	public void JustAppeared()
	{
		HMSingleton<Toolbox>.Instance.facebookManager.RegisterEventPopupLangSelectionShow();
		if (onAppear != null)
			onAppear();
	}

	public void ClosePressed ()
	{
		HMSingleton<Toolbox>.Instance.soundManager.PlayButtonSound();
		HMSingleton<Toolbox>.Instance.facebookManager.RegisterEventButtonPressedStartLanguageClosed();
		_result = Result.ClosePressed;
		ShowDisappearAnimation();
	}

	public void YesPressed ()
	{
		HMSingleton<Toolbox>.Instance.soundManager.PlayButtonSound();
		_result = Result.OkPressed;
		ShowDisappearAnimation();
	}

	public void AboutPressed ()
	{
	}

	public void DisappearAnimationComplete()
	{
		// Saves the current index once more before acting on the result, so the persisted language
		// matches the picker.
		SaveLanguage();

		switch (_result)
		{
			case Result.ClosePressed:
				// Close reverts to the opening language and saves it again, discarding every step
				// made in this popup.
				RestoreLanguage();
				HMSingleton<Toolbox>.Instance.popupManager.PopupClosePressed();
				break;
			case Result.OkPressed:
				HMSingleton<Toolbox>.Instance.popupManager.PopupYesPressed(popupType);
				break;
		}
	}

	void ShowDisappearAnimation ()
	{
		Animator anim = GetComponent<Animator>();
		if (anim != null)
		{
			anim.SetTrigger("Disappear");
		}
	}

	void RestoreLanguage()
	{
		_currentLanguageIndex = _languageIndexAtStart;
		SaveLanguage();
		UpdateButtonsState();
	}

	void SaveLanguage()
	{
		HMSingleton<Toolbox>.Instance.statePersister.ChangeLanguageTo((WWConstants.Languages) _currentLanguageIndex);
	}
}
