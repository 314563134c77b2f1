/*
 * Drives the Facebook friends leaderboard screen, showing either a connect panel or a top-list
 * panel depending on whether the Facebook manager reports a logged-in user. While enabled, it
 * listens for the login event and the friends-data event, and both re-render the view. The first
 * friends fill fixed leader slots, and every later friend becomes a prefab row in a scroll view.
 * That scroll view's width is matched to the root canvas over the next two frames. The back button
 * plays a disappear animation and destroys the object shortly after.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ELBELIA;

/// <summary>
/// Controller for the Facebook friends leaderboard canvas user interface
/// </summary>
public class FBLeaderboardCanvasController : MonoBehaviour
{
    #region UI Elements
    [Header("Children")]
    public Text fbHintsText;
    public GameObject fbConnectButtonRedLine;

    [Space]
    [SerializeField]
    private GameObject _connectCanvas;
    [SerializeField]
    private GameObject _topListCanvas;

    /// <summary>
    /// Top 3 leader board items
    /// </summary>
    [Space]
    public GameObject[] leaders;
    public Text[] leaderNames;
    public AsyncImageLoader[] leaderUserpics;
    public Text[] leaderScore;

    [Header("Scroll top list")]
    public GameObject scrollContentTopList;
    public GameObject scrollTopListUserPrefab;
    public LayoutElement scrollTopListContentLayout;

    [Header("Invite friends list")]
    public GameObject scrollContentInviteList;
    public GameObject scrollInviteUserPrefab;
    public LayoutElement scrollInviteContentLayout;
    #endregion

    //animator
    private Animator _anim;

    /// <summary>
    /// Player have to be rewarded with gold when FB is connected
    /// </summary>
    private bool _needToRewardForLogin = false;

    #region Monobehaviour Overrides
    void Awake()
    {
        _anim = GetComponent<Animator>();
    }

    void Start()
    {
        UpdateLocalizationParametersAndButtons();
    }

    void OnEnable()
    {
        // Subscriptions are made on every enable and removed in OnDisable, so repeated show/hide
        // cycles do not stack duplicate handlers.
        HMSingleton<Toolbox>.Instance.facebookManager.onLogin += OnFBLoggedIn;

        HMSingleton<Toolbox>.Instance.parseManager.onFriendsDataUpdated.AddListener(OnFriendsDataUpdated);

        UpdateTopListScrollContentSize();

        UpdateView();
    }

    void OnDisable()
    {
        // At shutdown the Toolbox may already be gone, so unsubscribing is skipped rather than
        // dereferencing a null instance.
        if (HMSingleton<Toolbox>.Instance != null)
        {
            HMSingleton<Toolbox>.Instance.facebookManager.onLogin -= OnFBLoggedIn;

            HMSingleton<Toolbox>.Instance.parseManager.onFriendsDataUpdated.RemoveListener(OnFriendsDataUpdated);
        }
    }
    #endregion

    #region Privates
    void OnDestroy()
    {
        // The special-screen close is reported only while the parent is still active, and not once
        // the Toolbox is gone at shutdown.
        if (transform.parent.gameObject.activeSelf && HMSingleton<Toolbox>.Instance != null)
        {
            HMSingleton<Toolbox>.Instance.statePersister.SpecialScreenClosed();
        }
    }
    #endregion

    #region Public Functions

    /// <summary>
    /// Updating texts on screen with all localized variables (we should do this only when we came to shop)
    /// </summary>
    private void UpdateLocalizationParametersAndButtons()
    {
        // For a bonus of 5, this builds "+5 " followed by whatever HintsStringForNumber returns
        // for 5.
        fbHintsText.text = "+" + HMSingleton<Toolbox>.Instance.statePersister.FBLoginBonusHints.ToString() + " " + WWConstants.HintsStringForNumber(HMSingleton<Toolbox>.Instance.statePersister.FBLoginBonusHints);

        // The red line is shown only when Facebook login has not been achieved and the show-stars
        // flag is set.
        fbConnectButtonRedLine.SetActive(!HMSingleton<Toolbox>.Instance.statePersister.FBLoginAchieved && HMSingleton<Toolbox>.Instance.statePersister.FBLoginShowStars);
    }

    public void OnFriendsDataUpdated()
    {
        UpdateTopList();
    }
    #endregion

    #region Play Button
    /// <summary>
    /// Exit back to main or special
    /// </summary>
    public void BackButtonPressed()
    {
        HMSingleton<Toolbox>.Instance.soundManager.PlayButtonSound();

        GetComponent<Animator>()
            .SetBool("Disappear", true);
        // The 0.3 second delay lets the Disappear animation play before ExitNow destroys the
        // object. Invoke finds the method by its name string, so renaming ExitNow breaks this
        // without a compile error.
        Invoke("ExitNow", 0.3f);
    }

    public void FbConnectButtonPressed()
    {
        HMSingleton<Toolbox>.Instance.soundManager.PlayButtonSound();

        HMSingleton<Toolbox>.Instance.facebookManager.Login();
    }

    public void InviteMoreFriendsButtonPressed()
    {
        HMSingleton<Toolbox>.Instance.soundManager.PlayButtonSound();

        HMSingleton<Toolbox>.Instance.facebookManager.InviteFriends();
    }

    private void UpdateTopList()
    {
        // Each entry is a dictionary read by the keys "name", "picurl" and "id", with an optional
        // "score". A null list leaves the current view untouched.
        List<Dictionary<string, object>> friends = HMSingleton<Toolbox>.Instance.parseManager.fbFriends;

        if (friends != null)
        {
            // Clear out old data
            foreach (Transform childTransform in scrollContentTopList.transform)
            {
                // Destroy takes effect at the end of the frame, so the old rows briefly coexist
                // with the new ones added below.
                Destroy(childTransform.gameObject);
            }

            // Leader slots without a friend are hidden, so they keep no earlier list's names.
            for (int i = 0; i < leaders.Length; i++)
            {
                // With 2 friends and 3 slots, slots 0 and 1 are shown and slot 2 is hidden.
                leaders[i].SetActive(i < friends.Count);
            }

            if (friends.Count > 0)
            {
                //first 3 items
                for (int i = 0; i < friends.Count && i < 3; i++)
                {
                    leaderNames[i].text = friends[i]["name"] as string;
                    leaderUserpics[i].LoadImage(friends[i]["picurl"] as string, friends[i]["id"] as string, true); //true cache image
                    if (friends[i].ContainsKey("score"))
                    {
                        leaderScore[i].text = friends[i]["score"].ToString();
                    }
                    else
                    {
                        leaderScore[i].text = string.Empty;
                    }
                }

                //later items
                for (int i = 3; i < friends.Count; i++)
                {
                    GameObject newObject = Instantiate(scrollTopListUserPrefab);
                    ScrollFBUserController fbUserObject = newObject.GetComponent<ScrollFBUserController>();

                    string friendID = friends[i]["id"] as string;
                    // Flags the row whose ID matches the logged-in user.
                    bool isYou = friendID == HMSingleton<Toolbox>.Instance.facebookManager.UserID;
                    int score = 0;
                    if (friends[i].ContainsKey("score"))
                    {
                        // This is an unboxing cast, so the stored score must be a boxed int. A
                        // friend without a score shows 0 here, while the leader slots show an
                        // empty text instead.
                        score = (int)friends[i]["score"];
                    }
                    fbUserObject.Setup(friends[i]["picurl"] as string, friends[i]["id"] as string, score, i + 1, isYou);

                    // Add object to scroller
                    newObject.transform.SetParent(scrollContentTopList.transform, false);
                }
            }

            // The content width is recomputed after each rebuild of the rows.
            UpdateTopListScrollContentSize();
        }
    }
    #endregion

    #region FB Events
    /// <summary>
    /// The firstTime flag is not used, so every login simply refreshes the view.
    /// </summary>
    public void OnFBLoggedIn(bool firstTime)
    {
        UpdateView();
    }

    private void UpdateView()
    {
        // When logged out, only the connect panel is shown and the list is not rebuilt.
        if (!HMSingleton<Toolbox>.Instance.facebookManager.UserLoggedIn)
        {
            SetConnectView();
        }
        else
        {
            SetTopListView();

            UpdateTopList();
        }
    }

    #endregion

    #region ANIMATION END FUNCTIONS

    /// <summary>
    /// Called when animation done, destroy this GameObject.
    /// </summary>
    private void ExitNow()
    {
        Destroy(gameObject);
    }

    #endregion

    #region COROUTINES
    private void UpdateTopListScrollContentSize()
    {
        //обновление только на след фрейм
        StartCoroutine(UpdateTopListScrollCountRoutine());
    }

    private IEnumerator UpdateTopListScrollCountRoutine()
    {
        // Waits one frame so that the text updates have finished before any sizes are read.
        yield return null; //ждем кадр пока завершится refresh на Текст

        // The width is taken from the root object's RectTransform, so the content spans the whole
        // canvas.
        var size = transform.root.GetComponent<RectTransform>().rect.width;

        scrollContentTopList.GetComponent<LayoutElement>().minWidth = size;
        var sizeDelta = scrollContentTopList.GetComponent<RectTransform>().sizeDelta;
        sizeDelta.x = size;
        scrollContentTopList.GetComponent<RectTransform>().sizeDelta = sizeDelta;

        // After a second frame, the layouts are rebuilt from the inside out: the content first,
        // then its parent, then this object, so each level sees its child's new size.
        yield return null;
        LayoutRebuilder.ForceRebuildLayoutImmediate(scrollContentTopList.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(scrollContentTopList.GetComponent<RectTransform>().parent.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());

    }
    #endregion
    #region TopListButton
    /// <summary>
    /// SetTopListView and SetConnectView always leave exactly one of the two panels active.
    /// </summary>
    private void SetTopListView()
    {
        _connectCanvas.SetActive(false);
        _topListCanvas.SetActive(true);
    }

    private void SetConnectView()
    {
        _connectCanvas.SetActive(true);
        _topListCanvas.SetActive(false);
    }
    #endregion
}
