/*
 * Runs the settings screen. On enable it stretches itself to full screen and loads persisted state
 * into the language arrows, toggles, Facebook button and reward rows. Button callbacks write
 * changes back to statePersister and the sound manager. Language arrows step an index clamped to
 * the Languages enum range and apply each step at once; on exit, a changed index is also saved and
 * announced. Facebook login and logout events refresh the restricted rows while the screen is
 * enabled. Closing goes through BackButtonPressed, which is guarded against repeats.
 */
using DG.Tweening;
using ELBELIA;
using I2.Loc;
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;


#region From DEVELOPER

public class SettingsCanvasController : MonoBehaviour
{
    [Header("Objects")]
    public UILeftRightButtonController leftButton;
    public UILeftRightButtonController rightButton;
    public UnityEngine.UI.Image flag;
    public GameObject starsBlock;
    public GameObject rateUsButton;
    public GameObject fbConnectButton;
    public Text fbConnectButtonText;
    public GameObject fbConnectRedLine;
    public GameObject fbConnectRedLineText;
    public GameObject notifyGalka;
    public GameObject notifyGO;
    public GameObject tapticGalka;
    public GameObject tapticGO;
    public GameObject rotationButtonBlock;

    [Space]
     public UISwitchedButtonController musicButton;
    public UISwitchedButtonController soundButton;
    public UISwitchedButtonController screenButton;

    /// <summary>
    /// Index into WWConstants.Languages; it runs from 0 to _maxLanguages - 1 and is cast straight
    /// to the enum in ChangeLanguage.
    /// </summary>
    int _currentLanguageIndex;
    /// <summary>
    /// Value when the screen opened, compared in ExitNow to decide whether to save and notify.
    /// </summary>
    int _languageIndexAtStart;
    int _maxLanguages;
    /// <summary>
    /// Set on the first back press so that later presses, from the button or Escape, do nothing
    /// until the next OnEnable.
    /// </summary>
    bool _closing;

    void Awake()
    {
        _maxLanguages = System.Enum.GetValues(typeof(WWConstants.Languages)).Length;
    }

    void OnEnable()
    {
        _closing = false;
        // Removed in OnDisable, so row refreshes happen only while the screen is enabled.
        HMSingleton<Toolbox>.Instance.facebookManager.onLogin += FBLoggedIn;
        HMSingleton<Toolbox>.Instance.facebookManager.onLogout += FBLoggedOut;

        JustifySize();
        _currentLanguageIndex = HMSingleton<Toolbox>.Instance.statePersister.LanguageIndex;
        _languageIndexAtStart = _currentLanguageIndex;
        UpdateButtonsState();
        UpdateSwitchedButtons();
    }

    void OnDisable()
    {
        // Unsubscribing is skipped when the toolbox instance is null.
        if (HMSingleton<Toolbox>.Instance != null)
        {
            HMSingleton<Toolbox>.Instance.facebookManager.onLogin -= FBLoggedIn;
            HMSingleton<Toolbox>.Instance.facebookManager.onLogout -= FBLoggedOut;
        }
    }

    void OnDestroy()
    {
        if (transform.parent.gameObject.activeSelf)
            {
                HMSingleton<Toolbox>.Instance.statePersister.SpecialScreenClosed();
            }
    }

    void Update()
    {
        // Escape acts as the back button, but only after every tutorial is finished.
        if (Input.GetKeyDown(KeyCode.Escape)&& HMSingleton<Toolbox>.Instance.statePersister.TutorialFinishedAll)
        {
            BackButtonPressed();
        }
    }

    #region Different tabs update functions

    void UpdateButtonsState()
    {
        // With three languages: index 0 disables left and enables right, and index 2 enables left
        // and disables right.
        if (_currentLanguageIndex == 0)
        {
            leftButton.State = UILeftRightButtonController.ButtonState.LeftDisabled;
        } else
        {
            leftButton.State = UILeftRightButtonController.ButtonState.LeftEnabled;
        }

        if (_currentLanguageIndex == _maxLanguages - 1)
        {
            rightButton.State = UILeftRightButtonController.ButtonState.RightDisabled;
        } else
        {
            rightButton.State = UILeftRightButtonController.ButtonState.RightEnabled;
        }
        

        // Also refreshes the restricted rows, whose localized texts change with the language.
        UpdateRestrictedButtons();
    }

