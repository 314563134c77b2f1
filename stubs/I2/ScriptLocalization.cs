// Stand-in for I2 Localization's generated ScriptLocalization (I2.Loc; the real package is not on this machine):
// one property per term the game reads by name, answered by LocalizationManager in the current language. The
// nested classes are the terms' categories ("UI/Week" is ScriptLocalization.UI.Week).
namespace I2.Loc
{
    public static class ScriptLocalization
    {
        public static string BonusReady { get { return LocalizationManager.GetTranslation("BonusReady"); } }
        public static string BounsHints { get { return LocalizationManager.GetTranslation("BounsHints"); } }
        public static string ExtraWord { get { return LocalizationManager.GetTranslation("ExtraWord"); } }
        public static string ExtraWordsKettle { get { return LocalizationManager.GetTranslation("ExtraWordsKettle"); } }
        public static string Free { get { return LocalizationManager.GetTranslation("Free"); } }
        public static string LevelsOfPackCompleted { get { return LocalizationManager.GetTranslation("LevelsOfPackCompleted"); } }

        public static class Missions
        {
            public static string RestartExW1 { get { return LocalizationManager.GetTranslation("Missions/RestartExW1"); } }
            public static string RestartExW2 { get { return LocalizationManager.GetTranslation("Missions/RestartExW2"); } }
        }

        public static class Popups
        {
            public static string ALeaf { get { return LocalizationManager.GetTranslation("Popups/ALeaf"); } }
            public static string BagReward { get { return LocalizationManager.GetTranslation("Popups/BagReward"); } }
            public static string DailyRewardCaption { get { return LocalizationManager.GetTranslation("Popups/DailyRewardCaption"); } }
            public static string Discount { get { return LocalizationManager.GetTranslation("Popups/Discount"); } }
            public static string EarnedHintsForVideo { get { return LocalizationManager.GetTranslation("Popups/EarnedHintsForVideo"); } }
            public static string Empty { get { return LocalizationManager.GetTranslation("Popups/Empty"); } }
            public static string FriendsAsked { get { return LocalizationManager.GetTranslation("Popups/FriendsAsked"); } }
            public static string Leaves { get { return LocalizationManager.GetTranslation("Popups/Leaves"); } }
            public static string RewardFollow { get { return LocalizationManager.GetTranslation("Popups/RewardFollow"); } }
            public static string RewardNotAvail { get { return LocalizationManager.GetTranslation("Popups/RewardNotAvail"); } }
            public static string RewardRoulette { get { return LocalizationManager.GetTranslation("Popups/RewardRoulette"); } }
            public static string RewardSignIn { get { return LocalizationManager.GetTranslation("Popups/RewardSignIn"); } }
            public static string RewardSubscription { get { return LocalizationManager.GetTranslation("Popups/RewardSubscription"); } }
            public static string ShareReward { get { return LocalizationManager.GetTranslation("Popups/ShareReward"); } }
            public static string TryNextTime { get { return LocalizationManager.GetTranslation("Popups/TryNextTime"); } }
            public static string VideoNotAvailTime { get { return LocalizationManager.GetTranslation("Popups/VideoNotAvailTime"); } }
            public static string VideoNotLoaded { get { return LocalizationManager.GetTranslation("Popups/VideoNotLoaded"); } }
            public static string VideoReward { get { return LocalizationManager.GetTranslation("Popups/VideoReward"); } }
            public static string VideoRewardCaption { get { return LocalizationManager.GetTranslation("Popups/VideoRewardCaption"); } }
            public static string YouGetDailyLeavesFrom { get { return LocalizationManager.GetTranslation("Popups/YouGetDailyLeavesFrom"); } }
        }

        public static class Sharing
        {
            public static string TwiShare { get { return LocalizationManager.GetTranslation("Sharing/TwiShare"); } }
            public static string TwiSharePack { get { return LocalizationManager.GetTranslation("Sharing/TwiSharePack"); } }
        }

        public static class Tutorial
        {
            public static string Tutorial7hint { get { return LocalizationManager.GetTranslation("Tutorial/Tutorial7hint"); } }
            public static string TutorialBombed { get { return LocalizationManager.GetTranslation("Tutorial/TutorialBombed"); } }
            public static string TutorialBombs { get { return LocalizationManager.GetTranslation("Tutorial/TutorialBombs"); } }
            public static string TutorialMultibone { get { return LocalizationManager.GetTranslation("Tutorial/TutorialMultibone"); } }
            public static string TutorialRestart0 { get { return LocalizationManager.GetTranslation("Tutorial/TutorialRestart0"); } }
        }

        public static class UI
        {
            public static string FacebookConnect { get { return LocalizationManager.GetTranslation("UI/FacebookConnect"); } }
            public static string FacebookDisconnect { get { return LocalizationManager.GetTranslation("UI/FacebookDisconnect"); } }
            public static string MakeSelection { get { return LocalizationManager.GetTranslation("UI/MakeSelection"); } }
            public static string Month { get { return LocalizationManager.GetTranslation("UI/Month"); } }
            public static string TryForFree { get { return LocalizationManager.GetTranslation("UI/TryForFree"); } }
            public static string WaitUntil { get { return LocalizationManager.GetTranslation("UI/WaitUntil"); } }
            public static string Week { get { return LocalizationManager.GetTranslation("UI/Week"); } }
            public static string Year { get { return LocalizationManager.GetTranslation("UI/Year"); } }
        }
    }
}
