// Stand-in for the Facebook SDK (not on this machine): sign-in, the friends who play the game and app requests.
// The login outcome, the player and the friends list are settings of the stand-in (default: the login is
// cancelled, so nobody is logged in; no friends). A request is handed to each player it is addressed to, who reads
// it once logged in; it is kept for the run. Invites and app events do nothing.
using System;
using System.Collections.Generic;
using System.Linq;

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
        /// <summary>Requests sent and not yet read, one for each player it is addressed to.</summary>
        public static readonly List<AppRequest> Requests = new List<AppRequest>();
        private static int _lastRequestId;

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
            foreach (string id in to)
                Requests.Add(new AppRequest { requestId = "r" + ++_lastRequestId, fromId = Me.id, to = new[] { id }, data = data });
            return true;
        }

        public static List<AppRequest> GetAppRequests()
        {
            return IsLoggedIn ? Requests.FindAll(r => r.to.Contains(Me.id)) : new List<AppRequest>();
        }

        public static void DeleteAppRequest(string requestId)
        {
            Requests.RemoveAll(r => r.requestId == requestId);
        }

        public static void ShowInviteDialog()
        {
        }

        public static void LogAppEvent(string eventName, params object[] values)
        {
        }
    }
}
