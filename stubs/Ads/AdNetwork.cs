// Stand-in for the ad network (not on this machine): no ad is ever loaded here, so no placement is ready and a
// show request finishes at once, not viewed.
using System;

namespace Ads
{
    public static class AdNetwork
    {
        public static bool IsReady(string placement)
        {
            return false;
        }

        public static void Show(string placement, Action<bool> finished)
        {
            finished(false);
        }

        public static void CancelAll()
        {
        }
    }
}
