// Stand-in for the native sharing, mail and game-services plugin (not on this machine): nothing is shown; every
// share sheet and mail asked for is recorded; each view is reported closed.
using System;
using System.Collections.Generic;

namespace VoxelBusters.NativePlugins
{
    public enum eShareResult { CLOSED }

    public enum eLeaderboardTimeScope { TODAY, WEEK, ALL_TIME }

    public interface IShareView { }

    public class ShareSheet : IShareView
    {
        public string Text;
        public string URL;

        public void AttachImageAtPath(string path)
        {
        }
    }

    public class MailShareComposer : IShareView
    {
        public string Subject;
        public string Body;
        public string[] ToRecipients;
    }

    public class Sharing
    {
        public readonly List<IShareView> Shown = new List<IShareView>();

        public void ShowView(IShareView view, Action<eShareResult> onCompletion)
        {
            Shown.Add(view);
            onCompletion(eShareResult.CLOSED);
        }
    }

    public class GameServices
    {
        /// <summary>The callback gets the view's error, null when it closed normally.</summary>
        public void ShowLeaderboardUIWithGlobalID(string leaderboardId, eLeaderboardTimeScope timeScope, Action<string> onCompletion)
        {
            onCompletion(null);
        }
    }

    public static class NPBinding
    {
        public static readonly Sharing Sharing = new Sharing();
        public static readonly GameServices GameServices = new GameServices();
    }
}
