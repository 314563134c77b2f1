/*
 * Runs a friends screen that either offers Facebook login or lists app friends for sending leaves
 * and asking for them. Start loads the per-friend request timestamps from secure prefs, builds the
 * view and checks incoming requests. FacebookManager events (login, friends data, requests, send
 * results) then re-render the view and the buttons. Toggling friend icons re-evaluates which
 * selected friends pass the timestamp cache. Successful sends stamp those friends and save the
 * cache again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ELBELIA;
using I2.Loc;
using SecPlayerPrefs;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InboxCanvasController : MonoBehaviour
{
    /// <summary>
    /// Prefs key shared by LoadRequestDatesFromDisk and SaveLoadedRequestDatesToDisk for the
    /// serialized timestamp cache.
    /// </summary>
    private const string kRequestsFriendsDatesDataCachePrefs = "RequestsFriendsDatesDataCache";
    
    [Header("Canvases")]
    [SerializeField]
    private GameObject _connectCanvas;
    [SerializeField]
    private GameObject _sendCanvas;
    
    [Space]
    [SerializeField]
    private GameObject _fbConnectButtonRedLine;
    [SerializeField]
    private Text _fbHintsText;
    
    [Space]
    [SerializeField]
    private GameObject _sendButton;
    [SerializeField]
    private GameObject _cantSendButton;
    [SerializeField]
    private GameObject _askButton;
    [SerializeField]
    private GameObject _cantAskButton;
    
    [Space]
    [SerializeField]
    private Text _cantAskDownText;
    [SerializeField]
    private Text _cantSendDownText;
    
    [Space]
    [SerializeField]
    private GameObject _selectAllGalka;
    [SerializeField]
    private RectTransform _scrollContent;
    [SerializeField]
    private GameObject _userIconPrefab;

    [Space]
    [SerializeField]
    private TextMeshProUGUI _kettleText;
    
    
    [Header("Test")]
    [SerializeField]
    private bool _allowSending;

    private Animator _anim;
    private StatePersister _sp;
    private FacebookManager _fm;

    /// <summary>
    /// Friend records read by the keys "id" and "picurl", both cast to string.
    /// </summary>
    private List<Dictionary<string, object>> _userFriendsData;
    /// <summary>
    /// One icon controller per listed friend, excluding the current user. It stays null until
    /// FillFBUsers runs, and UpdateSendAskButtonsStates treats null as having nobody to send to.
    /// </summary>
    private List<ScrollFBUserSendLeavesController> _userIconControllers;

    private RequestFriendsTimesInfo _requestsFriendsTimesCache;

    /// <summary>
    /// Raised during the select-all loop so any UserIconPressed call in between returns early; the
    /// buttons are then recomputed once afterward.
    /// </summary>
    private bool _dontUpdateButtonsState;

    private void Awake()
    {
        _anim = GetComponent<Animator>();
        _sp = Toolbox.Instance.statePersister;
        _fm = Toolbox.Instance.facebookManager;
        
        if (!Debug.isDebugBuild) _allowSending = false;
    }

    private void Start()
    {
        // The cache must exist before UpdateView, because SetConnectedView leads to UserCanSend
        // and UserCanAsk, which read it.
        LoadRequestDatesFromDisk();
        // Keeps the field null if the manager has no friends yet; OnGotFriendsData fills it later.
        if (_fm.UserAppFriends != null)
            _userFriendsData = _fm.UserAppFriends;
        UpdateLocalizationParametersAndButtonsTexts();
        UpdateView();
        UpdateSendAskButtonsStates();
        
        if (_fm.UserLoggedIn)
            CheckRequests();
        
        // After UpdateView, the send canvas is active only when logged in, so friends' requests
        // are fetched only then.
        if (_sendCanvas.activeSelf)
            _fm.GetFriendsFBRequests();
    }

    private void OnEnable()
    {
        _fm.onLogin += OnFBLoggedIn;
        _fm.onGotFriendsData += OnGotFriendsData;
        _fm.onGotRequests += CheckRequests;
        
        StatePersister.onLeavesNumberUpdated += UpdateKettleText;
        
        _fm.onSentAskFor += OnSentAskFor;
        _fm.onSentLeaves += OnSendSent;
        _fm.onNotSentAskFor += OnNotSent;
        _fm.onNotSentLeaves += OnNotSent;
        
        // Icons are unsubscribed in OnDisable, so a re-enable has to subscribe them again. Icons
        // created by FillFBUsers subscribe themselves.
        if (_userIconControllers != null)
        {
            for (int i = 0; i < _userIconControllers.Count; i++)
            {
                _userIconControllers[i].OnFBIconToggle += UserIconPressed;
            }
        }
    }

    private void OnDisable()
    {
        // Manager unsubscription is skipped once the Toolbox is gone, but icon handlers are still
        // removed.
        if (Toolbox.Instance != null)
        {
            _fm.onLogin -= OnFBLoggedIn;
            _fm.onGotFriendsData -= OnGotFriendsData;
            _fm.onGotRequests -= CheckRequests;
        
            StatePersister.onLeavesNumberUpdated -= UpdateKettleText;
        
            _fm.onSentAskFor -= OnSentAskFor;
            _fm.onSentLeaves -= OnSendSent;
            _fm.onNotSentAskFor -= OnNotSent;
            _fm.onNotSentLeaves -= OnNotSent;
        }
        
        if (_userIconControllers != null)
        {
            for (int i = 0; i < _userIconControllers.Count; i++)
            {
                _userIconControllers[i].OnFBIconToggle -= UserIconPressed;
            }
        }
    }

    private void OnDestroy()
    {
        // Tells the state persister the special screen closed only while the parent is still
        // active, not during a parent teardown, and not once the Toolbox is gone at shutdown.
        if (transform.parent.gameObject.activeSelf && Toolbox.Instance != null) {
            Toolbox.Instance.statePersister.SpecialScreenClosed();
        }
    }

    public void UpdateScrollContentSize()
    {
        StartCoroutine(UpdateScrollCountRoutine());
    }
    
    public void BackButtonPressed()
    {
        Toolbox.Instance.soundManager.PlayButtonSound();
        // Lets the disappear animation run for 0.3 seconds, then ExitNow destroys the object,
        // which triggers OnDestroy's closed notification.
        _anim.SetBool("Disappear", true);
        Invoke("ExitNow", 0.3f);
    }

    public void FBConnectButtonPressed()
    {
        Toolbox.Instance.soundManager.PlayButtonSound();
        _fm.Login();
    }

    public void SelectAllButtonPressed()
    {
        Toolbox.Instance.soundManager.PlayButtonSound();
        _dontUpdateButtonsState = true;
        // Flips the tick and sets every icon to match it, so a second press deselects everyone.
        _selectAllGalka.SetActive(!_selectAllGalka.activeSelf);
        if (_userIconControllers != null)
        {
            for (int i = 0; i < _userIconControllers.Count; i++)
            {
                _userIconControllers[i].IsOn = _selectAllGalka.activeSelf;
            }
        }
        
        _dontUpdateButtonsState = false;
        UpdateSendAskButtonsStates();
    }

    public void AskButtonPressed()
    {
        _fm.RegisterEventButtonAskFromMenuPressed();
        Toolbox.Instance.soundManager.PlayButtonSound();
        Toolbox.Instance.sceneSwitcher.HideAll();
        // HideAll here is undone by UnHideAll in OnSendSent, OnSentAskFor or OnNotSent. The out
        // flags are unused because the button is only active when this list is non-empty.
        List<string> friendIds = GetSelectedAndAvailableForAskForUserIDs(out bool nobodySelected, out bool anybodyAvailableForAsk);
        _fm.SendFriendAskFor(friendIds);
    }
    
    public void SendButtonPressed()
    {
        _fm.RegisterEventButtonSendFromMenuPressed();
        Toolbox.Instance.soundManager.PlayButtonSound();
        Toolbox.Instance.sceneSwitcher.HideAll();
        // Only friends who are both selected and allowed by the cache are sent to.
        List<string> friendIds = GetSelectedAndAvailableForSendUserIDs(out bool nobodySelected, out bool anybodyAvailableForSend);
        _fm.SendFriendLeaves(friendIds, 1);
    }

    public void InviteMoreFriendsButtonPressed()
    {
        Toolbox.Instance.soundManager.PlayButtonSound();
        Toolbox.Instance.facebookManager.InviteFriends();
    }
    
    private void UserIconPressed()
    {
        UpdateSendAskButtonsStates();
    }

    private void ExitNow()
    {
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Each action shows either its active or its disabled button, depending on whether its
    /// filtered list is non-empty. The text under the disabled button then explains why.
    /// </summary>
    private void UpdateSendAskButtonsStates()
    {
        if (_dontUpdateButtonsState)
        {
            return;
        }
        
        if (_userIconControllers == null)
        {
            _sendButton.SetActive(false);
            _cantSendButton.SetActive(true);
            _askButton.SetActive(false);
            _cantAskButton.SetActive(true);
            return;
        }
        
        List<string> sendIds = GetSelectedAndAvailableForSendUserIDs(out bool nobodySelected, out bool anybodyAvailableForSend);
        List<string> askIds = GetSelectedAndAvailableForAskForUserIDs(out bool nobodySelectedForAsk, out bool anybodyAvailableForAsk);
        
        bool canAsk = askIds != null && askIds.Count > 0;
        bool canSend = sendIds != null && sendIds.Count > 0;
        
        _askButton.SetActive(canAsk);
        _cantAskButton.SetActive(!canAsk);
        _sendButton.SetActive(canSend);
        _cantSendButton.SetActive(!canSend);
        
        // MakeSelection appears only when nobody is selected yet some friend is eligible.
        // Otherwise WaitUntil is shown. For example, if one friend is selected but on cooldown,
        // the send list is empty, nobodySelected is false, and WaitUntil is shown.
        if (!nobodySelected || !anybodyAvailableForSend)
        {
            _cantSendDownText.text = ScriptLocalization.UI.WaitUntil.ToUpper();
        }
        else
        {
            _cantSendDownText.text = ScriptLocalization.UI.MakeSelection.ToUpper();
        }
        
        if (!nobodySelectedForAsk || !anybodyAvailableForAsk)
        {
            _cantAskDownText.text = ScriptLocalization.UI.WaitUntil.ToUpper();
        }
        else
        {
            _cantAskDownText.text = ScriptLocalization.UI.MakeSelection.ToUpper();
        }
    }

    private void UpdateLocalizationParametersAndButtonsTexts()
    {
        // A bonus of 5 gives "+5 " followed by the word HintsStringForNumber returns for 5.
        _fbHintsText.text = "+" + Toolbox.Instance.statePersister.FBLoginBonusHints + " " + WWConstants.HintsStringForNumber(Toolbox.Instance.statePersister.FBLoginBonusHints);
        
        // The red line shows only while the login bonus is unclaimed and the stars flag is on.
        _fbConnectButtonRedLine.SetActive(
            !Toolbox.Instance.statePersister.FBLoginAchieved &&
            Toolbox.Instance.statePersister.FBLoginShowStars);
        
        UpdateKettleText();
    }
    
    private void UpdateKettleText()
    {
        // Formats the current leaves against the amount needed for a hint, e.g. 7 and 10 give
        // "7/10".
        _kettleText.text = _sp.AllLeaves + "/" + _sp.LeavesToHint;
    }
    
    private void OnFBLoggedIn(bool firstTime)
    {
        UpdateView();
    }
    
    private void OnGotFriendsData()
    {
        _userFriendsData = _fm.UserAppFriends;
        UpdateView();
    }

    private void UpdateView()
    {
        if (!_fm.UserLoggedIn)
        {
            SetDisconnectedView();
        }
        else
        {
            SetConnectedView();
        }
    }

    private void FillFBUsers()
    {
        // Builds icons once: it returns when there is no data or when icons already exist, so
        // later friends data adds nothing. An existing but empty list still allows a build.
        if (_userFriendsData == null || (_userIconControllers != null && _userIconControllers.Count > 0))
        {
            return;
        }

        string currentId = Toolbox.Instance.facebookManager.UserID;

        if (_userIconControllers == null)
        {
            _userIconControllers = new List<ScrollFBUserSendLeavesController>();
        }
        
        for (int i = 0; i < _userFriendsData.Count; i++)
        {
            // Skips the player's own record so they cannot select themselves.
            if ((string)_userFriendsData[i]["id"] == currentId)
            {
                continue;
            }
            GameObject newGo = Instantiate(_userIconPrefab);
            ScrollFBUserSendLeavesController newController = newGo.GetComponent<ScrollFBUserSendLeavesController>();
            // Passing false keeps the prefab's local layout instead of its world position under
            // the scroll content.
            newGo.GetComponent<RectTransform>().SetParent(_scrollContent, false);
            _userIconControllers.Add(newController);
            newController.Setup((string)_userFriendsData[i]["picurl"], (string)_userFriendsData[i]["id"]);
            newController.OnFBIconToggle += UserIconPressed;
        }
        UpdateScrollContentSize();
    }

    private bool UserCanSend(string id)
    {
        if (_allowSending)
            return true;
        return _requestsFriendsTimesCache.UserCanSend(id);
    }
    
    private bool UserCanAsk(string id)
    {
        if (_allowSending)
            return true;
        return _requestsFriendsTimesCache.UserCanAsk(id);
    }

    /// <summary>
    /// Returns the selected friends that pass UserCanSend, or null if no icons exist.
    /// nobodySelected is false once any icon is on. anybodyAvailableForSend is true if a selected
    /// friend qualifies, or, when nothing is selected, if any listed friend qualifies.
    /// </summary>
    private List<string> GetSelectedAndAvailableForSendUserIDs(
        out bool nobodySelected, out bool anybodyAvailableForSend)
    {
        nobodySelected = true;
        anybodyAvailableForSend = false;
        if (_userIconControllers == null)
            return null;
        List<string> result = new List<string>();
        for (int i = 0; i < _userIconControllers.Count; i++)
        {
            if (_userIconControllers[i].IsOn)
            {
                nobodySelected = false;
                if (UserCanSend(_userIconControllers[i].fbId))
                {
                    result.Add(_userIconControllers[i].fbId);
                    anybodyAvailableForSend = true;
                }
            }
        }

        // This second pass runs only with an empty selection, so the disabled-button text can tell
        // "make a selection" apart from "everyone must wait".
        if (nobodySelected)
        {
            for (int i = 0; i < _userIconControllers.Count; i++)
            {
                if (UserCanSend(_userIconControllers[i].fbId))
                {
                    anybodyAvailableForSend = true;
                }
            }
        }

        return result;
    }
    
    /// <summary>
    /// Mirrors the send version but checks UserCanAsk, and feeds the ask buttons and the ask
    /// request.
    /// </summary>
    private List<string> GetSelectedAndAvailableForAskForUserIDs(
        out bool nobodySelected, out bool anybodyAvailableForAsk)
    {
        nobodySelected = true;
        anybodyAvailableForAsk = false;
        if (_userIconControllers == null)
            return null;
        List<string> result = new List<string>();
        for (int i = 0; i < _userIconControllers.Count; i++)
        {
            if (_userIconControllers[i].IsOn)
            {
                nobodySelected = false;
                if (UserCanAsk(_userIconControllers[i].fbId))
                {
                    result.Add(_userIconControllers[i].fbId);
                    anybodyAvailableForAsk = true;
                }
            }
        }

        if (nobodySelected)
        {
            for (int i = 0; i < _userIconControllers.Count; i++)
            {
                if (UserCanAsk(_userIconControllers[i].fbId))
                {
                    anybodyAvailableForAsk = true;
                }
            }
        }

        return result;
    }
    
    private void SetConnectedView()
    {
        _connectCanvas.SetActive(false);
        _sendCanvas.SetActive(true);
        FillFBUsers();
        UpdateSendAskButtonsStates();
    }

    private void SetDisconnectedView()
    {
        _connectCanvas.SetActive(true);
        _sendCanvas.SetActive(false);
    }
    
    /// <summary>
    /// Refreshes the manager's pending flags and returns if nothing is pending. Otherwise it queues
    /// the combined popup with the send ids, ask ids and count, then asks the popup manager to show
    /// the next queued popup at once.
    /// </summary>
    private void CheckRequests()
    {
        _fm.UpdatePendingState();
        if (!_fm.PendingSendRequests && !_fm.PendingAskForRequests)
            return;
        var sendIds = _fm.GetFriendsSendIds(out int count);
        var askIds = _fm.GetFriendsAskForIds();
        
        Toolbox.Instance.popupManager.ShowGotFriendsLeavesAndAskForPopupWhenPossible(
            sendIds,
            askIds,
            count
        );

        Toolbox.Instance.popupManager.ShowNextPopupFromQueue();
        
    }

    private void LoadRequestDatesFromDisk()
    {
        string loadedString = SecurePlayerPrefs.GetString(kRequestsFriendsDatesDataCachePrefs);
        // Whatever string SecurePlayerPrefs returns for the key is handed to
        // RequestFriendsTimesInfo to parse.
        _requestsFriendsTimesCache = new RequestFriendsTimesInfo(loadedString);
    }

    private void SaveLoadedRequestDatesToDisk()
    {
        string toSave = _requestsFriendsTimesCache.SaveToString();
        SecurePlayerPrefs.SetString(kRequestsFriendsDatesDataCachePrefs, toSave);
    }

    private IEnumerator UpdateScrollCountRoutine()
    {
        // Waits one frame, then sets the content's minimum width and sizeDelta.x to the root
        // rect's width. It waits another frame and forces layout rebuilds from the content out to
        // its parent and then to this object.
        yield return null;
        float size = transform.root.GetComponent<RectTransform>().rect.width;
        _scrollContent.GetComponent<LayoutElement>().minWidth = size;
        var s = _scrollContent.GetComponent<RectTransform>().sizeDelta;
        s.x = size;
        _scrollContent.GetComponent<RectTransform>().sizeDelta = s;
        yield return null;
        LayoutRebuilder.ForceRebuildLayoutImmediate(_scrollContent.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(_scrollContent.GetComponent<RectTransform>().parent.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
    }

    /// <summary>
    /// On success it restores hidden scenes, shows the popup, stamps each recipient, saves the
    /// cache and recomputes the buttons. This way the cache's verdict on those friends applies at
    /// once.
    /// </summary>
    private void OnSendSent(string[] ids)
    {
        Toolbox.Instance.sceneSwitcher.UnHideAll();
        Toolbox.Instance.popupManager.ShowFriendsSendPopup();
        for (int i = 0; i < ids.Length; i++)
        {
            _requestsFriendsTimesCache.MarkSentNow(ids[i]);
        }
        SaveLoadedRequestDatesToDisk();
        UpdateSendAskButtonsStates();
    }
    
    private void OnSentAskFor(string[] ids)
    {
        Toolbox.Instance.sceneSwitcher.UnHideAll();
        Toolbox.Instance.popupManager.ShowFriendsSendPopup();
        for (int i = 0; i < ids.Length; i++)
        {
            _requestsFriendsTimesCache.MarkAskNow(ids[i]);
        }
        SaveLoadedRequestDatesToDisk();
        UpdateSendAskButtonsStates();
    }

    /// <summary>
    /// Failure records no timestamps, so the same friends stay eligible for a retry.
    /// </summary>
    private void OnNotSent()
    {
        Toolbox.Instance.sceneSwitcher.UnHideAll();
        Toolbox.Instance.popupManager.ShowFriendsNotSendPopup();
    }
}
