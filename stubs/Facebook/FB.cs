// Stand-in for the Facebook SDK (not on this machine): sign-in, the friends who play the game and app requests.
// The login outcome, the player and the friends list are settings of the stand-in (default: the login is
// cancelled, so nobody is logged in; no friends); app requests sent are recorded; invites and app events do nothing.
using System;
using System.Collections.Generic;

namespace Facebook
{
    public enum LoginResult { Success, Cancelled, Error }

    public class FBUser
    {
        public string id;
        public string name;
        public string picurl;
    }

    public class AppRequest
    {
        public string requestId;
        public string fromId;
        public string[] to;
        public string data;
    }

    public static class FB
    {
        /// <summary>What the login dialog answers.</summary>
        public static LoginResult LoginAnswer = LoginResult.Cancelled;
        /// <summary>True while a session exists (set it to start with a session kept from before).</summary>
        public static bool IsLoggedIn;
        public static FBUser Me = new FBUser { id = "100001", name = "Player", picurl = "" };
        public static readonly List<FBUser> Friends = new List<FBUser>();
        /// <summary>Requests friends sent to the player, waiting to be read.</summary>
        public static readonly List<AppRequest> Inbox = new List<AppRequest>();

        public static readonly List<AppRequest> SentRequests = new List<AppRequest>();

        public static string AccessToken { get { return IsLoggedIn ? "token-" + Me.id : null; } }

        public static void LogIn(Action<LoginResult> done)
        {
            IsLoggedIn = LoginAnswer == LoginResult.Success;
            done(LoginAnswer);
        }

        public static void LogOut()
        {
            IsLoggedIn = false;
        }

        public static List<FBUser> GetFriends()
        {
            return IsLoggedIn ? new List<FBUser>(Friends) : new List<FBUser>();
        }

        /// <summary>Sends a request to the given friends; false (not sent) without a session or recipients.</summary>
        public static bool SendAppRequest(string data, string[] to)
        {
            if (!IsLoggedIn || to == null || to.Length == 0)
                return false;
            SentRequests.Add(new AppRequest { requestId = "r" + (SentRequests.Count + 1), fromId = Me.id, to = to, data = data });
            return true;
        }

        public static List<AppRequest> GetAppRequests()
        {
            return IsLoggedIn ? new List<AppRequest>(Inbox) : new List<AppRequest>();
        }

        public static void DeleteAppRequest(string requestId)
        {
            Inbox.RemoveAll(r => r.requestId == requestId);
        }

        public static void ShowInviteDialog()
        {
        }

        public static void LogAppEvent(string eventName, params object[] values)
        {
        }
    }
}