    void JustifySize()
    {
        var rt = GetComponent<RectTransform>();
        rt.localScale = Vector3.one;
        
        // Stretching it to full screen
        rt.anchorMin = new Vector2(0, 0);
        rt.anchorMax = new Vector2(1, 1);
        rt.offsetMin = new Vector2(0, 0);
        rt.offsetMax = new Vector2(0, 0);
    }

	void NotifyLanguageChanged()
	{
		HMSingleton<Toolbox>.Instance.statePersister.LanguageChanged();
	}

    void UpdateSwitchedButtons()
    {
        musicButton.IsOn = HMSingleton<Toolbox>.Instance.statePersister.MusicEnabled;
        soundButton.IsOn = HMSingleton<Toolbox>.Instance.statePersister.SoundEnabled;

        // The switch is shown on whenever Orientation is anything other than Auto.
        screenButton.IsOn = HMSingleton<Toolbox>.Instance.statePersister.Orientation != StatePersister.GameDeviceOrientation.Auto;

        // notifications
        MyDebug.Log("Settings: Notification in system: "+ HMSingleton<Toolbox>.Instance.statePersister.NotificationsEnabledInSystem());
        MyDebug.Log("Settings: Notification by user: " + HMSingleton<Toolbox>.Instance.statePersister.NotificationsEnabledByUser);
        // The check mark needs both the user's choice and the system permission.
        notifyGalka.SetActive(HMSingleton<Toolbox>.Instance.statePersister.NotificationsEnabledByUser && HMSingleton<Toolbox>.Instance.statePersister.NotificationsEnabledInSystem());
    }

    void UpdateRestrictedButtons()
    {
        // facebook
        fbConnectRedLineText.GetComponent<Text>().text = "+ " + HMSingleton<Toolbox>.Instance.statePersister.FBLoginBonusHints.ToString() + " " + ScriptLocalization.BounsHints;
        // The red line shows only while the login bonus is not yet achieved and stars may be
        // shown.
        fbConnectRedLine.SetActive(!HMSingleton<Toolbox>.Instance.statePersister.FBLoginAchieved && HMSingleton<Toolbox>.Instance.statePersister.FBLoginShowStars);

        starsBlock.SetActive(HMSingleton<Toolbox>.Instance.statePersister.RateUsCanShowStars);

        // fb
        if(HMSingleton<Toolbox>.Instance.facebookManager.UserLoggedIn)
        {
            fbConnectButtonText.text = ScriptLocalization.UI.FacebookDisconnect.ToUpper();
        } else
        {
            fbConnectButtonText.text = ScriptLocalization.UI.FacebookConnect.ToUpper();
        }

        // The row is hidden on unsupported devices; the check mark follows the user setting either
        // way.
        tapticGO.SetActive(TapticManager.IsSupport());
        tapticGalka.SetActive(HMSingleton<Toolbox>.Instance.statePersister.TapticEnabledByUser);
    }

    void NotifyIfHintsForLoginAwarded()
    {
    }

    #endregion

    #region Changing settings

    void ChangeLanguage()
    {
        HMSingleton<Toolbox>.Instance.statePersister.ChangeLanguageTo((WWConstants.Languages)_currentLanguageIndex);
    }

    void ExitNow()
    {
        // ChangeLanguageTo already ran on each arrow press. Here only a net change matters: going
        // A to B and back to A skips the event, save and notification.
        if (_currentLanguageIndex != _languageIndexAtStart)
        {
            HMSingleton<Toolbox>.Instance.facebookManager.RegisterEventLanguageChanged();
			HMSingleton<Toolbox>.Instance.statePersister.SaveData();
			NotifyLanguageChanged();
        }

        NotifyIfHintsForLoginAwarded();        
        Destroy(gameObject);
    }

