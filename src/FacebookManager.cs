/*
 * Logs the player in to Facebook, builds a list of the player and the friends who play, and hands
 * it to ParseManager with the login. Friends' app requests are read, deleted on Facebook and kept
 * in PlayerPrefs as comma-joined lists until they are cleared, with flags that say whether any are
 * pending. Sent requests carry "send:N" for leaves or "askfor" for a request. The result of each
 * action is reported through events, and app events are logged under the calling method's name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Facebook;
using HM;
using UnityEngine;

/// <summary>
/// The game's side of Facebook: login and logout (passed on to ParseManager), the friends who play the game, leaves
/// sent to and asked from friends as app requests, and app events. This object persists across scenes, and it
/// registers itself as the shared instance through Toolbox.
/// </summary>
public class FacebookManager : MonoBehaviour
{
    /// <summary>
    /// This payload prefix and the next are also how incoming requests are told apart in
    /// GetFriendsFBRequests.
    /// </summary>
    private const string kSendRequestData = "send";
    private const string kAskForRequestData = "askfor";
    /// <summary>
    /// These PlayerPrefs keys hold the saved requests. Each one is a comma-joined string that
    /// LoadSaved splits back into a list.
    /// </summary>
    private const string kSavedSendRequestsPrefsKey = "FBSavedSendRequests";
    private const string kSavedAskForRequestsPrefsKey = "FBSavedAskForRequests";

    /// <summary>The argument is true on the first login ever.</summary>
    public event Action<bool> onLogin;
    public event Action onLoginCanceled;
    public event Action onLoginError;
    public event Action onLogout;
    public event Action onGotFriendsData;
    public event Action onGotRequests;
    public event Action<string[]> onSentLeaves;
    public event Action onNotSentLeaves;
    public event Action<string[]> onSentAskFor;
    public event Action onNotSentAskFor;

    /// <summary>
    /// These are set only by LoggedIn and cleared only by Logout.
    /// </summary>
    public bool UserLoggedIn { get; private set; }
    public string UserID { get; private set; } = string.Empty;
    /// <summary>The player and the friends who play, each with "id", "name" and "picurl".</summary>
    public List<Dictionary<string, object>> UserAppFriends { get; private set; }
    /// <summary>
    /// These flags are recomputed from PlayerPrefs by UpdatePendingState. They are not kept in step
    /// with every change to the saved lists.
    /// </summary>
    public bool PendingSendRequests { get; private set; }
    public bool PendingAskForRequests { get; private set; }

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        // Other objects reach this instance through Toolbox rather than by searching the scene.
        Toolbox.Instance.facebookManager = this;
    }

    private IEnumerator Start()
    {
        // A session kept from before is resumed a frame later, once ParseManager has started.
        yield return null;
        // LoggedIn runs here only when the SDK already reports a session. Otherwise nothing
        // happens until Login is called.
        if (FB.IsLoggedIn)
            LoggedIn();
    }

    public void Login()
    {
        // Each login outcome raises exactly one of three paths: LoggedIn, onLoginCanceled or
        // onLoginError.
        FB.LogIn(result =>
        {
            if (result == LoginResult.Success)
                LoggedIn();
            else if (result == LoginResult.Cancelled)
                onLoginCanceled?.Invoke();
            else
                onLoginError?.Invoke();
        });
    }

    public void Logout()
    {
        // Local state is cleared and ParseManager is told before onLogout fires, so listeners
        // already see the player as logged out.
        FB.LogOut();
        UserLoggedIn = false;
        UserID = string.Empty;
        UserAppFriends = null;
        Toolbox.Instance.parseManager.DisconnectFacebook();
        onLogout?.Invoke();
    }

    public void InviteFriends()
    {
        FB.ShowInviteDialog();
    }

    public void SendFriendLeaves(List<string> friendIds, int leaves)
    {
        string[] to = friendIds.ToArray();
        // With leaves = 3 the payload is "send:3". The recipients are reported only if
        // SendAppRequest returns true.
        if (FB.SendAppRequest(kSendRequestData + ":" + leaves, to))
            onSentLeaves?.Invoke(to);
        else
            onNotSentLeaves?.Invoke();
    }

    public void SendFriendAskFor(List<string> friendIds)
    {
        string[] to = friendIds.ToArray();
        if (FB.SendAppRequest(kAskForRequestData, to))
            onSentAskFor?.Invoke(to);
        else
            onNotSentAskFor?.Invoke();
    }

    /// <summary>
    /// Moves the requests friends sent into the saved lists (each read request is deleted on Facebook), so they stay
    /// pending until the player takes them.
    /// </summary>
    public void GetFriendsFBRequests()
    {
        // Requests read now are added to whatever was saved before, so earlier ones that were not
        // taken are kept.
        List<string> send = LoadSaved(kSavedSendRequestsPrefsKey);
        List<string> askFor = LoadSaved(kSavedAskForRequestsPrefsKey);

        // The same friend sending twice gives two entries. Requests whose data matches neither
        // form are dropped but still deleted.
        foreach (AppRequest request in FB.GetAppRequests())
        {
            // A send request carries its number of leaves, as "send:2".
            if (request.data.StartsWith(kSendRequestData + ":"))
                send.Add(request.fromId + request.data.Substring(kSendRequestData.Length));
            else if (request.data == kAskForRequestData)
                askFor.Add(request.fromId);
            // Deleting each request after it is read keeps it from being counted again on the next
            // call.
            FB.DeleteAppRequest(request.requestId);
        }

        // Entries are joined with commas, so an id or payload containing a comma would split into
        // separate entries when loaded.
        PlayerPrefs.SetString(kSavedSendRequestsPrefsKey, string.Join(",", send));
        PlayerPrefs.SetString(kSavedAskForRequestsPrefsKey, string.Join(",", askFor));
        UpdatePendingState();
        onGotRequests?.Invoke();
    }

    public void UpdatePendingState()
    {
        PendingSendRequests = LoadSaved(kSavedSendRequestsPrefsKey).Count > 0;
        PendingAskForRequests = LoadSaved(kSavedAskForRequestsPrefsKey).Count > 0;
    }

    /// <summary>Ids of the friends who sent leaves, one per request; count is the leaves they sent in all.</summary>
    public string[] GetFriendsSendIds(out int count)
    {
        // From the saved entries "111:2" and "222:3", count is 5 and the ids returned are "111"
        // and "222". int.Parse throws if the part after the colon is not a number.
        string[][] entries = LoadSaved(kSavedSendRequestsPrefsKey).Select(e => e.Split(':')).ToArray();
        count = entries.Sum(e => int.Parse(e[1]));
        return entries.Select(e => e[0]).ToArray();
    }

    public string[] GetFriendsAskForIds()
    {
        return LoadSaved(kSavedAskForRequestsPrefsKey).ToArray();
    }

    /// <summary>
    /// This and the next method leave the Pending flags unchanged until UpdatePendingState runs.
    /// </summary>
    public void ClearSavedSendRequests()
    {
        PlayerPrefs.DeleteKey(kSavedSendRequestsPrefsKey);
    }

    public void ClearSavedAskForRequests()
    {
        PlayerPrefs.DeleteKey(kSavedAskForRequestsPrefsKey);
    }

    private void LoggedIn()
    {
        StatePersister sp = Toolbox.Instance.statePersister;
        // The saved flag is read before it is set, so firstTime is true only for the first login
        // recorded by StatePersister.
        bool firstTime = !sp.FBLoginAchieved;
        sp.FBLoginAchieved = true;

        UserLoggedIn = true;
        UserID = FB.Me.id;

        // The player's own entry is in the list too, so the leaderboard ranks the player among the friends.
        // ParseManager adds each one's score and last opened pack to these same entries.
        UserAppFriends = new List<Dictionary<string, object>> { FriendData(FB.Me) };
        foreach (FBUser friend in FB.GetFriends())
            UserAppFriends.Add(FriendData(friend));

        ParseManager pm = Toolbox.Instance.parseManager;
        // This assigns the same list object rather than a copy, so the entries ParseManager adds
        // to are the ones held here.
        pm.fbFriends = UserAppFriends;
        pm.LoginWithFacebookUser(UserID, FB.AccessToken, FB.Me.name);

        // The login and friends events fire before the requests are fetched, and onGotRequests
        // follows from GetFriendsFBRequests.
        onLogin?.Invoke(firstTime);
        onGotFriendsData?.Invoke();
        GetFriendsFBRequests();
    }

    private static Dictionary<string, object> FriendData(FBUser user)
    {
        // The keys "id", "name" and "picurl" are the fields that make up each entry in
        // UserAppFriends.
        return new Dictionary<string, object> { { "id", user.id }, { "name", user.name }, { "picurl", user.picurl } };
    }

    private static List<string> LoadSaved(string key)
    {
        // A missing key reads as an empty string, and RemoveEmptyEntries turns that into an empty
        // list.
        return PlayerPrefs.GetString(key).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
    }

    #region App events

    public void RegisterEventBonusPotEnabled() { LogEvent(); }
    public void RegisterEventBonusPotGotBonus() { LogEvent(); }
    public void RegisterEventBonusPotGotHints(int hints) { LogEvent(hints); }
    public void RegisterEventBookmarkLeadersFB() { LogEvent(); }
    public void RegisterEventBookmarkLeadersGC() { LogEvent(); }
    public void RegisterEventButtonAskFromMenuPressed() { LogEvent(); }
    public void RegisterEventButtonBagPressed() { LogEvent(); }
    public void RegisterEventButtonDailyPressed() { LogEvent(); }
    public void RegisterEventButtonGotAndAskLeavesPressed() { LogEvent(); }
    public void RegisterEventButtonGotLeavesPressed() { LogEvent(); }
    public void RegisterEventButtonInGameShopPressed() { LogEvent(); }
    public void RegisterEventButtonPlayPressed() { LogEvent(); }
    public void RegisterEventButtonPressedStartLanguageClosed() { LogEvent(); }
    public void RegisterEventButtonPressedStartLanguageSelected() { LogEvent(); }
    public void RegisterEventButtonRouletteOpened() { LogEvent(); }
    public void RegisterEventButtonRouletteStartSpin() { LogEvent(); }
    public void RegisterEventButtonSendFromAskForPressed() { LogEvent(); }
    public void RegisterEventButtonSendFromMenuPressed() { LogEvent(); }
    public void RegisterEventButtonSettings() { LogEvent(); }
    public void RegisterEventButtonShopMenuPressed() { LogEvent(); }
    public void RegisterEventButtonStartFBConnectPressed() { LogEvent(); }
    public void RegisterEventButtonSwap() { LogEvent(); }
    public void RegisterEventButtonVideoPressed() { LogEvent(); }
    public void RegisterEventButtonWinNext() { LogEvent(); }
    public void RegisterEventHintUsed(int levelPack, int level) { LogEvent(levelPack, level); }
    public void RegisterEventLanguageChanged() { LogEvent(); }
    public void RegisterEventLevelCannonBeSolved(int levelPack, int level) { LogEvent(levelPack, level); }
    public void RegisterEventLevelDailyFinished(int day) { LogEvent(day); }
    public void RegisterEventLevelDailyStarted(int day) { LogEvent(day); }
    public void RegisterEventLevelFinished(int levelPack, int level) { LogEvent(levelPack, level); }
    public void RegisterEventLevelStarted(int levelPack, int level) { LogEvent(levelPack, level); }
    public void RegisterEventMissionsClaim(string missionId) { LogEvent(missionId); }
    public void RegisterEventMissionsOpened() { LogEvent(); }
    public void RegisterEventPopupFacebookPressedYes() { LogEvent(); }
    public void RegisterEventPopupFacebookShow() { LogEvent(); }
    public void RegisterEventPopupLangSelectionShow() { LogEvent(); }
    public void RegisterEventPopupNewsShow(int messageIndex) { LogEvent(messageIndex); }
    public void RegisterEventPopupRateUsPressedYes() { LogEvent(); }
    public void RegisterEventPopupRateUsShow() { LogEvent(); }
    public void RegisterEventPopupVIPSubscShow() { LogEvent(); }
    public void RegisterEventPopupVIPSubscrPressedYes() { LogEvent(); }
    public void RegisterEventSpecialBuyPressed(int discountState) { LogEvent(discountState); }
    public void RegisterEventSpecialOpened() { LogEvent(); }
    public void RegisterEventStartSubscriptionPressedClose() { LogEvent(); }
    public void RegisterEventStartSubscriptionPressedWeek() { LogEvent(); }
    public void RegisterEventTutorialFinished() { LogEvent(); }
    public void RegisterEventTutorialStepStarted(int step) { LogEvent(step); }
    public void RegisterEventVideoAD() { LogEvent(); }
    public void RegisterRestartDailyLevelPressed(int day) { LogEvent(day); }
    public void RegisterRestartLevelPressed(int levelPack, int level) { LogEvent(levelPack, level); }
    public void RegisterShopInAppPressed(int inAppIndex) { LogEvent(inAppIndex); }

    /// <summary>Logs an app event named after the calling Register member, with its arguments.</summary>
    private void LogEvent(object value1 = null, object value2 = null, [CallerMemberName] string eventName = "")
    {
        // C# fills eventName with the name of the calling Register method, for example
        // "RegisterEventHintUsed", so renaming a method renames its event.
        FB.LogAppEvent(eventName, value1, value2);
    }

    #endregion
}
