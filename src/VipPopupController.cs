/*
 * Runs a subscription offer popup. Awake fetches the state persister and in-app manager, OnEnable
 * hooks the purchase events, and Start lays out the buttons once from popupState. Buy buttons
 * start purchases. Success and failure both end in ClosePressed, which plays the Disappear
 * animation. When the animation reports completion with a close result, the popup manager is told.
 */
using ELBELIA;
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class VipPopupController : MonoBehaviour {
    /// <summary>
    /// Trial length shown in the week button's subtext through its Days parameter.
    /// </summary>
    const int kDaysOfTrial = 3;

    public enum State {
        Subscribed,
        FreeTrialOnly,
        AllSubscriptions
    };

    enum Result {
        BuyPressed,
        ClosePressed
    };

    [Header("Buttons")]
    [SerializeField] Button _weekSubscrButton;
    [SerializeField] Button _monthSubscrButton;
    [SerializeField] Button _yearSubscrButton;
    [SerializeField] TextMeshProUGUI _monthButtonText;
    [SerializeField] TextMeshProUGUI _yearButtonText;
    [SerializeField] TextMeshProUGUI _weekButtonText;
    [SerializeField] TextMeshProUGUI _weekButtonSubText;
    [SerializeField] LocalizationParamsManager _weekButtonSubtextLocalization;
    [SerializeField] VerticalLayoutGroup _buttonsContainerLayoutGroup;

    [Space]
    [SerializeField] GameObject _ded;

    [SerializeField] LocalizationParamsManager _hintsPerDayParams;

    public DownUIBlockController downUIBlockController;
    /// <summary>
    /// Read only in UpdateButtons, which runs once from Start, so changes made after Start do not
    /// redraw the buttons.
    /// </summary>
    public State popupState = State.AllSubscriptions;
    public event Action onAppear;
    public bool calledFromShop = false;
    public bool isStart = false;

    Result _result;
    /// <summary>
    /// Defaults to BuyPressed, the first enum value, so a disappear completion before any close
    /// leaves the popup manager untouched.
    /// </summary>
    bool _subscrBoughtCanClose = false;

    InAppManager _inAppManager;
    StatePersister _sp;

    bool _isPortrait;
    RectTransform _mainCanvas;

    /// <summary>
    /// Unity runs Awake before OnEnable, so _inAppManager is set before the event handlers are
    /// attached.
    /// </summary>
    void Awake() {
        _sp = Toolbox.Instance.statePersister;
        _inAppManager = Toolbox.Instance.inAppManager;
    }

    void Start() {
        UpdateButtons();
    }

    void OnEnable() {
        _inAppManager.OnBoughtSubscr += BoughtSubcription;
        _inAppManager.OnPurchaseFailedAction += PurchaseFailed;
    }

    /// <summary>
    /// Detaching on disable stops a hidden popup from reacting to purchases.
    /// </summary>
    void OnDisable() {
        _inAppManager.OnBoughtSubscr -= BoughtSubcription;
        _inAppManager.OnPurchaseFailedAction -= PurchaseFailed;
    }

    void Update() {
        // The back key closes the popup only once every tutorial is finished.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (Toolbox.Instance.statePersister.TutorialFinishedAll) {
                ClosePressed();
            }
        }
    }

    public void JustAppeared() {
        onAppear?.Invoke();
    }

    public void DisappearAnimationComplete() {
        // Only the close result notifies the popup manager.
        if (_result == Result.ClosePressed) {
            Toolbox.Instance.popupManager.PopupClosePressed();
        }
    }

    public void OnLinkSelection(string linkId, string linkText, int linkIndex) {
        // Link ids not listed here are ignored.
        switch (linkId) {
            case "autosub":
                Application.OpenURL(_sp.SubscrURL);
                break;
            case "policy":
                Application.OpenURL(_sp.PrivacyURL);
                break;
            case "terms":
                Application.OpenURL(_sp.TermsURL);
                break;
        }
    }

    public void ClosePressed() {
        // The close event is recorded only during the subscription tutorial step.
        if (Toolbox.Instance.tutorialManager.currentTutorialStep == WWConstants.TutorialStep.PopupSubscription) {
            Toolbox.Instance.facebookManager.RegisterEventStartSubscriptionPressedClose();
        }

        Toolbox.Instance.soundManager.PlayButtonSound();

        _result = Result.ClosePressed;

        // Without an Animator no animation plays, so DisappearAnimationComplete is not reached
        // through this path.
        ShowDisappearAnimation();
    }

    public void BuyWeeekPressed() {
        if (Toolbox.Instance.tutorialManager.currentTutorialStep == WWConstants.TutorialStep.PopupSubscription) {
            Toolbox.Instance.facebookManager.RegisterEventStartSubscriptionPressedWeek();
        }

        Toolbox.Instance.soundManager.PlayButtonSound();
        _inAppManager.BuySubscr(InAppManager.SubscriptionType.WEEK);
    }

    public void BuyMonthPressed() {
        Toolbox.Instance.soundManager.PlayButtonSound();
        _inAppManager.BuySubscr(InAppManager.SubscriptionType.MONTH);
    }

    public void BuyYearPressed() {
        Toolbox.Instance.soundManager.PlayButtonSound();
        _inAppManager.BuySubscr(InAppManager.SubscriptionType.YEAR);
    }

    void ShowDisappearAnimation() {
        var anim = GetComponent<Animator>();
        if (anim != null) {
            anim.SetTrigger("Disappear");
        }
    }

    /// <summary>
    /// A failed purchase closes the popup the same way the close button does.
    /// </summary>
    void PurchaseFailed() {
        ClosePressed();
    }

    void BoughtSubcription() {
        _result = Result.BuyPressed;

        int hintsCount = _sp.HintsPerDayForSubscribe;
        _sp.UpdateHintsButtonNumber();
        ClosePressed();
    }

    void UpdateButtons() {
        // Fills the HINTS parameter with the persister's hints-per-day value.
        _hintsPerDayParams.SetParameterValue("HINTS", _sp.HintsPerDayForSubscribe.ToString(), true);
        // Month and year labels are optional, so layouts without them show only the week price.
        if (_monthButtonText != null && _yearButtonText != null) {
            string priceM = _inAppManager.GetPriceForSubscribeInApp(InAppManager.SubscriptionType.MONTH);
            _monthButtonText.text = priceM + "/" + ScriptLocalization.UI.Month;
            string priceY = _inAppManager.GetPriceForSubscribeInApp(InAppManager.SubscriptionType.YEAR);
            _yearButtonText.text = priceY + "/" + ScriptLocalization.UI.Year;
        }

        // Builds labels as price, slash, then localized unit.
        string priceW = _inAppManager.GetPriceForSubscribeInApp(InAppManager.SubscriptionType.WEEK);
        _weekButtonText.text = priceW + "/" + ScriptLocalization.UI.Week;

        _weekButtonSubtextLocalization.SetParameterValue("Days", kDaysOfTrial.ToString(), true);
        _weekButtonSubtextLocalization.SetParameterValue("PRICE", priceW, true);

        switch (popupState) {
            // Subscribed hides all three buy buttons and shows _ded.
            case State.Subscribed:
                _monthSubscrButton.gameObject.SetActive(false);
                _yearSubscrButton.gameObject.SetActive(false);
                _weekSubscrButton.gameObject.SetActive(false);
                _ded.SetActive(true);
                break;
            case State.FreeTrialOnly: {
                    // Dims the subtext to half alpha in this state.
                    var c = _weekButtonSubText.color;
                    c.a = 0.5f;
                    _weekButtonSubText.color = c;

                    if (_monthSubscrButton != null)
                        _monthSubscrButton.gameObject.SetActive(false);
                    if (_yearSubscrButton != null)
                        _yearSubscrButton.gameObject.SetActive(false);

                    _weekButtonSubtextLocalization.gameObject.SetActive(true);
                    _weekButtonText.text = ScriptLocalization.UI.TryForFree.ToUpper();

                    // When a layout group exists, the buttons are anchored to the bottom and their
                    // heights are no longer controlled by the group. The layout is rebuilt at
                    // once, and the week image is set to its native sprite size.
                    if (_buttonsContainerLayoutGroup != null) {
                        _buttonsContainerLayoutGroup.childAlignment = TextAnchor.LowerCenter;
                        _buttonsContainerLayoutGroup.childControlHeight = false;
                        LayoutRebuilder.ForceRebuildLayoutImmediate(_buttonsContainerLayoutGroup.GetComponent<RectTransform>());
                        _weekSubscrButton.GetComponent<Image>().SetNativeSize();
                    }

                    _ded.SetActive(true);
                }
                break;
            case State.AllSubscriptions: {
                    // Restores full alpha, since FreeTrialOnly dims the subtext.
                    var c = _weekButtonSubText.color;
                    c.a = 1;
                    _weekButtonSubText.color = c;

                    // Once the trial is used, the price is shown and the trial subtext is hidden;
                    // otherwise the free-try caption and subtext appear.
                    if (_sp.TrialSubscriptionUsed) {
                        _weekButtonText.text = priceW + "/" + ScriptLocalization.UI.Week;
                        _weekButtonSubtextLocalization.gameObject.SetActive(false);
                    } else {
                        _weekButtonText.text = ScriptLocalization.UI.TryForFree.ToUpper();
                        _weekButtonSubtextLocalization.gameObject.SetActive(true);
                    }

                    _ded.SetActive(false);
                }
                break;
        }
    }
}
