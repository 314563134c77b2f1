/*
 * Keeps a persistent Parse client for the game. It logs the player in with a device-keyed account
 * or with Facebook, keeps a server-side progress object linked to the user, pushes score,
 * opened-pack stats and purchase records, and pulls per-page player counts and friends' scores.
 * Public methods mostly check private flags and start coroutines. Each coroutine polls a Parse
 * task, waits the persister's ConnectTimeout and retries on failure, and clears its busy flag on
 * success. Start restores cached page counts and friends' progress so the UI has data before the
 * server answers. Facebook login then fetches or creates the progress object, reconciles the score
 * and refreshes page counts and friends, with results announced through the UnityEvents.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;
using Parse;
using UnityEngine.Events;
using SecPlayerPrefs;

public class ParseManager : MonoBehaviour 
{

    /// <summary>
    /// Column names on the Parse user and purchase records; every read and write goes through these
    /// constants, so changing one points the code at a different server column.
    /// </summary>
    private const string kFBIDParseKey = "FBID";
    private const string kFBUserNameParseKey = "FBUserName";
    private const string kPushTokenParseKey = "PushToken";
    private const string kHintsNumberParseKey = "HintsNumber";
    private const string kOneSignalUserIDParseKey = "OneSignalUserID";
    private const string kLevelPackParseKey = "LevelPack";
    private const string kLevelParseKey = "Level";
    private const string kOpenedLevelPackParseKey = "OpenedLevelPack";
    private const string kScoreParseKey = "Score";
    private const string kIfvParseKey = "Ifv";
    private const string kDeviceParseKey = "Device";
    private const string kPayStateParseKey = "UserPayState";
    private const string kPurchasesParseKey = "Purchases";

    /// <summary>
    /// Values stored under kPayStateParseKey; RegisterPurchase keeps Subscription and Pirate once
    /// set and turns any other value into Paying.
    /// </summary>
    private const string kPayStateSubscription = "Subscription";
    private const string kPayStatePaying = "Paying";
    private const string kPayStateNotPaying = "NotPaying";
    private const string kPayStatePirate = "Pirate";
    
    public const string kParseFBFriendsInfoUpdated = "ParseFBFriendsInfoUpdated";
    /// <summary>
    /// Local storage keys: page counts go through PlayerPrefsX, while the friends cache and the
    /// anonymous password go through SecurePlayerPrefs.
    /// </summary>
    private const string kParseUsersOnPagesCacheKey = "ParseUsersOnPagesCache";
    private const string kParseFriendsDataCacheKey = "ParseFriendsDataCache";
    private const string kAnonUserPasswordKey = "AnonUserPassword";
    
    /// <summary>
    /// Set to ParseUser.CurrentUser.ObjectId after each successful anonymous or Facebook login;
    /// stays empty until then.
    /// </summary>
    public string userId = string.Empty;
    /// <summary>
    /// Used both as the Parse class of the progress object and as the user field that points to it,
    /// so the same string must hold for both.
    /// </summary>
    public string progressClassName = "FBProgress";

    /// <summary>
    /// Created empty in Start; this class only allocates it.
    /// </summary>
    public Dictionary<string, byte[]> userPicCache;
    
    [HideInInspector]
    public List<Dictionary<string, object>> fbFriends;
    [HideInInspector]
    public string oneSignalUserID;
    [HideInInspector]
    public string oneSignalPushToken;
    
    public bool anonLoginAtStart = false;
    
    [HideInInspector]
    public ParseObject progressObject;
    
    [HeaderAttribute("Notify update")]
    public UnityEvent onProgressObjectUpdated;  
    public UnityEvent onPageNumberUpdated;
    public UnityEvent onFriendsDataUpdated;
    public UnityEvent onScoreUpdated;

    /// <summary>
    /// At most one of these normally ends up true: a Facebook login logs the anonymous user out and
    /// clears _loggedAsAnon first.
    /// </summary>
    private bool _loggedAsFB = false;
    private bool _loggedAsAnon = false;
    
    /// <summary>
    /// Busy flags that keep a second copy of the matching coroutine from starting while one is
    /// running.
    /// </summary>
    private bool _savingProgress = false;
    private bool _updatingPageNumbers = false;
    private bool _fetchingProgress = false;
    private bool _fetchingConfig = false;
    private bool _updatingFriendsData = false;
    private bool _updatingStatData = false;
    /// <summary>
    /// Keeps LoginWithFacebookUserRoutine looping and makes LoginAsAnonUserRoutine stop its retry
    /// loop once a Facebook login has begun.
    /// </summary>
    private bool _tryingToLoginWithFB = false;

    /// <summary>
    /// The player's own Facebook id, used to find and skip their own entry in fbFriends.
    /// </summary>
    private string _fbID = "";
    private string _fbUserName = "";

    public bool LoggedAsFB { get => _loggedAsFB; }
    public bool LoggedAsAnon { get => _loggedAsAnon; }
    public bool GotProgress { get => _gotProgress; }

    private bool _gotProgress = false;
    /// <summary>
    /// Index is the server page number minus one; see UpdatePagePeopleCounters.
    /// </summary>
    private int[] _playersByPage;

    private bool _gotConfing = false;
    /// <summary>
    /// Lets SavePurchaseObjectToUser delay when another purchase save is still running.
    /// </summary>
    private bool _savingPurchaseObject = false;

    /// <summary>
    /// Results of the last successful friends query and progress fetch; both stay null until then,
    /// and UpdateProgressToFBFriends falls back to the local cache while either is null.
    /// </summary>
    private IEnumerable<ParseObject> _progressObjectsCache;
    private IEnumerable<ParseUser> _fbRegisteredUsersCache;

    /// <summary>
    /// Filled in Start from stored JSON or created empty, so after Start it is not null and its
    /// Count can be read directly.
    /// </summary>
    private List<FriendProgressData> _friendsProgressDataCahe;
    
    // Class FriendProgressData for saving to Local persistent data
    [Serializable]
    private class FriendProgressData
    {
        /// <summary>
        /// id holds a friend's Facebook id and score their total score, as read from the user
        /// record.
        /// </summary>
        public string id;
        public int score;
        /// <summary>
        /// One field per language, each named language code plus "lolp"; both writer and reader
        /// reach them by reflection with that name, so every code from WWConstants must have a
        /// field here, or GetField returns null and the call throws.
        /// </summary>
        public int enlolp;
        public int rulolp;
        public int belolp;
        public int eslolp;
        public int itlolp;
        public int ptlolp;
        public int delolp;
        public int frlolp;
    }

    /// <summary>
    /// JsonUtility only serializes an object at the top level, so the cache array is wrapped in the
    /// arr field.
    /// </summary>
    [Serializable]
    // Wrapper class for saving to Local persistent data
    private class  FriendsProgressContainer
    {
        public FriendProgressData[] arr;
    }
    
    /// <summary>
    /// DontDestroyOnLoad keeps this object and its running coroutines alive across scene loads;
    /// registering in Toolbox is how other code reaches it.
    /// </summary>
    private void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
        Toolbox.Instance.parseManager = this;
    }


    private void Start()
    {
        // The coroutine runs until its first yield right here, so the login request is already
        // sent before the caches below load.
        if (anonLoginAtStart)
            LoginAsAnonUser();

        // Integer division, six packs per page: 20 downloaded packs give 3 pages, and 5 packs give
        // 0.
        int localNumOfPages = Toolbox.Instance.statePersister.NumberOfAllDownloadedLevelPacks / 6;
        // Restores the counts saved by UpdatePagePeopleCounters so GetNumberOfPlayersOnPage
        // answers before the server does.
        _playersByPage = PlayerPrefsX.GetIntArray(kParseUsersOnPagesCacheKey, 0, localNumOfPages);
        
        userPicCache = new Dictionary<string, byte[]>();
        
        // Must run before any call that reads _friendsProgressDataCahe.Count.
        LoadFriendsDataFromCache();
    }

    /// <summary>
    /// Marks the current user as Pirate; the save is not awaited and its result is not checked.
    /// </summary>
    public void RegisterPirate()
    {
        ParseUser user = ParseUser.CurrentUser;
        if (user != null)
        {
            user[kPayStateParseKey] = kPayStatePirate;
            user.SaveAsync();
        }
    }

    /// <summary>
    /// Only resets local state and does not log out of Parse; clearing _tryingToLoginWithFB ends
    /// LoginWithFacebookUserRoutine's retry loop at its next check.
    /// </summary>
    public void DisconnectFacebook()
    {
        _gotProgress = false;
        _loggedAsFB = false;
        _tryingToLoginWithFB = false;
        progressObject = null;
        if (fbFriends != null)
            fbFriends.Clear();
    }
    
    
    /// <summary>
    /// The zeroed score and opened pack are not saved here; CreateNewParseObjectCorutine deletes
    /// the old progress object, links a fresh empty one and saves the user with these fields.
    /// </summary>
    public void DeleteFBProgressOnServer()
    {
        if (this.LoggedAsFB && GotProgress)
        {
            var user = ParseUser.CurrentUser;
            user[kScoreParseKey] = 0;
            user[kOpenedLevelPackParseKey] = 0;
            MyDebug.LogGreen("PM: Trying to delete user score on server");
            StartCoroutine(CreateNewParseObjectCorutine(user));
        }
        else
        {
            MyDebug.LogGreen("PM: Can't delete progress on the server, not logged or no progress object");
        }
    }
    
    /// <summary>
    /// Needs either login kind; the coroutine deletes the progress object before the user.
    /// </summary>
    public void DeleteAllDataOnServer()
    {
        if (this.LoggedAsFB || this.LoggedAsAnon)
        {
            this.StartCoroutine(DeleteOnDataOnServerCorutine());
        }
        else
        {
            MyDebug.LogGreen("PM: Can't delete progress on the server, not logged or no progress object");
        }
    }
    
    /// <summary>
    /// Order matters: the player's own entry gets the local score before the list is sorted.
    /// </summary>
    public void UpdatePlayerInfoAndSort()
    {
        UpdatePlayerInfoInFBFriends();
        SortFBFriendsByScore();
    }
    
    /// <summary>
    /// The anonymous logout is not awaited, and the cached friend data fills the cards before the
    /// Facebook login answers.
    /// </summary>
    public void LoginWithFacebookUser(string fbID, string accessToken, string userName = "")
    {
        
        _fbUserName = userName;

        if (this.LoggedAsAnon)
        {
            MyDebug.LogGreen("PM: Already logged as Anonymous user - logging out");
            ParseUser.LogOutAsync();
            _loggedAsAnon = false;
        }
        

        this.TryToUpdateFBFriendsFromCache();
        
        this._fbID = fbID;
        // Set before the coroutine starts so its loop condition holds and any running anonymous
        // login loop stops.
        this._tryingToLoginWithFB = true;
        StartCoroutine(LoginWithFacebookUserRoutine(fbID, accessToken));
    }

    /// <summary>
    /// Returns true only when a save check actually started: Facebook login, progress present, and
    /// no save or fetch in progress.
    /// </summary>
    public bool SaveGameProgressToServer()
    {
        if (!_savingProgress && LoggedAsFB && GotProgress && !_fetchingProgress)
        {
            MyDebug.LogGreen("PM: Saving progress to server if needed");
            StartCoroutine(SaveAllProgressesToServerIfNeeded());
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only raises the server score: with 120 on the server, 100 changes nothing and 150 is saved
    /// without awaiting.
    /// </summary>
    public void UpdateScoreOnServer(int newScore)
    {
        if (LoggedAsFB)
        {
            ParseUser user = ParseUser.CurrentUser;
            var serverScore = user.Get<int>(kScoreParseKey);
            if (newScore > serverScore && user.IsAuthenticated)
            {
                user[kScoreParseKey] = newScore;
                user.SaveAsync();
                MyDebug.LogGreen("PM: Server score updated");
            }
        }
    }

    public void LoginAsAnonUser()
    {
        MyDebug.LogGreen("PM: Trying to login anonymously");
        StartCoroutine(LoginAsAnonUserRoutine());
    }

    /// <summary>
    /// The friends list must be loaded before the call, and the flag is set here so a second call
    /// is refused until the routine finishes.
    /// </summary>
    public void UpdateFBFriendsPositionsAndScoreFromServer()
    {
        if (_updatingFriendsData || fbFriends == null || fbFriends.Count == 0)
        {
            MyDebug.LogGreen("PM: Can't load friends score - no friends loaded");
            return;
        }

        if (!_loggedAsFB)
        {
            MyDebug.LogGreen("PM: Can't load friends score - not logged via FB");
            return;
        }

        _updatingFriendsData = true;
        StartCoroutine(UpdateFBFriendsPositionsAndScoreRoutine());
    }

    /// <summary>
    /// Needs either login kind; a call while the counters are updating does nothing.
    /// </summary>
    public void StartUpdatePlayersByPageFor()
    {
        if (_loggedAsAnon || _loggedAsFB)
        {
            if (!_updatingPageNumbers)
            {
                _updatingPageNumbers = true;
                StartCoroutine(UpdatePagePeopleCounters());
            }
        }
    }

    /// <summary>
    /// Any page outside the array, or no array, gives 0 instead of throwing.
    /// </summary>
    public int GetNumberOfPlayersOnPage(int page)
    {
        if (_playersByPage == null || _playersByPage.Length <= page || page < 0)
            return 0;
        
        return _playersByPage[page];
    }

    /// <summary>
    /// Pay state rules: an existing Subscription or Pirate value is kept and any other becomes
    /// Paying; with no value, a weekly subscription product id gives Subscription, anything else
    /// Paying. The user change is saved later in SavePurchaseObjectToUser.
    /// </summary>
    public void RegisterPurchase(float sum, string code, string inappid, int levelPack, int level, int checkStrength, int hintsBeforeBuy, int sessionCounter, string originTrId)
    {
        ParseUser user = ParseUser.CurrentUser;
        if (user != null)
        {
            string version = Application.version;
            if (user.ContainsKey(kPayStateParseKey))
            {
                if (!string.Equals(user.Get<string>(kPayStateParseKey), kPayStateSubscription) 
                    && !string.Equals(user.Get<string>(kPayStateParseKey), kPayStatePirate))
                {
                    user[kPayStateParseKey] = kPayStatePaying;
                }
            }
            else
            {
                if (inappid.Contains("com.ralnolor.uas.iap.subscr.week"))
                {
                    user[kPayStateParseKey] = kPayStateSubscription;
                }
                else
                {
                    user[kPayStateParseKey] = kPayStatePaying;
                }
            }
            
            // The purchase record stores the user's ObjectId as a string, while the user stores a
            // pointer list to the records.
            ParseObject purchaseObject = new ParseObject(kPurchasesParseKey);
            purchaseObject["sum"] = sum;
            purchaseObject["currency"] = code;
            purchaseObject["inappid"] = inappid;
            purchaseObject["levelpack"] = levelPack;
            purchaseObject["level"] = level;
            purchaseObject["discountstate"] = Toolbox.Instance.specialOfferManager.GetCurectDiscountState();
            purchaseObject["OS"] = SystemInfo.operatingSystem;
            purchaseObject["user"] = user.ObjectId;
            purchaseObject["localdate"] = DateTime.Now;
            purchaseObject["checklevel"] = checkStrength;
            purchaseObject["hints"] = hintsBeforeBuy;
            purchaseObject["ver"] = version;
            purchaseObject["session"] = sessionCounter;
            purchaseObject["transactionId"] = originTrId;
            StartCoroutine(SavePurchaseObjectToUser(user, purchaseObject));
        }
    }

    /// <summary>
    /// Returns empty when neither login flag is set, even if Parse still holds a current user.
    /// </summary>
    public string GetParseUserId()
    {
        if (_loggedAsAnon || _loggedAsFB)
        {
            var user = ParseUser.CurrentUser;
            return user.ObjectId;
        }

        return string.Empty;
    }
    
    #region Coroutines

    /// <summary>
    /// The progress object goes first, since the user record points to it; neither deletion result
    /// is checked, and the logout is not awaited.
    /// </summary>
    IEnumerator DeleteOnDataOnServerCorutine()
    {
        MyDebug.LogGreen($"PM: Removing all data on server");
        if (progressObject != null)
        {
            var prObjDeletion = progressObject.DeleteAsync();
            yield return new WaitUntil(() => prObjDeletion.IsCompleted);
            MyDebug.LogGreen($"PM: progress removed");
        }
        
        ParseUser user = ParseUser.CurrentUser;
        
        if (user != null)
        {
            var userDeletion = user.DeleteAsync();
            yield return new WaitUntil(() => userDeletion.IsCompleted);
            MyDebug.LogGreen($"PM: User removed");
            ParseUser.LogOutAsync();
        }
    }
    
    /// <summary>
    /// Nothing is sent when progressObject holds no unsaved changes.
    /// </summary>
    IEnumerator SaveAllProgressesToServerIfNeeded()
    {
        if (this.progressObject.IsDirty)
        {
            yield return StartCoroutine(SaveProgressObjectToServerRoutine());
        }
    }

    /// <summary>
    /// Needs both a loaded friends list and non-empty cached data, else the cards keep their
    /// current values.
    /// </summary>
    private void TryToUpdateFBFriendsFromCache()
    {
        if (fbFriends != null && fbFriends.Count > 0 && _friendsProgressDataCahe.Count > 0)
        {
            MyDebug.LogGreen("PM: Temporary updating fbfriends from cache");
            UpdateProgressToFBFriends();
            NotifyFriendsDataUpdated();
        }
    }

    /// <summary>
    /// With no stored JSON the cache starts as an empty list.
    /// </summary>
    private void LoadFriendsDataFromCache()
    {
        if (SecurePlayerPrefs.HasKey(kParseFriendsDataCacheKey))
        {
            string savedParseDataCacheJson = SecurePlayerPrefs.GetString(kParseFriendsDataCacheKey);
            var container = JsonUtility.FromJson<FriendsProgressContainer>(savedParseDataCacheJson);
            
            _friendsProgressDataCahe = container.arr.ToList();
        }
        else
        {
            _friendsProgressDataCahe = new List<FriendProgressData>();
        }
    }

    /// <summary>
    /// Rebuilds the cache from the last server results: only users whose progress object came back
    /// from the fetch are stored, with the last opened pack of every language.
    /// </summary>
    private void SaveFrindsDataToChache()
    {
        _friendsProgressDataCahe.Clear();

        foreach (var userToSave in _fbRegisteredUsersCache)
        {
            string userFaceBookId = userToSave.Get<string>(kFBIDParseKey);
            int userScore = userToSave.Get<int>(kScoreParseKey);

            FriendProgressData frienInfoToSave = new FriendProgressData()
            {
                id = userFaceBookId,
                score = userScore
            };
            
            // A user without a progress pointer matches no fetched object, so it is left out like
            // the fetch routine left it out.
            var progressObjectId = userToSave.ContainsKey(progressClassName) ? userToSave.Get<ParseObject>(progressClassName).ObjectId : null;
                
            foreach (var progObject in _progressObjectsCache)
            {
                if (progObject.ObjectId == progressObjectId)
                {
                    // For each language, reads the field named language code plus
                    // kLastOpenedLevelPackPrefsKey; a missing field counts as 0.
                    for (int langInd = 0; langInd < Enum.GetValues(typeof(WWConstants.Languages)).Length; langInd++)
                    {
                        string lang = WWConstants.GetLangCodeByIndex(langInd);
                        var fullHeyName = lang + Toolbox.Instance.statePersister.kLastOpenedLevelPackPrefsKey;
                        int lolp;
                        if (!progObject.TryGetValue<int>(fullHeyName, out lolp))
                        {
                            lolp = 0;
                        }
                        frienInfoToSave.GetType().GetField(lang+ "lolp").SetValue(frienInfoToSave, lolp);
                    }
                    
                    _friendsProgressDataCahe.Add(frienInfoToSave);
                }
            }
        }

        // Overwrites the whole stored cache; friends not in this result are dropped.
        var json = JsonUtility.ToJson(new FriendsProgressContainer() {arr = _friendsProgressDataCahe.ToArray()});

        SecurePlayerPrefs.SetString(kParseFriendsDataCacheKey, json);
    }
    
    /// <summary>
    /// If another purchase save is running, waits one ConnectTimeout and then goes ahead whether or
    /// not it has finished.
    /// </summary>
    IEnumerator SavePurchaseObjectToUser(ParseUser user, ParseObject purchaseObject)
    {
        if (_savingPurchaseObject)
        {
            yield return new WaitForSeconds(Toolbox.Instance.statePersister.ConnectTimeout);
        }
        
        _savingPurchaseObject = true;
        
        // The purchase record is saved first so it exists on the server before the user's
        // Purchases list points to it.
        var pObjSaveTask = purchaseObject.SaveAsync();
        yield return new WaitUntil(() => pObjSaveTask.IsCompleted);
        
        _savingPurchaseObject = false;

        if (!pObjSaveTask.IsFaulted)
        {
            MyDebug.LogGreen("PM: Purchase object saved " + purchaseObject.ObjectId);
            user.AddToList(kPurchasesParseKey, purchaseObject);
            var userWithPurchaseSaved = user.SaveAsync();
            yield return new WaitUntil(() => userWithPurchaseSaved.IsCompleted);

            if (!userWithPurchaseSaved.IsFaulted)
            {
                MyDebug.LogGreen("PM: User with purchase saved");
            }
            else
            {
                MyDebug.LogGreen("PM: User with purchase save error");
            }
        }
        else
        {
            MyDebug.LogGreen("PM: Purchase object not saved " + pObjSaveTask.Exception.InnerExceptions[0].Message);
        }
    }
    
    /// <summary>
    /// Retries the whole query after each failure until one succeeds.
    /// </summary>
    IEnumerator UpdatePagePeopleCounters()
    {
        int localNumOfPages = Toolbox.Instance.statePersister.NumberOfAllDownloadedLevelPacks / 6;

        bool numbersUpdateComplited = false;

        while (!numbersUpdateComplited)
        {
            var query = ParseObject.GetQuery("UsersOnPages").FindAsync();
            yield return new WaitWhile(() => !query.IsCompleted);
            // Cleared after the first answer, success or failure.
            _updatingPageNumbers = false;
            
            if (!query.IsFaulted)
            {
                MyDebug.LogGreen("PM: Page numbers loaded");
                numbersUpdateComplited = true;

                foreach (var item in query.Result)
                {
                    if (item.ContainsKey("page") && item.ContainsKey("numberofusers"))
                    {
                        int page = Mathf.Clamp(item.Get<int>("page"), 0, localNumOfPages);
                        // Server pages are one-based. With localNumOfPages = 3, pages 1, 2 and 3
                        // map to indexes 0, 1 and 2, while a clamped page of 0 becomes -1 and is
                        // skipped.
                        page -= 1;
                        int usersOnPage = item.Get<int>("numberofusers");

                        if (page >= 0)
                            _playersByPage[page] = usersOnPage;
                    }
                }

                // Listeners are told first; then the counts are stored for the next launch.
                NotifyPageNumbersUpdated();
                PlayerPrefsX.SetIntArray(kParseUsersOnPagesCacheKey, _playersByPage);
            }
            else
            {
                MyDebug.LogGreen("PM: Error loading players numbers table");
                yield return new WaitForSeconds(Toolbox.Instance.statePersister.ConnectTimeout);
            }
        }

    }

    /// <summary>
    /// The player's own entry is refreshed from local state first, then users whose FBID is in the
    /// friends' ids are queried and their progress objects fetched. Both steps retry until they
    /// succeed.
    /// </summary>
    IEnumerator UpdateFBFriendsPositionsAndScoreRoutine()
    {
        var ids = GetFBIds();
        
        this.UpdatePlayerInfoInFBFriends();
        
        if (ids != null)
        {
            // _updatingFriendsData is cleared only after a successful query, so a failed query
            // loops back here.
            while (_updatingFriendsData)
            {
                var searchTask = ParseUser.Query.WhereContainedIn(kFBIDParseKey, ids).FindAsync();
                yield return new WaitWhile(() => !searchTask.IsCompleted);
                
                if (!searchTask.IsFaulted)
                {
                    MyDebug.LogGreen("PM: Success quering users");
                    _fbRegisteredUsersCache = searchTask.Result;

                    List<ParseObject> objectsToFetch = new List<ParseObject>();

                    foreach (var user in _fbRegisteredUsersCache)
                    {
                        ParseObject prObject;
                        if (user.TryGetValue<ParseObject>(progressClassName, out prObject))
                        {
                            objectsToFetch.Add(prObject);
                        }
                    }
                    
                    // When no matched user has a progress pointer, only the user cache is
                    // refreshed and no update is announced.
                    if (objectsToFetch.Count > 0)
                    {
                        bool fetchingUsersProgressObjects = true;
                        
                        while (fetchingUsersProgressObjects)
                        {
                            var allObjFetchTask = ParseObject.FetchAllAsync<ParseObject>(objectsToFetch);
                            yield return new WaitUntil(() => allObjFetchTask.IsCompleted);
                            
                            if (!allObjFetchTask.IsFaulted)
                            {
                                _progressObjectsCache = allObjFetchTask.Result;
                                
                                fetchingUsersProgressObjects = false;

                                this.UpdateProgressToFBFriends();
                                SaveFrindsDataToChache();
                                NotifyFriendsDataUpdated();
                            }
                            else
                            {
                                MyDebug.LogGreen("PM: Error fetching friends progress objects, will retry in 10 seconds");
                                yield return new WaitForSeconds(Toolbox.Instance.statePersister.ConnectTimeout);
                            }
                        }
                    }

                    _updatingFriendsData = false;
                }
                else
                {
                    MyDebug.LogGreen("PM: Failed quering friends data, will retry in 10 seconds");
                    yield return new WaitForSeconds(Toolbox.Instance.statePersister.ConnectTimeout);
                }
            }
           
        }
        else
        {
            // No friend ids: the busy flag is cleared so a later call can start again.
            _updatingFriendsData = false;
            yield return null;
        }
    }
 

    /// <summary>
    /// The player's own card shows local values, since the server copy may be behind.
    /// </summary>
    private void UpdatePlayerInfoInFBFriends()
    {
        StatePersister sp = Toolbox.Instance.statePersister;
        
        if (this.fbFriends != null)
        {
            for (int i = 0; i < fbFriends.Count; i++)
            {
                if (object.Equals(fbFriends[i]["id"], _fbID))
                {
                    fbFriends[i]["score"] = sp.AllScore;
                    fbFriends[i]["lolp"] = sp.LastOpenedLevelPack;
                }
            }
        }
    }

    /// <summary>
    /// Fills friends' "score" and "lolp" from the fetched server data when both caches exist,
    /// otherwise from the stored cache, then sorts. Both paths read only the current language.
    /// </summary>
    public void UpdateProgressToFBFriends()
    {
        StatePersister sp = Toolbox.Instance.statePersister;
        
        if (this._fbRegisteredUsersCache == null || this._progressObjectsCache == null)
        {
            if (_friendsProgressDataCahe.Count == 0)
            {
                MyDebug.LogGreen("PM: Cant update progress in friends cards - no friends data");
                return;
            }
            
            // try to get data from local storage and update it
            if (fbFriends != null)
            {
                MyDebug.LogGreen("PM: Updating progress in friends cards from CACHE data");
                for (int i = 0; i < fbFriends.Count; i++)
                {
                    var friend = fbFriends[i];
                    var id = (string)friend["id"];
                    
                    for (int j = 0; j < _friendsProgressDataCahe.Count; j++)
                    {
                        if (_friendsProgressDataCahe[j].id == id)
                        {
                            // Reads the cached field named current language plus "lolp", e.g.
                            // "enlolp" when LanguageStr is "en".
                            string lang = sp.LanguageStr;
                            string langgedLolp = lang + "lolp";
                            int lolp = (int)_friendsProgressDataCahe[j].GetType().GetField(langgedLolp).GetValue(_friendsProgressDataCahe[j]);
                            friend["lolp"] = lolp;
                            friend["score"] = _friendsProgressDataCahe[j].score;
                            break;
                        }
                    } 
                }
            }
        }
        else
        {
            MyDebug.LogGreen("PM: Updating progress in friends cards from REAL data");
            
            foreach (var user in _fbRegisteredUsersCache)
            {
                string userFaceBookId = user.Get<string>(kFBIDParseKey);
                int userScore = user.Get<int>(kScoreParseKey);
                
                var progressObjectId = user.ContainsKey(progressClassName) ? user.Get<ParseObject>(progressClassName).ObjectId : null;
                    
                foreach (var progObject in _progressObjectsCache)
                {
                    if (progObject.ObjectId == progressObjectId)
                    {
                        int userOpenedLevelPack;
                        string fullHeyName = sp.LanguageStr + sp.kLastOpenedLevelPackPrefsKey;
                        if (!progObject.TryGetValue<int>(fullHeyName, out userOpenedLevelPack))
                        {
                            userOpenedLevelPack = 0;
                        }
                        
                        foreach (Dictionary<string, object> dict in fbFriends)
                        {
                            // The player's own entry is skipped so the local values set by
                            // UpdatePlayerInfoInFBFriends stay.
                            if (dict["id"] as string == userFaceBookId && userFaceBookId != _fbID)
                            {
                                dict["score"] = userScore;
                                dict["lolp"] = userOpenedLevelPack;
                                break;
                            }
                            
                            // Entries passed before the match get 0 defaults so the sort can
                            // compare them.
                            if (!dict.ContainsKey("score"))
                            {
                                dict["score"] = 0;
                            }
                            
                            if (!dict.ContainsKey("lolp"))
                            {
                                dict["lolp"] = 0;
                            }
                        }

                        break;
                    }
                }
            }
        }
        
        if (fbFriends != null)
            MyDebug.LogGreen("PM: Facebook freinds: " + this.fbFriends.Count);
        
        this.SortFBFriendsByScore();
    }

    /// <summary>
    /// Bubble sort, highest score first; a pair where either entry lacks "score" is not swapped.
    /// Scores [5, 9, 7] become [9, 5, 7] on the first pass and [9, 7, 5] on the second, and equal
    /// scores keep their order.
    /// </summary>
    private void SortFBFriendsByScore()
    {
        if (fbFriends == null)
            return;
        
        int n = fbFriends.Count;

        for (int i = 0; i < n; ++i)
        {
            for (int j = (n-1); j > i; --j)
            {
                if (!fbFriends[j].ContainsKey("score") || !fbFriends[j-1].ContainsKey("score"))
                    continue;

                if ((int)fbFriends[j]["score"] > (int)fbFriends[j-1]["score"])
                {
                    Dictionary<string, object> toBeSwapped = fbFriends[j];
                    fbFriends[j] = fbFriends[j-1];
                    fbFriends[j-1] = toBeSwapped;
                }
            }
        }
    }

    /// <summary>
    /// Loops until either login succeeds or a Facebook login starts; then pushes stats and, if
    /// logged in anonymously, page counts.
    /// </summary>
    IEnumerator LoginAsAnonUserRoutine()
    {
        while (!_loggedAsAnon && !_loggedAsFB && !_tryingToLoginWithFB)
        {
            MyDebug.LogGreen("PM: Starting login async task");
            
            // The account is keyed to the device identifier with a password made for this install.
            // On the first run the login fails, and the else branch signs the user up and then logs
            // in again.
            var loginTask = ParseUser.LogInAsync(GetAnonUserName(), GetAnonUserPassword());
            
            while(!loginTask.IsCompleted)
            {
                yield return null;
            }

           
            MyDebug.LogGreen("PM: Ended login async task");
            
            // On a failed login, the else branch signs up with the same name and password, and a
            // failed sign-up is logged before the timed retry.
            if (loginTask != null && !loginTask.IsFaulted)
            {
                MyDebug.LogGreen("PM: Logged as Anonymous user");
                _loggedAsAnon = true;
                userId = ParseUser.CurrentUser.ObjectId;
            }
            else
            {
                MyDebug.LogGreen("PM: Canonnot login with Anonymous user, trying SignUp");

                var user = new ParseUser
                {
                    Username = GetAnonUserName(),
                    Password = GetAnonUserPassword()
                };

                var signUpTask = user.SignUpAsync();
                while(!signUpTask.IsCompleted)
                {
                    yield return null;
                }

                if (!signUpTask.IsFaulted)
                {
                    MyDebug.LogGreen("PM: Signed up as Anonymous user");

                    var secondLoginTask = ParseUser.LogInAsync(GetAnonUserName(), GetAnonUserPassword());

                    while(!secondLoginTask.IsCompleted)
                    {
                        yield return null;
                    }

                    if (!secondLoginTask.IsFaulted)
                    {
                        MyDebug.LogGreen("PM: Logged as Anonymous user after signup");
                        _loggedAsAnon = true;
                        userId = ParseUser.CurrentUser.ObjectId;
                    }
                    else
                    {
                        Debug.Log("PM: Cannot login with Anonymous user after signup,- "+secondLoginTask.Exception.ToString());
                    }
                }
                else
                {
                    Debug.Log("PM: Cannot sign up with Anonymous user - " + signUpTask.Exception.ToString());
                }
            }

            // Skipped on success, so a successful pass ends the loop without waiting.
            if (!_loggedAsAnon && !_loggedAsFB)
            {
                MyDebug.LogGreen("PM: Cant login as anonimous, will retry in 10 sec");
                yield return new WaitForSeconds(Toolbox.Instance.statePersister.ConnectTimeout);
            }
        }

        yield return StartCoroutine(UpdateStatsScoreAndOpenedPack());

        if (_loggedAsAnon)
        {
            StartUpdatePlayersByPageFor();
        }
    }

    /// <summary>
    /// Retries the Facebook login until it succeeds or DisconnectFacebook clears
    /// _tryingToLoginWithFB. On success it fetches or creates the progress object, reconciles the
    /// score, then refreshes stats, page counts and friends.
    /// </summary>
    IEnumerator LoginWithFacebookUserRoutine(string fbID, string accessToken)
    {
        
        while (!_loggedAsFB && _tryingToLoginWithFB)
        {
            // The session expiry passed to Parse is seven days from now.
            var loginTask = ParseFacebookUtils.LogInAsync(fbID, accessToken, System.DateTime.Now.AddDays(7));

            yield return new WaitUntil(() => loginTask.IsCompleted);

            if (!loginTask.IsFaulted)
            {
                MyDebug.LogGreen("PM: Logged in with FB");
                
                _loggedAsFB = true;
                userId = ParseUser.CurrentUser.ObjectId;
                _tryingToLoginWithFB = false;
                
                var user = loginTask.Result;

                // FBID is written only by AddNewUserData, so its presence marks a user set up by
                // an earlier login.
                if (user.ContainsKey(kFBIDParseKey))
                {
                    MyDebug.LogGreen("PM: Existing FB user detected");

                    // A returning user may still lack a progress pointer. In that case a new
                    // progress object is created and linked, as for a new user.
                    if (ParseUser.CurrentUser.ContainsKey(progressClassName))
                    {
                        progressObject = user.Get<ParseObject>(progressClassName);
                        yield return StartCoroutine(FetchProgressObjectRoutine());
                    }
                    else
                    {
                        yield return StartCoroutine(CreateNewParseObjectCorutine(user));
                    }

                    // Set after the fetch or creation above, which holds this routine until it
                    // succeeds.
                    _gotProgress = true;
                    yield return StartCoroutine(UpdateExistingFBUserScoreData());
                }
                else
                {
                    MyDebug.LogGreen("PM: New FB user created");
                    yield return StartCoroutine(AddNewUserData());
                    _gotProgress = true;
                }
            }
            else
            {
                // A failure other than a ParseException, such as a network error, has no code.
                Exception e =  loginTask.Exception.InnerExceptions[0];
                MyDebug.LogGreen("PM: FB login error: " + e.Message+" code:"+(e as Parse.ParseException)?.Code);
            }

            if (!_loggedAsFB && _tryingToLoginWithFB)
            {
                MyDebug.LogGreen("PM: Cant login as FB, will retry in 10 sec");
                yield return new WaitForSeconds(Toolbox.Instance.statePersister.ConnectTimeout);
            }
        }

        yield return null;

        // Listeners hear of progress only when a progress object was obtained.
        if (_gotProgress)
        {
            NotifyProgressObjectUpdated();
        }
        
        yield return StartCoroutine(UpdateStatsScoreAndOpenedPack());
        
        StartUpdatePlayersByPageFor();
        UpdateFBFriendsPositionsAndScoreFromServer();
    }
    
    /// <summary>
    /// Does nothing if a fetch is already running. Unsaved local changes are saved first so they
    /// reach the server before the fetch.
    /// </summary>
    IEnumerator FetchProgressObjectRoutine()
    {
        if (_fetchingProgress)
            yield break;
        
        if (this.progressObject.IsDirty)
        {
            yield return StartCoroutine(SaveProgressObjectToServerRoutine());
        }

        // _fetchingProgress stays true through a retry; success clears it, and so does the
        // creation of a new object when the old one is missing.
        do
        {
            _fetchingProgress = true;
            var progressObjectFetchTask = progressObject.FetchAsync();

            while (!progressObjectFetchTask.IsCompleted)
            {
                yield return null;
            }
            
            if (!progressObjectFetchTask.IsFaulted)
            {
                MyDebug.LogGreen("PM: Game progress object loaded");
                _fetchingProgress = false;
            }
            else if ((progressObjectFetchTask.Exception.InnerExceptions[0] as Parse.ParseException)?.Code == Parse.ParseException.ErrorCode.ObjectNotFound)
            {
                MyDebug.LogRed("PM: Progress Object not found, creating new");
                yield return StartCoroutine(CreateNewParseObjectCorutine(ParseUser.CurrentUser));
            }
            else
            {
                MyDebug.LogRed("PM: Game progress object load error! Will retry in 10 seconds");
                yield return new WaitForSeconds(Toolbox.Instance.statePersister.ConnectTimeout);
            }
        } while (_fetchingProgress);
    }
    
    /// <summary>
    /// Retries with no limit until the save succeeds, clearing _savingProgress after each attempt.
    /// </summary>
    IEnumerator SaveProgressObjectToServerRoutine()
    {
        while (true)
        {
            _savingProgress = true;
            var t = this.progressObject.SaveAsync();

            while (!t.IsCompleted)
            {
                yield return null;
            }
            
            if (!t.IsFaulted)
            {
                MyDebug.LogGreen("PM: Game progress saved");
                _savingProgress = false;
                break;
            }
            else
            {
                MyDebug.LogGreen("PM: Game progress save error! Will retry");
                _savingProgress = false;
                yield return new WaitForSeconds(Toolbox.Instance.statePersister.ConnectTimeout);
            }
        }
    }

    /// <summary>
    /// Sets up a new Facebook user from local state; none of these fields is saved here, since
    /// CreateNewParseObjectCorutine saves the user with its new progress pointer.
    /// </summary>
    IEnumerator AddNewUserData()
    {
        var user = ParseUser.CurrentUser;
        user[kFBIDParseKey] = _fbID;
        user[kScoreParseKey] = Toolbox.Instance.statePersister.AllScore;
        user[kOpenedLevelPackParseKey] = Toolbox.Instance.statePersister.LastOpenedLevelPack;
        user[kPayStateParseKey] = kPayStateNotPaying;
        user[kIfvParseKey] = GetAnonUserName();
        string userDevice = SystemInfo.deviceModel;
        
        // A device model reported as "n/a" is not stored.
        if (userDevice != "n/a")
        {
            user[kDeviceParseKey] = userDevice;
        }

        if (oneSignalUserID != null) user[kOneSignalUserIDParseKey] = oneSignalUserID;
        if (oneSignalPushToken != null) user[kPushTokenParseKey] = oneSignalPushToken;
        
        yield return StartCoroutine(CreateNewParseObjectCorutine(user));
    }

    /// <summary>
    /// The higher score wins: with 300 on the server and 250 locally the local score becomes 300;
    /// with 400 locally the server gets 400; equal scores change nothing. A failed upload is logged
    /// and not retried.
    /// </summary>
    IEnumerator UpdateExistingFBUserScoreData()
    {
        var user = ParseUser.CurrentUser;
        int localScore = Toolbox.Instance.statePersister.AllScore;

        int serverScore = user.ContainsKey(kScoreParseKey) ? user.Get<int>(kScoreParseKey) : 0;

        if (serverScore > localScore)
        {
            Toolbox.Instance.statePersister.SetScoreNow(serverScore);
            NotifyScoreUpdated();
            MyDebug.LogGreen("PM: Local score updated from server");
            
            Toolbox.Instance.missionsManager.MarkMissionsScoreAfterFBSyncAfterLoad();
        }
        else if (localScore > serverScore)
        {
            user[kScoreParseKey] = localScore;

            if (oneSignalUserID != null) user[kOneSignalUserIDParseKey] = oneSignalUserID;
            if (oneSignalPushToken != null) user[kPushTokenParseKey] = oneSignalPushToken;

            var userSaveTask = user.SaveAsync();

            while (!userSaveTask.IsCompleted)
            {
                yield return null;
            }

            if (userSaveTask.IsFaulted)
            {
                MyDebug.LogRed("PM: Error posting score to server: " + userSaveTask.Exception.ToString());
                
            }
            else
            {
                MyDebug.LogGreen("PM: Server score updated");
            }
        }
    }

    /// <summary>
    /// Pushes the score only for anonymous users, and only when local is at least the server value;
    /// the opened pack is pushed for either login when local is at least the server value. Once
    /// needed, the save retries until it succeeds.
    /// </summary>
    IEnumerator UpdateStatsScoreAndOpenedPack()
    {
        var user = ParseUser.CurrentUser;
        
        if (user != null && user.IsAuthenticated && !_updatingStatData)
        {
            bool needToUpdate = false;

            MyDebug.LogGreen("PM: Postings stats score and pack");

            if (_loggedAsAnon)
            {
                int localScore = Toolbox.Instance.statePersister.AllScore;
                int serverScore = user.ContainsKey(kScoreParseKey) ? user.Get<int>(kScoreParseKey) : 0;
                
                if (localScore >= serverScore)
                {
                    user[kScoreParseKey] = localScore;
                    user[kIfvParseKey] = GetAnonUserName();
                    user[kHintsNumberParseKey] = Toolbox.Instance.statePersister.NumberOfHints;
                    
                    if (oneSignalUserID != null) user[kOneSignalUserIDParseKey] = oneSignalUserID;
                    if (oneSignalPushToken != null) user[kPushTokenParseKey] = oneSignalPushToken;
                    needToUpdate = true;
                }
            }

            int serverStatOpenedPackPack = user.ContainsKey(kOpenedLevelPackParseKey) ? user.Get<int>(kOpenedLevelPackParseKey) : 0;
            int localCurrentLangOpenedPack = Toolbox.Instance.statePersister.LastOpenedLevelPack;
            
            // With 4 on the server and 5 locally, 5 is written; with 6 on the server, nothing
            // changes and needToUpdate stays as the score step left it.
            if (localCurrentLangOpenedPack >= serverStatOpenedPackPack)
            {
                user[kOpenedLevelPackParseKey] = localCurrentLangOpenedPack;
                MyDebug.LogGreen("PM: Server max open pack stats updated");
                needToUpdate = true;
            }

            if (needToUpdate)
            {
                _updatingStatData = true;
                bool updated = false;
                while (!updated)
                {
                    var userSaveTask = user.SaveAsync();

                    while (!userSaveTask.IsCompleted)
                    {
                        yield return null;
                    }

                    if (userSaveTask.IsFaulted)
                    {
                        MyDebug.LogRed("PM: Error posting score & opened pack to server: " + userSaveTask.Exception.ToString());
                        yield return new WaitForSeconds(Toolbox.Instance.statePersister.ConnectTimeout);
                    }
                    else
                    {
                        updated = true;
                        MyDebug.LogGreen("PM: Server score & opened pack updated");
                    }
                }
                _updatingStatData = false;
            }
        }

        yield return null;
    }

    #endregion
    
    #region Notify methods
    /// <summary>
    /// The null checks cover events never assigned, as when the component is created from code.
    /// </summary>
    private void NotifyProgressObjectUpdated()
    {
        if (onProgressObjectUpdated != null)
        {
            onProgressObjectUpdated.Invoke();
        }
    }

    private void NotifyPageNumbersUpdated()
    {
        if (onPageNumberUpdated != null)
            onPageNumberUpdated.Invoke();
    }

    private void NotifyFriendsDataUpdated()
    {
        if (onFriendsDataUpdated != null)
            onFriendsDataUpdated.Invoke();
    }

    private void NotifyScoreUpdated()
    {
        if (onScoreUpdated != null)
            onScoreUpdated.Invoke();
    }
    #endregion
    

    /// <summary>
    /// Deletes any old progress object, saves a new one, links it to the user and saves the user,
    /// repeating the whole sequence after a timeout until both saves succeed. _fetchingProgress
    /// stays true meanwhile, so SaveGameProgressToServer refuses. A null user leaves all flags
    /// untouched.
    /// </summary>
    IEnumerator CreateNewParseObjectCorutine(ParseUser user)
    {
            if (user != null)
            {
                this._gotProgress = false;
                this._fetchingProgress = true;
                
                bool allSaved = false;
                
                do
                {
                    if (progressObject != null)
                    {
                        MyDebug.LogGreen("PM: Deleting old progress object");
                        
                        // A failed delete is logged and the sequence goes on; on a retry the
                        // object saved in the failed attempt is the one deleted.
                        var delTask = progressObject.DeleteAsync();
                        yield return new WaitUntil(() => delTask.IsCompleted);
                        
                        if (!delTask.IsFaulted)
                        {
                            MyDebug.LogGreen("PM: Progress object delete task complited");
                        }
                        else
                        {
                            MyDebug.LogRed("PM: Progress object delete error: " + delTask.Exception.InnerExceptions[0].Message);
                        }
                    }
               
                    this.progressObject = new ParseObject(progressClassName);
                    var newObjSaveTask = this.progressObject.SaveAsync();
                    yield return new WaitUntil(() => newObjSaveTask.IsCompleted);
                    
                    if (!newObjSaveTask.IsFaulted)
                    {
                        MyDebug.LogGreen("PM: New progress object save task complited");

                        user[progressClassName] = this.progressObject;
                        // This save also sends any pending user changes, such as the zeroed score
                        // from DeleteFBProgressOnServer or the new-user fields from
                        // AddNewUserData.
                        var userSaveTask = user.SaveAsync();
                        yield return new WaitUntil(() => userSaveTask.IsCompleted);
                        
                        if (!userSaveTask.IsFaulted)
                        {
                            _gotProgress = true;
                            _fetchingProgress = false;
                            allSaved = true;
                            MyDebug.LogGreen("PM: New progress object saved with user");
                        }
                        else
                        {
                            MyDebug.LogRed("PM: User with new progress object save error, will retry: " + userSaveTask.Exception.InnerExceptions[0].Message);
                        }
                    }
                    else
                    {
                        MyDebug.LogRed("PM: New progress object save task error, will retry: " + newObjSaveTask.Exception.InnerExceptions[0].Message);
                    }
                    
                    if(!allSaved)
                        yield return new WaitForSeconds(Toolbox.Instance.statePersister.ConnectTimeout);

                } while (!allSaved);
            }
    }
    
    #region Core methods
    private string GetAnonUserName()
    {
        // The device identifier is the anonymous account name and is also stored under Ifv on the
        // user.
        return SystemInfo.deviceUniqueIdentifier;
    }

    // A random password is made on the first anonymous login and kept on the device.
    private string GetAnonUserPassword()
    {
        // Thirty-two random bytes become a 44-character Base64 string; it is saved at once so the
        // password used for sign-up is found again on later launches.
        if (!SecurePlayerPrefs.HasKey(kAnonUserPasswordKey))
        {
            var bytes = new byte[32];
            using (var rng = System.Security.Cryptography.RandomNumberGenerator.Create())
                rng.GetBytes(bytes);
            SecurePlayerPrefs.SetString(kAnonUserPasswordKey, Convert.ToBase64String(bytes));
            SecurePlayerPrefs.Save();
        }
        return SecurePlayerPrefs.GetString(kAnonUserPasswordKey);
    }
    
    string[] GetFBIds()
    {
        // Returns null rather than an empty array when there are no friends; callers treat null as
        // nothing to query.
        if (fbFriends == null || fbFriends.Count == 0)
            return null;
        
        string[] ids = new string[fbFriends.Count];
        
        for (int i = 0; i < fbFriends.Count; i++)
        {
            var friend = fbFriends[i];
            // An id that is not a string becomes null in the array.
            ids[i] = friend["id"] as string;
        }
        
        return ids;
    }

    #endregion
}