    void SendEmail()
    {
        // инициализем и заполняем строку письма
        MailShareComposer mail = new MailShareComposer();
        mail.Subject = Application.productName;

        mail.ToRecipients = new string[]{HMSingleton<Toolbox>.Instance.statePersister.SupportEmail};
        // The body is the full save data when fullInfoInEmail is set. Otherwise it is the user ID
        // line if the ID is non-empty; with neither, the body is left unset.
        if (HMSingleton<Toolbox>.Instance.statePersister.fullInfoInEmail)
        {
            mail.Body = HMSingleton<Toolbox>.Instance.statePersister.GetAllSaveData();
        } else if (!string.IsNullOrEmpty(HMSingleton<Toolbox>.Instance.parseManager.userId))
        {
            mail.Body = "User game ID: " + HMSingleton<Toolbox>.Instance.parseManager.userId + "\n";
        }

        //здесь инициализируем почтовый клиент, указываем, что отправитель можете составить почту 
        NPBinding.Sharing.ShowView(mail, OnFinishedSharing);

    }

    void OnFinishedSharing(eShareResult _result)
    {
    }

    /// <summary>
    /// Re-reads toggles on regaining focus, so the notification check mark reflects permission
    /// changes made in the system settings opened by NotificationEnableButtonPressed.
    /// </summary>
    void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            UpdateSwitchedButtons();
        }
    }

    #endregion

    #region Reset progress

    void StartReset()
    {
        HMSingleton<Toolbox>.Instance.popupManager.ShowResetProgressPopup();
    }

    #endregion

    #region Facebook
    //call based on event onLogin
    public void FBLoggedIn(bool firstTime)
    {
        UpdateRestrictedButtons();
    }

    //call based on event onLogout
    public void FBLoggedOut()
    {
        // Waits one frame before refreshing, whereas login refreshes at once.
        StartCoroutine(ActivateUpdateRestrictedButtons());
    }

    IEnumerator ActivateUpdateRestrictedButtons()
    {
        yield return null;
        UpdateRestrictedButtons();
    }
    #endregion

    #region button callbacks

    public void TapticEnableButtonPressed()
    {
        var statePersister = HMSingleton<Toolbox>.Instance.statePersister;
        HMSingleton<Toolbox>.Instance.soundManager.PlayButtonSound();
        if (statePersister.TapticEnabledByUser)
        {
            tapticGalka.SetActive(false);
            statePersister.TapticEnabledByUser = false;
        }
        else
        {
            tapticGalka.SetActive(true);
            statePersister.TapticEnabledByUser = true;
        }
    }

    public void NotificationEnableButtonPressed()
    {
        var statePersister = HMSingleton<Toolbox>.Instance.statePersister;
        HMSingleton<Toolbox>.Instance.soundManager.PlayButtonSound();
        // Three cases: enabled turns it off; disabled without system permission opens the system
        // settings and leaves the flag unchanged; disabled with permission turns it on.
        if (statePersister.NotificationsEnabledByUser)
        {
            notifyGalka.SetActive(false);
            statePersister.NotificationsEnabledByUser = false;
        } else if(!statePersister.NotificationsEnabledInSystem()){
            statePersister.OpenSettings();
        }
        else
        {
            statePersister.NotificationsEnabledByUser = true;
            notifyGalka.SetActive(true);
        }
    }

    public void BackButtonPressed()
    {
        if (_closing) return;
        _closing = true;
        HMSingleton<Toolbox>.Instance.soundManager.PlayButtonSound();
        GetComponent<Animator>().SetBool("Disappear", true);
        Invoke("ExitNow", 0.3f);
    }

    public void LeftButtonPressed()
    {
        HMSingleton<Toolbox>.Instance.soundManager.PlayButtonSound();

        // Clamped at 0, but ChangeLanguage and the arrow refresh still run when the index did not
        // move.
        if (_currentLanguageIndex > 0)
        {
            _currentLanguageIndex--;
        }

        ChangeLanguage();
        UpdateButtonsState();
    }

    public void RightButtonPressed()
    {
        HMSingleton<Toolbox>.Instance.soundManager.PlayButtonSound();

        // Clamped at the last enum index.
        if (_currentLanguageIndex < _maxLanguages - 1)
        {
            _currentLanguageIndex++;
        }

        ChangeLanguage();
        UpdateButtonsState();
    }

    public void MusicOn()
    {
        HMSingleton<Toolbox>.Instance.soundManager.PlayButtonSound();
        HMSingleton<Toolbox>.Instance.statePersister.MusicEnabled = true;
        HMSingleton<Toolbox>.Instance.soundManager.PlayMusic();
    }

    public void SoundOn()
    {
        // Sets the flag first, then plays the click. SoundOff plays no click.
        HMSingleton<Toolbox>.Instance.statePersister.SoundEnabled = true;
        HMSingleton<Toolbox>.Instance.soundManager.PlayButtonSound();
    }

    public void ScreenUnlocked()
    {
        HMSingleton<Toolbox>.Instance.soundManager.PlayButtonSound();
        // Aspect is width divided by height: 1920x1080 gives 1.78, which means Landscape. A ratio
        // of exactly 1 or less means Portrait.
        if (Camera.main.aspect > 1)
        {
            HMSingleton<Toolbox>.Instance.statePersister.Orientation = StatePersister.GameDeviceOrientation.Landscape;
        } else
        {
            HMSingleton<Toolbox>.Instance.statePersister.Orientation = StatePersister.GameDeviceOrientation.Portrait;
        }
    }

    public void MusicOff()
    {
        HMSingleton<Toolbox>.Instance.soundManager.PlayButtonSound();
        HMSingleton<Toolbox>.Instance.statePersister.MusicEnabled = false;
        HMSingleton<Toolbox>.Instance.soundManager.StopMusic();
    }

    public void SoundOff()
    {
        HMSingleton<Toolbox>.Instance.statePersister.SoundEnabled = false;
    }

    public void ScreenLocked()
    {
        HMSingleton<Toolbox>.Instance.soundManager.PlayButtonSound();
        HMSingleton<Toolbox>.Instance.statePersister.Orientation = StatePersister.GameDeviceOrientation.Auto;
    }

    public void FBConnectButtonPressed()
    {
        HMSingleton<Toolbox>.Instance.soundManager.PlayButtonSound();

        FacebookManager fm = HMSingleton<Toolbox>.Instance.facebookManager;

        // Only starts the login or logout; the button text is updated by the onLogin and onLogout
        // handlers.
        if (fm.UserLoggedIn)
        {
            fm.Logout();
        } else
        {
            fm.Login();
        }
    }

    public void RateUsButtonPressed()
    {
        HMSingleton<Toolbox>.Instance.soundManager.PlayButtonSound();
        HMSingleton<Toolbox>.Instance.statePersister.ShowRateUs(true);
    }

    public void EmailUsButtonPressed()
    {
        HMSingleton<Toolbox>.Instance.soundManager.PlayButtonSound();
        SendEmail();
    }

    public void ResetProgressButtonPressed()
    {
        HMSingleton<Toolbox>.Instance.soundManager.PlayButtonSound();
        // StartReset fires at 0.25 s, before ExitNow at 0.3 s destroys this object. It stays
        // scheduled even if BackButtonPressed returns early because closing already began.
        Invoke("StartReset", 0.25f);
        BackButtonPressed();
    }

    public void PrivacyButtonPressed()
    {
        // When fullInfoInEmail is set, this button opens the email composer instead of the privacy
        // URL.
        if (HMSingleton<Toolbox>.Instance.statePersister.fullInfoInEmail)
        {
            EmailUsButtonPressed();
        }
        else
        {
            HMSingleton<Toolbox>.Instance.soundManager.PlayButtonSound();
            Application.OpenURL(HMSingleton<Toolbox>.Instance.statePersister.PrivacyURL);
        }
    }

    #endregion
}
#endregion
