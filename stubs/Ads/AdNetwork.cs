// Stand-in for the ad network (not on this machine): no ad is ever loaded here, so no placement is ready and a
// show request finishes at once, not viewed. Shows and cancels asked for are recorded.
using System;
using System.Collections.Generic;

namespace Ads
{
    public static class AdNetwork
    {
        public static readonly List<string> Requests = new List<string>();

        public static bool IsReady(string placement)
        {
            return false;
        }

        public static void Show(string placement, Action<bool> finished)
        {
            Requests.Add("show " + placement);
            finished(false);
        }

        public static void CancelAll()
        {
            Requests.Add("cancel");
        }
    }
}
