/*
 * Creates, queues and closes the game's popups from prefabs, parents them under the scene
 * canvases, and applies what the player's answer means. There are two families of popup. Single
 * popups sit mostly on mainCanvas, are held in _currentPopup and are guarded by the _popupActive
 * flag. Reward popups (hints or tokens) are built twice, once for the portrait canvas and once for
 * the landscape canvas, are held in their own fields and ignore that flag. Callers either show a
 * popup at once or enqueue a PopupQ through a ...WhenPossible method, and ShowNextPopupFromQueue
 * then shows one entry while nothing is active. PopupYesPressed and PopupClosePressed credit
 * rewards, raise the static events and call CloseCurrentPopup, which pumps the queue again, so
 * queued popups appear one after another.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using HM;
using UnityEngine;
using UnityEngine.SceneManagement;
using SecPlayerPrefs;
using System;

/// <summary>
/// Other code reaches this instance through Toolbox.Instance.popupManager, which Awake assigns.
/// </summary>
public class PopupManager : MonoBehaviour {
    /// <summary>
    /// SecurePlayerPrefs key for the launch count that IncrementAppStartCounter keeps and the
    /// Facebook sign-in schedule reads.
    /// </summary>
    const string kAppStartCounterKey = "AppStartCounterKey";

    /// <summary>
    /// Chooses what a reward popup displays. In NewHintsPressedYes it also decides which reward is
    /// credited and which event fires when Yes is pressed. No marks the not-available popups, which
    /// match no branch there and credit nothing.
    /// </summary>
    public enum NewHintsPopupType {
        Video,
        SharingScore,
        SharingPack,
        Bag,
        SignIn,
        FollowUs,
        No,
        SubscriptionHints,
        RouletteHints,
        RouletteTokens,
        MissionHints,
        MissionTokens
    }

    /// <summary>
    /// One pending popup request. It is a struct created with new PopupQ(), so any field an
    /// enqueuer does not set keeps its default of 0, false or null. ShowNextPopupFromQueue reads
    /// only the fields that belong to pType.
    /// </summary>
    struct PopupQ {
        public PopupType pType;
        public NewHintsPopupType nhpType;
        public bool allTodayVideosEnded;
        public int timeLeft;
        public int hintsNumber;
        public int spinsNumber;
        public int leavesNumber;
        /// <summary>
        /// Forwarded to ShowVipPopup as its regular argument, which records the current pack as the
        /// last one that showed the VIP popup.
        /// </summary>
        public bool soon;
        public string[] friendSendIDs;
        public string[] friendAskIDs;
        public int messageIndex;
        /// <summary>
        /// True picks vipPopupPrefab and false the framed prefab. The VIP enqueuer sets it while
        /// the trial subscription is unused.
        /// </summary>
        public bool woFrame;
    }

    /// <summary>
    /// Names a popup in queue entries and in PopupYesPressed, which popup controllers call to say
    /// which popup was answered.
    /// </summary>
    public enum PopupType {
        Notification,
        Rate,
        Roulette,
        FacebookSignIn,
        NewHints,
        FailedToConnectToFB,
        VIP,
        GotFriendsLeaves,
        FriendsMessageSent,
        FriendsMessageNotSent,
        GotFriendsAskFor,
        GotFriendsLeavesAndAskFor,
        Offer,
        Language,
        ResetProgress,
        Pot,
        News,
        NoInternet,
        WentWrong
    }

    [Header("Popups")]
    public GameObject notifyPopupPrefab;
    public GameObject ratePopupPrefab;
    public GameObject roulettePopupPrefab;
    public GameObject dailyPuzzlePortraitPopupPrefab;
    public GameObject dailyPuzzleLandscapePopupPrefab;
    public GameObject facebookSignInPopupPrefab;
    public GameObject newHintsPopupPrefabPortrait;
    public GameObject newHintsPopupPrefabLandscape;
    public GameObject failedToConnectPopupPrefab;
    public GameObject vipPopupPrefab;
    public GameObject vipPopupFramePrefab;
    public GameObject gotFriendsLeavesAndAskForPopupPrefab;
    public GameObject friendsMessageSentPopupPrefab;
    public GameObject friendsMesssageNotSendPopupPrefab;
    public GameObject offerPopupPrefab;
    public GameObject languagePopupPrefab;
    public GameObject resetProgressPopupPrefab;
    public GameObject potPopupPrefab;
    public GameObject newsPopupPrefab;
    public GameObject noInternetPopupPrefab;
    public GameObject wentWrongPopupPrefab;

    /// <summary>
    /// Prefab that AnimateLeafsParticle spawns under mainCanvas.
    /// </summary>
    [Space] [SerializeField] private GameObject _leafParticlePrefab;

    /// <summary>
    /// mainCanvas hosts the single popups. portraitCanvas and landscapeCanvas each receive one copy
    /// of the reward and daily puzzle popups, and only the copy on an active canvas plays its
    /// Appear trigger.
    /// </summary>
    [Space] public RectTransform mainCanvas;
    public RectTransform landscapeCanvas;
    public RectTransform portraitCanvas;
    /// <summary>
    /// Given to offer popups and used to fly potion rewards. When it is null, NewHintsPressedYes
    /// credits nothing.
    /// </summary>
    public DownUIBlockController downUIBlockController;

    /// <summary>
    /// Handed to each new roulette popup as its rouletteButton.
    /// </summary>
    public RectTransform currentRouletteButton;
    [HideInInspector] public Vector3 recieveButtonPos;
    /// <summary>
    /// Zero-based index into DailyPuzzleRewards, computed by UpdateDayForDaily and used when the
    /// daily puzzle popup closes.
    /// </summary>
    [HideInInspector] public int dayForDaily;
    /// <summary>
    /// Set by other code. While true, closing a popup skips the queue and raises OnNeedToOpenInbox
    /// instead, and the flag is then cleared.
    /// </summary>
    [HideInInspector] public bool needToOpenInbox;
    
    /// <summary>
    /// These events are static, so they outlive scene changes and subscribers must remove their
    /// handlers themselves. The int passed by the two mission events is the buttonIndex given to
    /// ShowMissionHintsPopup or ShowMissionTokensPopup.
    /// </summary>
    public static event Action<int> OnNewHintsForMissionScreenClosed;
    public static event Action<int> OnNewSpinsForMissionScreenClosed;
    public static event Action OnNewHintsForRouletteScreenClosed; 
    public static event Action OnNewSpinsForRouletteScreenClosed;
    public static event Action OnNewHintsScreenClosed;
    public static event Action OnDailyQuestRewardScreenClosed;
    public static event Action OnNeedToOpenInbox;
    public static event Action OnVIPPopupClosed;
    public static event Action OnVIPPopupOpened;

    /// <summary>
    /// The open single popup, or the portrait copy of the daily puzzle. CloseCurrentPopup destroys
    /// it.
    /// </summary>
    GameObject _currentPopup;
    /// <summary>
    /// Landscape copy of the daily puzzle popup. Only ShowDailyPuzzlePopup assigns it.
    /// </summary>
    GameObject _currentPopupLandscape;
    /// <summary>
    /// Both copies of the open reward popup. PopupClosePressed checks these before anything else,
    /// so a reward popup closes ahead of any popup beneath it.
    /// </summary>
    GameObject _newHintsCurrentPopupPortrait;
    GameObject _newHintsCurrentPopupLandscape;
    StatePersister _sp;
    bool _facebookSignInShowedThisSession = false;
    int _appStartCounter;
    bool _vipPopupOpened = false;
    /// <summary>
    /// Kind of the open reward popup. It is read when Yes is pressed to choose the reward and the
    /// event.
    /// </summary>
    NewHintsPopupType _newHintsCurrentPopupType;
    /// <summary>
    /// Pending requests in arrival order. The queue is created in Start, so the enqueuing methods
    /// need Start to have run first.
    /// </summary>
    Queue<PopupQ> _popupsQueue;
    /// <summary>
    /// True while a single popup is open. The Show methods return early while it is set, and
    /// ShowNextPopupFromQueue waits for it to clear. Reward popups neither check nor set it.
    /// </summary>
    bool _popupActive = false;
    /// <summary>
    /// Set while a roulette reward popup sits over the roulette popup, so that Yes closes only the
    /// reward layer and leaves the roulette open.
    /// </summary>
    bool _showingNewHintsPopupFromRoulette = false;
    /// <summary>
    /// Set when the daily puzzle popup shows its coming-soon state. Its close raises
    /// OnDailyQuestRewardScreenClosed.
    /// </summary>
    bool _showingDailyPuzzleSoon = false;
    bool _showingRoulette = false;

    /// <summary>
    /// Roulette hint amount held between showing the popup and the Yes press that credits it.
    /// </summary>
    int _lastHintsForRoulette;
    /// <summary>
    /// Mission button index echoed back through the mission events on Yes.
    /// </summary>
    int _missionPopupButtonIndex;
    /// <summary>
    /// Elapsed time given with the latest queued subscription popup. It is kept in a field, not in
    /// the entry, so the most recent call supplies the value that NewHintsPressedYes negates for
    /// TimeManager.
    /// </summary>
    int _timePassedFromLastSubscrPeriod = 0;
    /// <summary>
    /// Subscription hint amount waiting for the Yes press, then reset to 0.
    /// </summary>
    int _hintsForSubscription;
    bool _fbPopupShowed;
    
    public bool VipPopupOpened => _vipPopupOpened;
    
    /// <summary>
    /// Registers itself in Toolbox and survives scene loads, so the queue and the flags carry over
    /// between scenes. ClearFlags resets the per-scene flags on each change.
    /// </summary>
    void Awake() {
        Toolbox.Instance.popupManager = this;
        DontDestroyOnLoad(gameObject);
    }

    // Use this for initialization
    void Start () {
        // The persister is fetched here, so anything that reads _sp needs Start to have run.
        _sp = Toolbox.Instance.statePersister;
        _popupsQueue = new Queue<PopupQ> ();

        UpdateDayForDaily ();

        // The launch counter advances only after the full tutorial is done. Until then
        // _appStartCounter stays 0, and the Facebook schedule counts only later launches.
        if (_sp.TutorialFinishedAll) {
            IncrementAppStartCounter ();
        }
    }

    /// <summary>
    /// Turns the persisted day number into a zero-based index: day 3 gives 2, day 1 gives 0, and
    /// day 0 gives 6. The result indexes DailyPuzzleRewards, so it must stay within that array.
    /// </summary>
    public void UpdateDayForDaily () {
        if (_sp.PlayingDailyPuzzleDayNumber == 0) {
            dayForDaily = 6;
        } else {
            dayForDaily = _sp.PlayingDailyPuzzleDayNumber - 1;
        }
    }

    /// <summary>
    /// Resets the flags on each active-scene change, so a popup left open in the previous scene
    /// does not keep blocking new ones. The queue and _vipPopupOpened are kept.
    /// </summary>
    void OnEnable () {
        SceneManager.activeSceneChanged += ClearFlags;
    }

    void OnDisable () {
        SceneManager.activeSceneChanged -= ClearFlags;
    }

    /// <summary>
    /// A starting discount queues the offer rather than opening it over whatever is already
    /// showing.
    /// </summary>
    public void OnDiscountStarted () {
        ShowOfferPopupWhenPossible();
    }

    public bool IfVipPopupOpened() {
        return _vipPopupOpened;
    } 

    /// <summary>
    /// Opens the reward popup in its not-available state for the bag and passes timeLeft to both
    /// copies. Type No means a later Yes credits nothing.
    /// </summary>
    public void ShowNotAvailablePopupBag (int timeLeft = 0) { 

        _newHintsCurrentPopupType = NewHintsPopupType.No;

        if (portraitCanvas != null) {

            InstantinateNewHintsPopus ();

            Toolbox.Instance.soundManager.PlayPopupSound ();

            _newHintsCurrentPopupPortrait.GetComponent <NewHintsCanvasController> ().SwitchToNoHintsForBagNow (timeLeft);
            _newHintsCurrentPopupLandscape.GetComponent <NewHintsCanvasController> ().SwitchToNoHintsForBagNow (timeLeft);
        }
    }
    
    /// <summary>
    /// Same not-available layout, in its video-without-internet state, and also typed No so Yes
    /// credits nothing.
    /// </summary>
    public void ShowNotAvailablePopupVideoNoInternet () {
        _newHintsCurrentPopupType = NewHintsPopupType.No;

        if (portraitCanvas != null) {
            InstantinateNewHintsPopus();
            Toolbox.Instance.soundManager.PlayPopupSound();
            _newHintsCurrentPopupPortrait.GetComponent<NewHintsCanvasController>().SwitchToNoHintsForVideoNoInternetNow();
            _newHintsCurrentPopupLandscape.GetComponent<NewHintsCanvasController>().SwitchToNoHintsForVideoNoInternetNow();
        }
    }

    /// <summary>
    /// Shows the popup at once; nothing is queued despite the name.
    /// </summary>
    public void ShowAfterVideoHintsPopupWhenPossible (bool allTodayVideosEnded = false, int timeLeft = 0) {
        ShowAfterVideoHintsPopup (allTodayVideosEnded, timeLeft);
    }

    /// <summary>
    /// Plays the plain popup sound when all of today's videos are used up, and the reward sound
    /// otherwise. The index VideoAdsDailyNumber - 1 matches the one NewHintsPressedYes reads from
    /// VideoADHints, so VideoAdsDailyNumber must be at least 1. With a value of 2, entry 1 is shown
    /// and later credited.
    /// </summary>
    public void ShowAfterVideoHintsPopup (bool allTodayVideosEnded = false, int timeLeft = 0) {

        _newHintsCurrentPopupType = NewHintsPopupType.Video;

        if (portraitCanvas != null) {

            InstantinateNewHintsPopus ();

            if (allTodayVideosEnded) {
                Toolbox.Instance.soundManager.PlayPopupSound ();
            } else {
                Toolbox.Instance.soundManager.PlayNewHintsSound ();
            }

            _newHintsCurrentPopupPortrait.GetComponent <NewHintsCanvasController> ().SwitchToHintsForVideo (_sp.VideoAdsDailyNumber - 1, _sp.VideoADHints, allTodayVideosEnded, timeLeft);
            _newHintsCurrentPopupLandscape.GetComponent <NewHintsCanvasController> ().SwitchToHintsForVideo (_sp.VideoAdsDailyNumber - 1, _sp.VideoADHints, allTodayVideosEnded, timeLeft);
        }
    }

    /// <summary>
    /// Shows BagHints. Adding the hints, bumping the free-bag mission counter and rechecking
    /// missions all wait for the Yes press.
    /// </summary>
    public void ShowBagHintsPopup () {

        _newHintsCurrentPopupType = NewHintsPopupType.Bag;

        if (portraitCanvas!= null) {

            InstantinateNewHintsPopus ();

            Toolbox.Instance.soundManager.PlayNewHintsSound ();

            _newHintsCurrentPopupPortrait.GetComponent <NewHintsCanvasController> ().SwitchToHintsForBag (_sp.BagHints);
            _newHintsCurrentPopupLandscape.GetComponent <NewHintsCanvasController> ().SwitchToHintsForBag (_sp.BagHints);
        }
    } 

    /// <summary>
    /// Shows the popup at once; nothing is queued despite the name.
    /// </summary>
    public void ShowSignInHintsPopupWhenPossible () {
        ShowSignInHintsPopup ();
    }

    /// <summary>
    /// Displays FBLoginBonusHints. The same amount is added on Yes and flown from the screen
    /// centre.
    /// </summary>
    public void ShowSignInHintsPopup () {

        _newHintsCurrentPopupType = NewHintsPopupType.SignIn;

        if (portraitCanvas != null) {

            InstantinateNewHintsPopus ();

            Toolbox.Instance.soundManager.PlayNewHintsSound ();

            _newHintsCurrentPopupPortrait.GetComponent <NewHintsCanvasController> ().SwitchToHintsForSignIn (_sp.FBLoginBonusHints);
            _newHintsCurrentPopupLandscape.GetComponent <NewHintsCanvasController> ().SwitchToHintsForSignIn (_sp.FBLoginBonusHints);
        }
    }

    /// <summary>
    /// Queues the popup instead of showing it. The entry carries only the hint amount, not the
    /// elapsed time.
    /// </summary>
    public void ShowSubscriptionHintsPopupWhenPossible (int hintsNumber, int timePassedFromLastPeriod) {
        _timePassedFromLastSubscrPeriod = timePassedFromLastPeriod;
        PopupQ pq;
        pq = new PopupQ();
        pq.pType = PopupType.NewHints;
        pq.nhpType = NewHintsPopupType.SubscriptionHints;
        pq.hintsNumber = hintsNumber;

        _popupsQueue.Enqueue(pq);

        Debug.Log("PopupManager: Queueing subscription popup");
    }

    /// <summary>
    /// Keeps hintsNumber for the Yes press. That press adds it through NumberOfHints rather than
    /// AddHint and plays no potion animation.
    /// </summary>
    public void ShowSubscriptionHintsPopup(int hintsNumber) {
        _newHintsCurrentPopupType = NewHintsPopupType.SubscriptionHints;
        _hintsForSubscription = hintsNumber;

        if (portraitCanvas != null)
        {
            InstantinateNewHintsPopus();

            Toolbox.Instance.soundManager.PlayNewHintsSound();

            _newHintsCurrentPopupPortrait.GetComponent<NewHintsCanvasController>().SwitchToHintsForSubscription(hintsNumber);
            _newHintsCurrentPopupLandscape.GetComponent<NewHintsCanvasController>().SwitchToHintsForSubscription(hintsNumber);
        }
    }

    /// <summary>
    /// Uses the token layout and sets the roulette flag, so Yes leaves the roulette popup open.
    /// Tokens are not credited here or on Yes; Yes only raises OnNewSpinsForRouletteScreenClosed.
    /// </summary>
    public void ShowRouletteTokensPopup(int tokens) {
        
        _newHintsCurrentPopupType = NewHintsPopupType.RouletteTokens;

        if (mainCanvas != null) {
            InstantinateNewHintsPopus(true);

            Toolbox.Instance.soundManager.PlayNewHintsSound();

            _newHintsCurrentPopupPortrait.GetComponent<NewHintsCanvasController>().SwitchToTokensForRoulette(tokens);
            _newHintsCurrentPopupLandscape.GetComponent<NewHintsCanvasController>().SwitchToTokensForRoulette(tokens);
            _showingNewHintsPopupFromRoulette = true;
        }
    }

    /// <summary>
    /// Stores the amount for the Yes press, which credits it with AddHint, flies potions from the
    /// centre and rechecks missions. The roulette flag keeps the roulette popup open behind it.
    /// </summary>
    public void ShowRouletteHintsPopup(int hints) {
        
        _lastHintsForRoulette = hints;
        
        _newHintsCurrentPopupType = NewHintsPopupType.RouletteHints;

        if (mainCanvas != null) {
            
            InstantinateNewHintsPopus();

            Toolbox.Instance.soundManager.PlayNewHintsSound();

            _newHintsCurrentPopupPortrait.GetComponent<NewHintsCanvasController>().SwitchToHintsForRoulette(hints);
            _newHintsCurrentPopupLandscape.GetComponent<NewHintsCanvasController>().SwitchToHintsForRoulette(hints);
            _showingNewHintsPopupFromRoulette = true;
        }
    }

    /// <summary>
    /// Credits the spins immediately, before the popup appears, so closing with the X keeps them.
    /// The roulette flag is not set, so a Yes here also runs CloseCurrentPopup, which pumps the
    /// queue.
    /// </summary>
    public void ShowMissionTokensPopup(int tokens, string missionDesc, int buttonIndex) {
        _newHintsCurrentPopupType = NewHintsPopupType.MissionTokens;
        _missionPopupButtonIndex = buttonIndex;
        _sp.NumberOfSpins += tokens;

        if (mainCanvas != null) {
            InstantinateNewHintsPopus(true);

            Toolbox.Instance.soundManager.PlayNewHintsSound();

            _newHintsCurrentPopupPortrait.GetComponent<NewHintsCanvasController>().SwitchToTokensForMission(tokens, missionDesc);
            _newHintsCurrentPopupLandscape.GetComponent<NewHintsCanvasController>().SwitchToTokensForMission(tokens, missionDesc);
        }
    }

    /// <summary>
    /// Adds the hints immediately, as the token variant does with spins. On Yes only
    /// OnNewHintsForMissionScreenClosed fires, carrying buttonIndex.
    /// </summary>
    public void ShowMissionHintsPopup(int hints, string missionDesc, int buttonIndex) {
        _newHintsCurrentPopupType = NewHintsPopupType.MissionHints;
        _missionPopupButtonIndex = buttonIndex;
        _sp.NumberOfHints += hints;

        if (mainCanvas != null) {
            InstantinateNewHintsPopus();

            Toolbox.Instance.soundManager.PlayNewHintsSound();

            _newHintsCurrentPopupPortrait.GetComponent<NewHintsCanvasController>().SwitchToHintsForMission(hints, missionDesc);
            _newHintsCurrentPopupLandscape.GetComponent<NewHintsCanvasController>().SwitchToHintsForMission(hints, missionDesc);
        }
    }

    /// <summary>
    /// Shows at most one queued popup per call, and only while no single popup is active. The entry
    /// is removed before its Show method runs, so if that method returns early, for example because
    /// mainCanvas is null, the request is lost. Entries that open no single popup, such as a
    /// subscription reward or a cancelled offer, leave _popupActive false, and the next entry waits
    /// for another call.
    /// </summary>
    public void ShowNextPopupFromQueue () {

        if (_popupsQueue != null && _popupsQueue.Count > 0 && !_popupActive) {

            PopupQ pq = _popupsQueue.Dequeue ();

            if (pq.pType == PopupType.NewHints) {

                // SubscriptionHints is the only reward kind this class enqueues. Any other
                // NewHints kind would be consumed without showing anything.
                if (pq.nhpType == NewHintsPopupType.SubscriptionHints) {
                    ShowSubscriptionHintsPopup(pq.hintsNumber);
                }

            } else if (pq.pType == PopupType.FacebookSignIn) {
                // Marks the sign-in prompt as shown for this run, which stops
                // ShowFacebookSignInPopupIfNeededWhenPossible from queuing it again.
                _fbPopupShowed = true;
                ShowFacebookSignInPopup ();
            } else if (pq.pType == PopupType.Notification) {
                ShowAskNotificationPermissionPopup();
            } else if (pq.pType == PopupType.FailedToConnectToFB) {
                ShowFailedToConnectPopup ();
            } else if (pq.pType == PopupType.Roulette) {
                ShowRoulettePopupNow();
            } else if (pq.pType == PopupType.VIP) {
                // soon becomes ShowVipPopup's regular argument and woFrame picks the prefab.
                bool soon = pq.soon;
                bool withoutFrame = pq.woFrame;
                ShowVipPopup(false, false, soon, withoutFrame);
            } else if (pq.pType == PopupType.GotFriendsLeavesAndAskFor) {
                ShowGotFriendsLeavesAndAskForPopup(pq.friendSendIDs, pq.friendAskIDs, pq.leavesNumber);
            } else if (pq.pType == PopupType.FriendsMessageSent) {
                ShowFriendsSendPopup();
            } else if (pq.pType == PopupType.FriendsMessageNotSent) {
                ShowFriendsNotSendPopup();
            } else if (pq.pType == PopupType.Language) {
                ShowLanguagePopup();
            } else if (pq.pType == PopupType.Rate) {
                ShowRateUsPopupNow();
            } else if (pq.pType == PopupType.News) {
                ShowNewsPopup(pq.messageIndex);
            } else if (pq.pType == PopupType.Offer) {
                // A shop close after the offer was queued cancels this offer. The flag is cleared
                // so that later offers can show.
                if (_sp.shopJustClosed) {
                    _sp.shopJustClosed = false;
                } else {
                    ShowOfferPopup();
                }
            }
        }
    }

    /// <summary>
    /// Stores both ID arrays and the leaf count in the entry so that the queued popup receives them
    /// unchanged.
    /// </summary>
    public void ShowGotFriendsLeavesAndAskForPopupWhenPossible (string[] friendSendIDs, string[] friendAskIDs, int numberOfLeaves) {
        PopupQ pq;
        pq = new PopupQ();
        pq.pType = PopupType.GotFriendsLeavesAndAskFor;
        pq.friendSendIDs = friendSendIDs;
        pq.friendAskIDs = friendAskIDs;
        pq.leavesNumber = numberOfLeaves;

        _popupsQueue.Enqueue (pq);

        MyDebug.Log ("PopupManager: Queueing got friends leaves and ask popup");
    }

    /// <summary>
    /// Gives the ID arrays and leaf count to the controller before the popup is parented and shown.
    /// </summary>
    public void ShowGotFriendsLeavesAndAskForPopup (string[] friendSendIDs, string[] friendAskIDs, int numberOfLeaves) {

        if (_popupActive) {
            return;
        }

        if (mainCanvas != null) {

            _currentPopup = Instantiate (gotFriendsLeavesAndAskForPopupPrefab);
            _currentPopup.GetComponent <RectTransform> ().SetParent (mainCanvas, false);

            _currentPopup.GetComponent <GotFriendsLeavesAndAskForController> ().friendIDsSend = friendSendIDs;
            _currentPopup.GetComponent <GotFriendsLeavesAndAskForController> ().friendIDsAsk = friendAskIDs;
            _currentPopup.GetComponent <GotFriendsLeavesAndAskForController> ().leaves = numberOfLeaves;

            Toolbox.Instance.soundManager.PlayPopupSound ();

            _popupActive = true;
        }
    }

    /// <summary>
    /// The language picker is always queued. The direct ShowLanguagePopup is the immediate form.
    /// </summary>
    public void ShowLanguagePopupWhenPossible () {

        PopupQ pq;
        pq = new PopupQ();
        pq.pType = PopupType.Language;

        _popupsQueue.Enqueue (pq);

        MyDebug.Log ("PopupManager: Queueing language popup");
    }

    /// <summary>
    /// Yes on this popup only logs an analytics event, then goes through the normal close and queue
    /// pump.
    /// </summary>
    public void ShowLanguagePopup () {

        if (_popupActive) {
            return;
        }

        if (mainCanvas != null) {

            _currentPopup = Instantiate (languagePopupPrefab);
            _currentPopup.GetComponent <RectTransform> ().SetParent (mainCanvas, false);

            Toolbox.Instance.soundManager.PlayPopupSound ();

            _popupActive = true;
        }
    }

    /// <summary>
    /// Queues the confirmation that a friends message went out. ShowNextPopupFromQueue maps it to
    /// ShowFriendsSendPopup.
    /// </summary>
    public void ShowFriendsSendWhenPossible () {
        PopupQ pq;
        pq = new PopupQ();
        pq.pType = PopupType.FriendsMessageSent;

        _popupsQueue.Enqueue (pq);

        MyDebug.Log ("PopupManager: Queueing friends sent popup");
    }

    public void ShowFriendsSendPopup () {

        if (_popupActive) {
            return;
        }

        if (mainCanvas != null) {

            _currentPopup = Instantiate (friendsMessageSentPopupPrefab);
            _currentPopup.GetComponent <RectTransform> ().SetParent (mainCanvas, false);

            Toolbox.Instance.soundManager.PlayPopupSound ();

            _popupActive = true;
        }
    }

    /// <summary>
    /// Failure counterpart of ShowFriendsSendWhenPossible, mapped to ShowFriendsNotSendPopup.
    /// </summary>
    public void ShowFriendsNotSendWhenPossible () {

        PopupQ pq;
        pq = new PopupQ();
        pq.pType = PopupType.FriendsMessageNotSent;

        _popupsQueue.Enqueue (pq);

        Debug.Log ("PopupManager: Queueing friends not sent popup");
    }

    public void ShowFriendsNotSendPopup () {

        if (_popupActive) {
            return;
        }

        if (mainCanvas != null) {

            _currentPopup = Instantiate (friendsMesssageNotSendPopupPrefab);
            _currentPopup.GetComponent <RectTransform> ().SetParent (mainCanvas, false);

            Toolbox.Instance.soundManager.PlayPopupSound ();

            _popupActive = true;
        }
    }

    /// <summary>
    /// Queues the news popup only after the full tutorial, once a pack beyond 0 has been opened,
    /// and while the key "UpdateMessage" plus the index is absent. For index 3 the key is
    /// UpdateMessage3.
    /// </summary>
    public void ShowNewsPopupWhenPossible (int messageIndex) {
        string key = "UpdateMessage" + messageIndex;
        bool show = _sp.TutorialFinishedAll && _sp.LastOpenedLevelPack > 0 && !SecurePlayerPrefs.HasKey (key);
        if (!show) { return;  }

        PopupQ pq;
        pq = new PopupQ();
        pq.pType = PopupType.News;
        pq.messageIndex = messageIndex;

        _popupsQueue.Enqueue(pq);

        Debug.Log("PopupManager: Queueing NEWS popup");
    }

    /// <summary>
    /// Logs the show and writes the same key, so a given message index is not queued again once it
    /// has appeared.
    /// </summary>
    public void ShowNewsPopup (int messageIndex) {

        if (_popupActive) {
            return;
        }

        if (mainCanvas != null) {

            string key = "UpdateMessage" + messageIndex;

            Toolbox.Instance.facebookManager.RegisterEventPopupNewsShow(messageIndex);

            SecurePlayerPrefs.SetBool(key, true);

            _currentPopup = Instantiate (newsPopupPrefab);
            _currentPopup.GetComponent<NewsPopupController>().messasgeIndex = messageIndex;
            _currentPopup.GetComponent <RectTransform> ().SetParent (mainCanvas, false);

            Toolbox.Instance.soundManager.PlayPopupSound ();

            _popupActive = true;
        }
    }

    /// <summary>
    /// Queues the VIP popup under four conditions: the last opened pack is a multiple of the
    /// period, that pack differs from the one that last showed the popup, no subscription or
    /// discount is active, and store info has arrived. Packs below 20 use period 1 and later packs
    /// use period 2. With period 5, pack 10 qualifies because 10 % 5 == 0. Once it shows,
    /// LastPackVipPopupShowed becomes 10 and pack 10 stops qualifying.
    /// </summary>
    public void ShowVipPopupOnLevelsSceneWhenPossible() {
        int lastOpenedPack = _sp.LastOpenedLevelPack;

        bool showVipPopupSoon = (_sp.LastPackVipPopupShowed != lastOpenedPack) && (lastOpenedPack % (lastOpenedPack < 20 ? _sp.VIPPopupShowPacksPeriod1 : _sp.VIPPopupShowPacksPeriod2) == 0)
                              && !_sp.SubscriptionActive && Toolbox.Instance.inAppManager.InfoRecieved
                              && !Toolbox.Instance.specialOfferManager.DiscountActive;

        if (!showVipPopupSoon) { return; }
        PopupQ pq;
        pq = new PopupQ();
        pq.pType = PopupType.VIP;
        pq.soon = true;
        // The frameless layout is used while the trial has not been used.
        pq.woFrame = !_sp.TrialSubscriptionUsed;

        // Only one VIP entry may wait in the queue, so a second request is dropped.
        foreach (var elem in _popupsQueue) {
            if (elem.pType == PopupType.VIP) { return; }
        }

        _popupsQueue.Enqueue(pq);

        MyDebug.Log("PopupManager: Queueing VIP popup");
    }

    /// <summary>
    /// Blocked while another single popup is open or during the bag tutorial. OnVIPPopupOpened is
    /// raised before the canvas check. regular stamps the current pack so the periodic check skips
    /// it afterwards.
    /// </summary>
    [EasyButtons.Button]
    public void ShowVipPopup(bool fromShop = false, bool freeTrial = false, bool regular = false, bool withoutFrame = false) {
        if (_popupActive || Toolbox.Instance.tutorialManager.ShowingBagTutorial) {
            return;
        }
        if (OnVIPPopupOpened != null) { OnVIPPopupOpened(); }
        if (mainCanvas != null) {
            Toolbox.Instance.facebookManager.RegisterEventPopupVIPSubscShow();
            if (regular)
                _sp.LastPackVipPopupShowed = _sp.LastOpenedLevelPack;

            if (withoutFrame)
                _currentPopup = Instantiate(vipPopupPrefab);
            else
                _currentPopup = Instantiate(vipPopupFramePrefab);

            VipPopupController vpc = _currentPopup.GetComponent<VipPopupController>();

            vpc.calledFromShop = fromShop;
            vpc.isStart = withoutFrame;

            // An active subscription takes precedence over freeTrial. Otherwise freeTrial limits
            // the popup to the trial, and the default shows all subscriptions.
            if (_sp.SubscriptionActive) {
                vpc.popupState = VipPopupController.State.Subscribed;
            } else if (freeTrial) {
                vpc.popupState = VipPopupController.State.FreeTrialOnly;
            } else {
                vpc.popupState = VipPopupController.State.AllSubscriptions;
            }

            _currentPopup.GetComponent<RectTransform>().SetParent(mainCanvas, false);

            // Cleared, together with raising OnVIPPopupClosed, by PopupYesPressed(VIP) or
            // PopupClosePressed.
            _vipPopupOpened = true;

            Toolbox.Instance.soundManager.PlayPopupSound();

            _popupActive = true;
        }
    }

    /// <summary>
    /// Queues the notification-permission prompt. Its Yes asks the persister to request the
    /// permission.
    /// </summary>
    public void ShowAskNotificationPermissionPopupWhenPossible() {
        PopupQ pq;
        pq = new PopupQ();
        pq.pType = PopupType.Notification;

        _popupsQueue.Enqueue(pq);

        MyDebug.Log("PopupManager: Queueing ask notification popup");
    }

    [EasyButtons.Button]
    public void ShowAskNotificationPermissionPopup() {
        if (_popupActive) {
            return;
        }

        if (mainCanvas != null) {
            _currentPopup = Instantiate(notifyPopupPrefab);
            _currentPopup.GetComponent<RectTransform>().SetParent(mainCanvas, false);

            Toolbox.Instance.soundManager.PlayPopupSound();

            _popupActive = true;
        }
    }

    /// <summary>
    /// Queues the sign-in prompt only for a logged-out player past the bag tutorial who has not
    /// seen it this run. It fires on launch 3 and then every WhichLaunchOfferFB launches: with 4,
    /// on launches 3, 7 and 11. Launch 1 gives (1 - 3) % 4 = -2, which does not match. No single
    /// popup may exist at the time.
    /// </summary>
    public void ShowFacebookSignInPopupIfNeededWhenPossible () {

        if (_fbPopupShowed || Toolbox.Instance.facebookManager.UserLoggedIn || !_sp.TutorialBagPassed) {
            return;
        }

        bool showBasedOnAppStarts = _appStartCounter == 3 || (_appStartCounter - 3) % _sp.WhichLaunchOfferFB == 0;

        if (!showBasedOnAppStarts) {
            return;
        }

        if (_currentPopup == null && !Toolbox.Instance.statePersister.FBLoginAchieved
            && Toolbox.Instance.statePersister.TutorialFinishedAll && Toolbox.Instance.statePersister.TutorialBagPassed) {

            PopupQ pq;
            pq = new PopupQ();
            pq.pType = PopupType.FacebookSignIn;

            _popupsQueue.Enqueue (pq);

            Debug.Log ("PopupManager: Queueing facebook signIn popup");
        }
    }

    /// <summary>
    /// Opens without checking _popupActive. The queue calls it only while nothing is active. Yes
    /// logs the event and starts the Facebook login.
    /// </summary>
    [EasyButtons.Button]
    public void ShowFacebookSignInPopup () {

        if (mainCanvas != null) {

            Toolbox.Instance.facebookManager.RegisterEventPopupFacebookShow();

            _currentPopup = Instantiate (facebookSignInPopupPrefab);
            _currentPopup.GetComponent <RectTransform> ().SetParent (mainCanvas, false);

            Toolbox.Instance.soundManager.PlayPopupSound ();

            _popupActive = true;
        }
    }

    /// <summary>
    /// Builds one copy on portraitCanvas and one on landscapeCanvas, and needs both canvases set.
    /// soon shows the upcoming-puzzle state and makes the close raise
    /// OnDailyQuestRewardScreenClosed. Otherwise the solved state for dayForDaily is shown.
    /// </summary>
    public void ShowDailyPuzzlePopup (bool soon) {

        if (_popupActive) {
            return;
        }

        if (soon) {
            _showingDailyPuzzleSoon = true;
        }

        _currentPopup = Instantiate (dailyPuzzlePortraitPopupPrefab);
        _currentPopup.GetComponent <RectTransform> ().SetParent (portraitCanvas, false);

        _currentPopupLandscape = Instantiate (dailyPuzzleLandscapePopupPrefab);
        _currentPopupLandscape.GetComponent <RectTransform> ().SetParent (landscapeCanvas, false);

        if (portraitCanvas.gameObject.activeSelf) {
            _currentPopup.GetComponent <Animator> ().SetTrigger ("Appear");
        }
        if (landscapeCanvas.gameObject.activeSelf) {
            _currentPopupLandscape.GetComponent <Animator> ().SetTrigger ("Appear");
        }

        if (soon) {
            _currentPopup.GetComponent <DailyPuzzleViewController> ().ShowAsNewPuzzleSoon ();
            _currentPopupLandscape.GetComponent <DailyPuzzleViewController> ().ShowAsNewPuzzleSoon ();
        } else {
            _currentPopup.GetComponent <DailyPuzzleViewController> ().ShowAsPuzzleSolved (dayForDaily);
            _currentPopupLandscape.GetComponent <DailyPuzzleViewController> ().ShowAsPuzzleSolved (dayForDaily);
        }

        Toolbox.Instance.soundManager.PlayPopupSound ();

        _popupActive = true;
    }

    /// <summary>
    /// Queues the rate prompt. Its Yes logs the event and calls ShowRateUs(false) on the persister.
    /// </summary>
    public void ShowRateUsPopupWhenPossible () {

        PopupQ pq;
        pq = new PopupQ();
        pq.pType = PopupType.Rate;

        _popupsQueue.Enqueue (pq);

        MyDebug.Log ("PopupManager: Queueing rate us popup");
    }

    [EasyButtons.Button]
    public void ShowRateUsPopupNow () {

        // Guards on _popupActive like the other popups: a popup just closed is not destroyed until
        // the end of the frame, while the queue is pumped at once. Hint popups do not block it.
        if (mainCanvas != null && !_popupActive) {

            Toolbox.Instance.facebookManager.RegisterEventPopupRateUsShow ();

            _currentPopup = Instantiate (ratePopupPrefab);
            _currentPopup.GetComponent <RectTransform> ().SetParent (mainCanvas, false);

            Toolbox.Instance.soundManager.PlayPopupSound ();

            _popupActive = true;
        }
    }

    /// <summary>
    /// Refreshes the spins before the wheel is built and returns its controller so the caller can
    /// wire it up. It returns null when blocked or when mainCanvas is missing. _showingRoulette is
    /// cleared by PopupClosePressed and by scene changes.
    /// </summary>
    public PopupRouletteController ShowRoulettePopupNow () {
        if (_popupActive) { return null; }

        if (mainCanvas != null) {

            _sp.CheckIfNeedToAddNewSpins();
            _currentPopup = Instantiate(roulettePopupPrefab);
            _currentPopup.GetComponent<RectTransform>().SetParent(mainCanvas, false);
            Toolbox.Instance.soundManager.PlayPopupSound();
            _popupActive = true;
            _showingRoulette = true;
            PopupRouletteController prc = _currentPopup.GetComponent<PopupRouletteController>();
            prc.rouletteButton = currentRouletteButton;
            return prc;
        }

        return null;
    }

    /// <summary>
    /// Dropped while the full tutorial is unfinished.
    /// </summary>
    public void ShowFailedToConnectPopupWhenPossible () {

        if (!_sp.TutorialFinishedAll) { return; }

        PopupQ pq;
        pq = new PopupQ();
        pq.pType = PopupType.FailedToConnectToFB;

        _popupsQueue.Enqueue (pq);

        MyDebug.Log ("PopupManager: Queueing facebook failed to connect popup");
    }

    /// <summary>
    /// Yes on this popup has no side effect beyond the normal close and queue pump.
    /// </summary>
    [EasyButtons.Button]
    public void ShowFailedToConnectPopup () {
        if (_popupActive) {
            return;
        }

        if (mainCanvas != null) {

            _currentPopup = Instantiate (failedToConnectPopupPrefab);
            _currentPopup.GetComponent <RectTransform> ().SetParent (mainCanvas, false);

            Toolbox.Instance.soundManager.PlayPopupSound ();

            _popupActive = true;
        }
    }

    /// <summary>
    /// Clears shopJustClosed so that only a shop close after this call cancels the offer at dequeue
    /// time.
    /// </summary>
    public void ShowOfferPopupWhenPossible() {

        _sp.shopJustClosed = false;

        PopupQ pq;
        pq = new PopupQ();
        pq.pType = PopupType.Offer;

        _popupsQueue.Enqueue (pq);

        MyDebug.Log ("PopupManager: Queueing special offer popup");
    }

    /// <summary>
    /// The offer controller receives downUIBlockController before the popup is shown.
    /// </summary>
    [EasyButtons.Button]
    public void ShowOfferPopup () {

        if (_popupActive) {
            return;
        }

        if (mainCanvas != null) {

            _currentPopup = Instantiate (offerPopupPrefab);
            _currentPopup.GetComponent <RectTransform> ().SetParent (mainCanvas, false);
            _currentPopup.GetComponent <OfferPopupController> ().dowunUIBlockController = downUIBlockController;

            Toolbox.Instance.soundManager.PlayPopupSound ();

            _popupActive = true;
        }
    }

    /// <summary>
    /// Yes on this popup calls DeleteAllProgress on the persister, then closes it through the
    /// normal path.
    /// </summary>
    public void ShowResetProgressPopup () {
        if (_popupActive) {return;}

        if (mainCanvas != null) {
            _currentPopup = Instantiate(resetProgressPopupPrefab);
            _currentPopup.GetComponent<RectTransform>().SetParent(mainCanvas, false);

            Toolbox.Instance.soundManager.PlayPopupSound();

            _popupActive = true;
        }
    }

    /// <summary>
    /// Switches the game state to SettingsScreen while the popup is open. CloseCurrentPopup
    /// restores WaitingTurn when it closes a pot popup. Yes on a pot popup closes without pumping
    /// the queue.
    /// </summary>
    public void ShowPotPopup(PotButtonController btnCtrl, MainSceneButtonsManager btnManager) {
        if (_popupActive) { return; }

        if (mainCanvas != null) {
            Toolbox.Instance.statePersister.gameState = WWConstants.GameState.SettingsScreen;
            _currentPopup = Instantiate(potPopupPrefab);
            _currentPopup.GetComponent<RectTransform>().SetParent(mainCanvas, false);
            _currentPopup.GetComponent<PotPopupController>().potBtnCtrl = btnCtrl;
            _currentPopup.GetComponent<PotPopupController>().btnManager = btnManager;
            Toolbox.Instance.soundManager.PlayPopupSound();

            _popupActive = true;
        }
    }

    /// <summary>
    /// Shown directly and never queued. Yes only closes it.
    /// </summary>
    [EasyButtons.Button]
    public void ShowNoInternetPopup() {
        if (_popupActive) { return; }

        if (mainCanvas != null) {
            _currentPopup = Instantiate(noInternetPopupPrefab);
            _currentPopup.GetComponent<RectTransform>().SetParent(mainCanvas, false);
            Toolbox.Instance.soundManager.PlayPopupSound();

            _popupActive = true;
        }
    }

    /// <summary>
    /// Shown directly and never queued. Yes only closes it.
    /// </summary>
    [EasyButtons.Button]
    public void ShowWentWrongPopup() {
        if (_popupActive) { return; }

        if (mainCanvas != null) {
            _currentPopup = Instantiate(wentWrongPopupPrefab);
            _currentPopup.GetComponent<RectTransform>().SetParent(mainCanvas, false);
            Toolbox.Instance.soundManager.PlayPopupSound();

            _popupActive = true;
        }
    }

    /// <summary>
    /// Handles the Yes button of the popup named by popupType. The switch applies the side effect
    /// for that kind, and the close that follows depends on context.
    /// </summary>
    public void PopupYesPressed(PopupType popupType) {

        switch (popupType) {

            case PopupType.Notification:
                _sp.AskForNotificationsPermission();
                break;

            case PopupType.Rate:
                Toolbox.Instance.facebookManager.RegisterEventPopupRateUsPressedYes();
                _sp.ShowRateUs(false);
                break;

            case PopupType.FacebookSignIn:
                Toolbox.Instance.facebookManager.RegisterEventPopupFacebookPressedYes();
                Toolbox.Instance.facebookManager.Login ();
                break;

            // The reward copies are destroyed first, then the reward is credited from
            // _newHintsCurrentPopupType.
            case PopupType.NewHints:
                CloseCurrentPopupNewHints ();
                NewHintsPressedYes ();
                break;

            case PopupType.VIP:
                Toolbox.Instance.facebookManager.RegisterEventPopupVIPSubscrPressedYes();
                break;

            case PopupType.FailedToConnectToFB:
                break;

            case PopupType.GotFriendsLeaves:
                Toolbox.Instance.facebookManager.RegisterEventButtonGotLeavesPressed();
                break;

            case PopupType.GotFriendsLeavesAndAskFor:
                Toolbox.Instance.facebookManager.RegisterEventButtonGotAndAskLeavesPressed();
                break;

            case PopupType.FriendsMessageSent:
                break;

            case PopupType.FriendsMessageNotSent:
                break;
                
            case PopupType.News:
                break;

            case PopupType.GotFriendsAskFor:
                Toolbox.Instance.facebookManager.RegisterEventButtonSendFromAskForPressed();
                break;

            case PopupType.Language:
                Toolbox.Instance.facebookManager.RegisterEventButtonPressedStartLanguageSelected ();
                break;
            case PopupType.ResetProgress:
                _sp.DeleteAllProgress();
                break;
            case PopupType.Pot:
                break;
            case PopupType.NoInternet:
                break;
            case PopupType.WentWrong:
                break;
        }

        // A pot popup closes without pumping the queue, so the game state reset happens without a
        // queued popup appearing over it.
        if (popupType == PopupType.Pot) {
            CloseCurrentPopup(false);
        } else
        if (
            (popupType == PopupType.GotFriendsLeaves || popupType == PopupType.GotFriendsAskFor) && needToOpenInbox) {
            CloseCurrentPopup (false);
            needToOpenInbox = false;

            if (OnNeedToOpenInbox != null) { OnNeedToOpenInbox(); }
        }
        else if (!_showingNewHintsPopupFromRoulette) {
            CloseCurrentPopup ();
        } else {
            _showingNewHintsPopupFromRoulette = false;
        }

        // The VIP state is cleared only when ShowVipPopup opened it. The Test buttons leave
        // _vipPopupOpened false.
        if (popupType == PopupType.VIP && _vipPopupOpened) {
            if (OnVIPPopupClosed != null) { OnVIPPopupClosed(); }
            _vipPopupOpened = false;
        }
        
        Toolbox.Instance.soundManager.PlayPopupSound ();
    }

    /// <summary>
    /// Close button handler. A reward popup closes first when one exists and leaves anything
    /// beneath it. Video, Bag, SignIn, Subscription and roulette hint rewards are not credited on
    /// this path. Otherwise the inbox case or the single popup is closed. The roulette and VIP
    /// flags are reset on every call.
    /// </summary>
    public void PopupClosePressed () {

        if (_newHintsCurrentPopupPortrait != null || _newHintsCurrentPopupLandscape != null) {

            CloseCurrentPopupNewHints ();
            _showingNewHintsPopupFromRoulette = false;

        } else if (needToOpenInbox) {
            CloseCurrentPopup (false);
            needToOpenInbox = false;

            if (OnNeedToOpenInbox != null) { OnNeedToOpenInbox(); }
        } else if (_currentPopup != null) {

            CloseCurrentPopup();
        }
        
        if (_showingRoulette) {
            _showingRoulette = false;
        }

        if (_vipPopupOpened) {
            if (OnVIPPopupClosed != null) { OnVIPPopupClosed(); }
            _vipPopupOpened = false;
        }
    }

    /// <summary>
    /// Closes first, then adds DailyPuzzleRewards[dayForDaily]. With dayForDaily 2, the third entry
    /// is credited and flown from the daily block when downUIBlockController exists.
    /// </summary>
    public void PopupDailyPuzzleClose () {
        PopupClosePressed ();

        int earnedHints = _sp.DailyPuzzleRewards[dayForDaily];
        _sp.AddHint (earnedHints);
        
        if (downUIBlockController != null) {
            downUIBlockController.FlyPotionsFromDaily(earnedHints);
        }
    }

    /// <summary>
    /// Creates both reward copies on each call. The Default trigger is reset and Appear set only on
    /// a copy whose canvas is active, and firstStarted is set only then. forTokens picks the token
    /// layout before the caller fills in the amounts. portraitCanvas and landscapeCanvas must both
    /// be set.
    /// </summary>
    void InstantinateNewHintsPopus (bool forTokens = false) {

        _newHintsCurrentPopupPortrait = Instantiate (newHintsPopupPrefabPortrait);
        _newHintsCurrentPopupPortrait.GetComponent <RectTransform> ().SetParent (portraitCanvas, false);

        if (portraitCanvas.gameObject.activeSelf) {
            _newHintsCurrentPopupPortrait.GetComponent <Animator> ().ResetTrigger ("Default");
            _newHintsCurrentPopupPortrait.GetComponent <Animator> ().SetTrigger ("Appear");
            _newHintsCurrentPopupPortrait.GetComponent <NewHintsCanvasController> ().firstStarted = true;
        }

        _newHintsCurrentPopupLandscape = Instantiate (newHintsPopupPrefabLandscape);
        _newHintsCurrentPopupLandscape.GetComponent <RectTransform> ().SetParent (landscapeCanvas, false);

        if (landscapeCanvas.gameObject.activeSelf) {
            _newHintsCurrentPopupLandscape.GetComponent <Animator> ().ResetTrigger ("Default");
            _newHintsCurrentPopupLandscape.GetComponent <Animator> ().SetTrigger ("Appear");
            _newHintsCurrentPopupLandscape.GetComponent <NewHintsCanvasController> ().firstStarted = true;
        }

        if (!forTokens) {
            _newHintsCurrentPopupPortrait.GetComponent<NewHintsCanvasController>().SwitchToHints();
            _newHintsCurrentPopupLandscape.GetComponent<NewHintsCanvasController>().SwitchToHints();
        } else {
            _newHintsCurrentPopupPortrait.GetComponent<NewHintsCanvasController>().SwitchToTokens();
            _newHintsCurrentPopupLandscape.GetComponent<NewHintsCanvasController>().SwitchToTokens();
        }
    }

    /// <summary>
    /// Reads, increments and stores the launch count. With no stored key, the first run stores 1.
    /// </summary>
    void IncrementAppStartCounter () {
        if (SecurePlayerPrefs.HasKey (kAppStartCounterKey)) {
            _appStartCounter = SecurePlayerPrefs.GetInt (kAppStartCounterKey);
            _appStartCounter++;
            SecurePlayerPrefs.SetInt (kAppStartCounterKey, _appStartCounter);
        } else {
            SecurePlayerPrefs.SetInt (kAppStartCounterKey, 1);
            _appStartCounter = 1;
        }
    }
    
    /// <summary>
    /// Destroys the single popup and any landscape copy, clears _popupActive, fires the daily-soon
    /// event, and pumps the queue unless showNext is false.
    /// </summary>
    void CloseCurrentPopup (bool showNext = true) {

        if (_currentPopup != null && _currentPopup.GetComponent<PotPopupController>() != null) {
            Toolbox.Instance.statePersister.gameState = WWConstants.GameState.WaitingTurn;
        }

        // During tutorial step Zero with the VIP popup open, destruction is delayed by one second.
        if (Toolbox.Instance.tutorialManager.currentTutorialStep == WWConstants.TutorialStep.Zero && _vipPopupOpened) {
            Destroy(_currentPopup, 1f);
        } else {
            Destroy(_currentPopup);
        }

        if (_currentPopupLandscape != null) {
            Destroy (_currentPopupLandscape);
        }

        _popupActive = false;

        if (_showingDailyPuzzleSoon) {

            _showingDailyPuzzleSoon = false;

            if (OnDailyQuestRewardScreenClosed != null) {
                OnDailyQuestRewardScreenClosed();
            }
        }

        // In this roulette tutorial phase, closing any single popup restricts the levels scene to
        // the first pack.
        if (Toolbox.Instance.tutorialManager.currentTutorialStep == WWConstants.TutorialStep.ShowRouletteTutorial_Phase2_PerformRoulette) {
            Toolbox.Instance.tutorialManager.LevelsSceneShowFirstPackOnly();
        }

        // Each close allows video again, whatever had set dontShowVideo.
        _sp.dontShowVideo = false;

        if (showNext) {
            ShowNextPopupFromQueue();
        }
    }

    /// <summary>
    /// Raises OnNewHintsScreenClosed before destroying both copies. The fields are not reset here.
    /// </summary>
    void CloseCurrentPopupNewHints () {

        if (OnNewHintsScreenClosed != null) {
            OnNewHintsScreenClosed ();
        }

        Destroy (_newHintsCurrentPopupPortrait);
        Destroy (_newHintsCurrentPopupLandscape);
    }

    /// <summary>
    /// Credits the reward of the popup that just closed. Video, Bag, SignIn and RouletteHints go
    /// through AddHint and a potion animation. Subscription adds to NumberOfHints directly, shifts
    /// the subscription timestamp and refreshes the hints button. Token and mission kinds only
    /// raise events, since mission amounts were added when shown.
    /// </summary>
    void NewHintsPressedYes () {

        if (downUIBlockController != null) {

            if (_newHintsCurrentPopupType == NewHintsPopupType.Video) {

                // Same index the popup displayed: VideoAdsDailyNumber 1 reads entry 0.
                int hintsEarned = _sp.VideoADHints[_sp.VideoAdsDailyNumber - 1];
                _sp.AddHint (hintsEarned);

                downUIBlockController.FlyPotionsFromVideo (hintsEarned);

            } else if (_newHintsCurrentPopupType == NewHintsPopupType.Bag) {

                // The free-bag count rises before the mission check below, so that check can see
                // this bag.
                _sp.MissionOpenFreeBagNumber++;

                int hintsEarned = _sp.BagHints;
                _sp.AddHint (hintsEarned);

                downUIBlockController.FlyPotionsFromBag (hintsEarned);
                Toolbox.Instance.missionsManager.CheckMissionsForCompletition (true);

            } else if (_newHintsCurrentPopupType == NewHintsPopupType.SignIn) {

                int hintsEarned = _sp.FBLoginBonusHints;
                _sp.AddHint (hintsEarned);
                downUIBlockController.FlyPotionsFromCenter(hintsEarned);

            } else if (_newHintsCurrentPopupType == NewHintsPopupType.SubscriptionHints) {
                // Clearing the pending amount before adding it means a repeated Yes adds 0.
                int hintsAdded = _hintsForSubscription;
                _hintsForSubscription = 0;
                _sp.NumberOfHints += hintsAdded;                
                // Shifts the CheckSubcriptionLastTime timestamp by the negated elapsed time stored
                // when the popup was queued.
                TimeManager.Instance.ResetTimeStampForKey("CheckSubcriptionLastTime", -_timePassedFromLastSubscrPeriod);
                _sp.UpdateHintsButtonNumber();
            }

            else if (_newHintsCurrentPopupType == NewHintsPopupType.RouletteHints) {

                // Cleared before crediting, like the subscription amount, so the same roulette
                // hints cannot be added twice.
                int hintsEarned = _lastHintsForRoulette;
                _lastHintsForRoulette = 0;
                _sp.AddHint (hintsEarned);
                downUIBlockController.FlyPotionsFromCenter (hintsEarned, true);
                Toolbox.Instance.missionsManager.CheckMissionsForCompletition (true);

                if (OnNewHintsForRouletteScreenClosed != null) {
                    OnNewHintsForRouletteScreenClosed ();
                }
            } else if (_newHintsCurrentPopupType == NewHintsPopupType.RouletteTokens) {

                if (OnNewSpinsForRouletteScreenClosed != null) {

                    OnNewSpinsForRouletteScreenClosed();
                }
            }

            // A separate if chain, so the mission events are checked whatever the kinds above
            // matched.
            if (_newHintsCurrentPopupType == NewHintsPopupType.MissionHints) {
                if (OnNewHintsForMissionScreenClosed != null) {
                    OnNewHintsForMissionScreenClosed(_missionPopupButtonIndex);
                }
            } else if (_newHintsCurrentPopupType == NewHintsPopupType.MissionTokens) {
                if (OnNewSpinsForMissionScreenClosed != null) {
                    OnNewSpinsForMissionScreenClosed(_missionPopupButtonIndex);
                }
            }

            if (OnNewHintsScreenClosed != null) {
                OnNewHintsScreenClosed ();
            }
        }
    }

    /// <summary>
    /// Signature matches SceneManager.activeSceneChanged. Both scenes are ignored and only the
    /// per-scene flags are reset.
    /// </summary>
    void ClearFlags (Scene s1, Scene s2) {
        _popupActive = false;
        _showingNewHintsPopupFromRoulette = false;
        _showingRoulette = false;
    }

    /// <summary>
    /// Spawns the leaf particle under mainCanvas and moves it to the world position pos after
    /// parenting.
    /// </summary>
    void AnimateLeafsParticle (Vector3 pos) {

        GameObject go = Instantiate (_leafParticlePrefab);
        go.transform.SetParent (mainCanvas, false);
        go.transform.position = pos;
    }

    /// <summary>
    /// Inspector test button that opens the framed VIP popup in the subscribed state directly. It
    /// bypasses ShowVipPopup, so no analytics event is logged, OnVIPPopupOpened does not fire and
    /// _vipPopupOpened stays false.
    /// </summary>
    [EasyButtons.Button]
    public void TestVIPPopupSubscribed() {
        if (_popupActive) { return; }

        if (mainCanvas != null) { 
            _currentPopup = Instantiate(vipPopupFramePrefab);
            VipPopupController vpc = _currentPopup.GetComponent<VipPopupController>();
            vpc.calledFromShop = false;
            vpc.popupState = VipPopupController.State.Subscribed;
            _currentPopup.GetComponent<RectTransform>().SetParent(mainCanvas, false);

            Toolbox.Instance.soundManager.PlayPopupSound();

            _popupActive = true;
        }
    }

    /// <summary>
    /// Inspector test of the frameless popup in the trial-only state, with the same bypass of
    /// ShowVipPopup.
    /// </summary>
    [EasyButtons.Button]
    public void TestVIPPopupFreeOnly() {
        if (_popupActive) { return; }

        if (mainCanvas != null) {
            _currentPopup = Instantiate(vipPopupPrefab);
            VipPopupController vpc = _currentPopup.GetComponent<VipPopupController>();
            vpc.calledFromShop = false;
            vpc.popupState = VipPopupController.State.FreeTrialOnly;
            _currentPopup.GetComponent<RectTransform>().SetParent(mainCanvas, false);

            Toolbox.Instance.soundManager.PlayPopupSound();

            _popupActive = true;
        }
    }

    /// <summary>
    /// Inspector test of the frameless popup. It sets the trial-only state and leaves isStart at
    /// the prefab's value.
    /// </summary>
    [EasyButtons.Button]
    public void TestVIPPopupStart() {
        if (_popupActive) { return; }

        if (mainCanvas != null) {
            _currentPopup = Instantiate(vipPopupPrefab);
            VipPopupController vpc = _currentPopup.GetComponent<VipPopupController>();
            vpc.calledFromShop = false;
            vpc.popupState = VipPopupController.State.FreeTrialOnly;
            _currentPopup.GetComponent<RectTransform>().SetParent(mainCanvas, false);

            Toolbox.Instance.soundManager.PlayPopupSound();

            _popupActive = true;
        }
    }

    /// <summary>
    /// Inspector test of the framed popup offering all subscriptions, bypassing ShowVipPopup like
    /// the other tests.
    /// </summary>
    [EasyButtons.Button]
    public void TestVIPPopupAll() {
        if (_popupActive) { return; }

        if (mainCanvas != null) {
            _currentPopup = Instantiate(vipPopupFramePrefab);
            VipPopupController vpc = _currentPopup.GetComponent<VipPopupController>();
            vpc.calledFromShop = false;
            vpc.popupState = VipPopupController.State.AllSubscriptions;
            _currentPopup.GetComponent<RectTransform>().SetParent(mainCanvas, false);

            Toolbox.Instance.soundManager.PlayPopupSound();

            _popupActive = true;
        }
    }
}
