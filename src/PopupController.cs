/*
 * Runs a generic popup. The buttons record which result was chosen and trigger the Animator's
 * "Disappear" state. Only when DisappearAnimationComplete is called is that result passed on to
 * the popup manager. For the VIP type, Start also fills a localization parameter with the daily
 * hint count for subscribers.
 */
using HM;
using UnityEngine;
using UnityEngine.UI;

public class PopupController : MonoBehaviour
{
    public PopupManager.PopupType popupType;
    public event System.Action onAppear;
    [Space]
    public GameObject downText;
    public GameObject upText;
    [Space]
    public Text str10Text;
    public Text yesButtonText;

    /// <summary>
    /// Set by ClosePressed or YesPressed before the animation starts and read once it ends. Until a
    /// press it holds the enum default, OkPressed.
    /// </summary>
    private Result _result;

    private void Start()
    {
        if (popupType == PopupManager.PopupType.VIP)
        {
            upText.GetComponent<I2.Loc.LocalizationParamsManager>()
                .SetParameterValue("HINTSFORSUBSCRIBE", Toolbox.Instance.statePersister.HintsPerDayForSubscribe.ToString(), true);
        }
    }

    public void JustAppeared()
    {
        if (onAppear != null)
            onAppear();
    }

    public void ClosePressed()
    {
        HMSingleton<Toolbox>.Instance.soundManager.PlayButtonSound();
        _result = Result.ClosePressed;
        ShowDisappearAnimation();
    }

    public void YesPressed()
    {
        HMSingleton<Toolbox>.Instance.soundManager.PlayButtonSound();
        _result = Result.OkPressed;
        ShowDisappearAnimation();
    }

    public void AboutPressed()
    {
        // Only the two friend-related types react. The inbox flag is set first and the popup then
        // closes, so the flag is already in place when the manager's PopupClosePressed runs after
        // the animation.
        if (popupType == PopupManager.PopupType.GotFriendsLeaves || popupType == PopupManager.PopupType.GotFriendsAskFor)
        {
            HMSingleton<Toolbox>.Instance.popupManager.needToOpenInbox = true;

            ClosePressed();
        }
    }

    /// <summary>
    /// The popup manager hears about the press only here, at the end of the disappear animation,
    /// not when the button is pressed.
    /// </summary>
    public void DisappearAnimationComplete()
    {
        if (_result == Result.ClosePressed)
            HMSingleton<Toolbox>.Instance.popupManager.PopupClosePressed();
        else if (_result == Result.OkPressed)
            HMSingleton<Toolbox>.Instance.popupManager.PopupYesPressed(popupType);
    }

    private void ShowDisappearAnimation()
    {
        var anim = GetComponent<Animator>();
        if (anim != null)
            anim.SetTrigger("Disappear");
    }

    #region Private

    private enum Result
    {
        OkPressed,
        ClosePressed
    }

    #endregion
}
