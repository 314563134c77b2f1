/*
 * Walks the start screen's screens and their server-backed features through clicks on a host: the
 * shop, settings, language, missions, server progress, Facebook login and friends. Start gives a
 * new player past the tutorials by closing the language popup, setting the tutorial flags and
 * reloading the start screen. The Facebook tests wrap their steps in try/finally, so
 * host.Facebook() with no names runs after them even on failure, and a restart on a new data
 * folder plays a second device signing in to the same server account. Each test ends by checking
 * the error log.
 */
using System;
using System.Linq;
using Billing;
using Facebook;
using HM;
using Host;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Xunit;
using Object = UnityEngine.Object;

public class ScreensTests
{
    const string Shop = "MainCanvas/ShopCanvas(Clone)";
    const string Settings = "MainCanvas/SettingsCanvas(Clone)";
    const string Missions = "PortraitCanvas/MissionsCanvasPortrait(Clone)";

    static StatePersister Sp { get { return Toolbox.Instance.statePersister; } }

    /// <summary>
    /// The logged errors become the failure message, so a failing test shows each one on its own
    /// line.
    /// </summary>
    static void NoErrors() { Assert.True(Debug.Errors.Count == 0, string.Join("\n", Debug.Errors)); }

    static string Text(string path) { return GameHost.Find(path).GetComponent<Text>().text; }

    /// <summary>Pulls the levels book's bookmark down and taps one of its buttons.</summary>
    static void OpenFromBookmark(GameHost host, string button)
    {
        // The bookmark is pulled down before one of its buttons is clicked, with a second's wait
        // after each click.
        host.Click("Bookmark/DownPart");
        host.Wait(1f);
        host.Click("Bookmark/Buttons/" + button);
        host.Wait(1f);
    }

    /// <summary>The start screen of a new player (past the language popup) who has finished the tutorials: the
    /// start screen is loaded again.</summary>
    static GameHost Start()
    {
        var host = Play.Start();
        host.Wait(StartScene.EntryTime + 0.5f);
        host.Click("MainCanvas/LanguagePopup(Clone)/CloseButton");
        host.Wait(1f);
        // The flags are set after the first start and are read when the start screen loads again.
        Sp.TutorialFinishedAll = true;
        Sp.TutorialBagPassed = true;
        Toolbox.Instance.sceneSwitcher.SwitchToStartScene();
        host.Wait(StartScene.EntryTime + 0.5f);
        return host;
    }

    [Fact]
    public void ShopShowsPricesAndUnpaidPurchasesGrantNothingButTheFailure()
    {
        var host = Start();
        int hints = Sp.NumberOfHints;
        host.Click("DownUIBlock/BuyHintsButton");
        host.Wait(0.5f);
        Assert.Equal("0.99 USD", Text(Shop + "/Table/Element0/BuyButton/Price"));
        Assert.Equal("30", Text(Shop + "/Table/Element1/HintsNumber"));
        Assert.Equal("19.99 USD", Text(Shop + "/BigInapp/BuyButton/Price"));
        Assert.Equal("+5 spins", Text(Shop + "/BigInapp/Spins"));

        // This purchase is not answered as paid, so buying the 30-hint row changes neither the
        // hints nor the shown count, and the went-wrong popup opens.
        host.Click(Shop + "/Table/Element1/BuyButton");
        host.Wait(0.5f);
        Assert.Equal(hints, Sp.NumberOfHints);
        Assert.Equal(hints.ToString(), Text(Shop + "/HintsImage/BottlesText"));
        host.Click("MainCanvas/WentWrongPopup(Clone)/OkButton");
        host.Wait(1f);

        host.Click(Shop + "/VIPButton");
        host.Wait(0.5f);
        host.Click("MainCanvas/VipFramePopup(Clone)/Buttons/WeekButton");
        host.Wait(1f);
        // The unpaid week subscription closes the VIP popup without turning the subscription on or
        // adding hints.
        Assert.Null(Object.FindObjectOfType<VipPopupController>());
        Assert.False(Sp.SubscriptionActive);
        Assert.Equal(hints, Sp.NumberOfHints);

        host.Click(Shop + "/BackButton");
        host.Wait(1f);
        Assert.Null(Object.FindObjectOfType<ShopCanvasController>());
        // Leaving the shop puts the game state back to WaitingTurn.
        Assert.Equal(WWConstants.GameState.WaitingTurn, Sp.gameState);
        NoErrors();
    }

    [Fact]
    public void SettingsSwitchesAndButtonsChangeWhatIsKept()
    {
        var host = Start();
        host.Click("MainCanvas/SettingsButton");
        host.Wait(0.5f);
        host.Click(Settings + "/MusicButton");
        // Each switch flips its setting on the click itself, with no wait.
        host.Click(Settings + "/SoundButton");
        Assert.False(Sp.MusicEnabled);
        Assert.False(Sp.SoundEnabled);
        host.Click(Settings + "/MusicButton");
        Assert.True(Sp.MusicEnabled);
        host.Click(Settings + "/Rotation/ScreenButton");
        Assert.Equal(StatePersister.GameDeviceOrientation.Portrait, Sp.Orientation);
        host.Click(Settings + "/Rotation/ScreenButton");
        Assert.Equal(StatePersister.GameDeviceOrientation.Auto, Sp.Orientation);
        host.Click(Settings + "/Haptics/HapticsButton");
        Assert.False(Sp.TapticEnabledByUser);
        // Turning haptics off also hides the Galka child of its button.
        Assert.False(GameHost.Find(Settings + "/Haptics/HapticsButton").transform.Find("Galka").gameObject.activeSelf);
        host.Click(Settings + "/Notifications/NotificationsButton");
        Assert.False(Sp.NotificationsEnabledByUser);
        // Switching notifications back on sends the player to the system's app settings page
        // through the app-settings: URL.
        host.Click(Settings + "/Notifications/NotificationsButton");
        Assert.Equal("app-settings:", Application.OpenedURLs.Last());

        host.Click(Settings + "/RateUsButton");
        Assert.Equal(Sp.ShareAndroidURL, Application.OpenedURLs.Last());
        Assert.False(Sp.RateUsCanShowStars);
        host.Click(Settings + "/EmailButton");
        // The email button opens a mail composer whose only recipient is the support address.
        Assert.Equal(Sp.SupportEmail, ((MailShareComposer)NPBinding.Sharing.Shown.Last()).ToRecipients.Single());

        host.Facebook("Sam");
        try
        {
            host.Click(Settings + "/FBConnectButton");
            host.Wait(0.5f);
            Assert.True(Sp.FBLoginAchieved);
            Assert.Equal("LOG OUT", Text(Settings + "/FBConnectButton/Text"));
            // A second click on the connect button logs out, and its label goes back to CONNECT.
            host.Click(Settings + "/FBConnectButton");
            host.Wait(0.1f);
            Assert.False(Toolbox.Instance.facebookManager.UserLoggedIn);
            Assert.Equal("CONNECT", Text(Settings + "/FBConnectButton/Text"));
        }
        finally { host.Facebook(); }

        Sp.AddScore(300);
        // The reset button closes settings and opens a confirm popup, and Yes zeroes the 300
        // points and reloads the start screen.
        host.Click(Settings + "/ResetProgressButton");
        host.Wait(1f);
        Assert.Null(Object.FindObjectOfType<SettingsCanvasController>());
        host.Click("MainCanvas/ResetProgressPopup(Clone)/YesButton");
        host.Wait(2f);
        Assert.Equal(0, Sp.AllScore);
        Assert.Equal("StartScene", host.ActiveScene);
        Assert.Equal(WWConstants.GameState.WaitingTurn, Sp.gameState);
        NoErrors();
    }

    [Fact]
    public void ChangingTheLanguageInSettingsSwitchesTextsAndWords()
    {
        var host = Start();
        var words = Toolbox.Instance.wordsDBManager;
        Assert.True(words.IsWordInDB("GAME"));
        host.Click("MainCanvas/SettingsButton");
        host.Wait(0.5f);
        Assert.Equal("CONNECT", Text(Settings + "/FBConnectButton/Text"));
        Assert.False(GameHost.Find(Settings + "/Language/LeftButton").GetComponent<Button>().interactable);

        // The right arrow switches the language at once: the Facebook button's label and the word
        // database both change before settings is closed.
        host.Click(Settings + "/Language/RightButton");
        Assert.Equal(WWConstants.Languages.Russian, Sp.currentLanguage);
        Assert.Equal("ВОЙТИ", Text(Settings + "/FBConnectButton/Text"));
        Assert.True(words.IsWordInDB("ИГРА"));
        Assert.False(words.IsWordInDB("GAME"));
        host.Click(Settings + "/BackButton");
        host.Wait(1f);
        // The language code is checked after leaving settings.
        Assert.Equal("ru", Sp.LanguageStr);
        NoErrors();
    }

    [Fact]
    public void MissionsShowProgressFromGameEventsAndAClaimAddsItsReward()
    {
        var host = Start();
        host.Facebook("Mia");
        try
        {
            // Connecting on the start screen completes the Facebook login mission, so it shows a
            // claim button in the missions list.
            host.Click("MainCanvas/FBConnectButton");
            host.Wait(1f);
        }
        finally { host.Facebook(); }
        host.Click("MainCanvas/MissionsButton");
        host.Wait(1f);
        Assert.Equal("Connect to Facebook", Text(Missions + "/List/Mission3/Task"));
        Assert.True(GameHost.Find(Missions + "/List/Mission3/Claim").activeSelf);
        Assert.Equal("0%", Text(Missions + "/List/Mission0/Progress/Percent"));

        int hints = Sp.NumberOfHints;
        host.Click(Missions + "/List/Mission3/Claim/ClaimButton");
        host.Wait(1f);
        // The claim adds the login bonus at once, and the hints popup that follows adds nothing
        // more on OK.
        Assert.Equal(hints + Sp.FBLoginBonusHints, Sp.NumberOfHints);
        host.Click("PortraitCanvas/NewHintsPortraitPopup(Clone)/OkButton");
        host.Wait(2f);
        Assert.NotEqual("Connect to Facebook", Text(Missions + "/List/Mission3/Task"));
        // Once the popup is closed, the claimed mission's slot holds another mission, with no
        // claim button.
        Assert.False(GameHost.Find(Missions + "/List/Mission3").transform.Find("Claim").gameObject.activeSelf);
        Assert.Equal(hints + Sp.FBLoginBonusHints, Sp.NumberOfHints);

        // Recreating with clear brings the claimed mission back once; a later recreation keeps the claim made since.
        var mm = Toolbox.Instance.missionsManager;
        // With clear the login mission shows again, so its slot index can be looked up.
        mm.RecreateAllMissions(true);
        host.Wait(0.5f);
        int fb = mm.currentShowingMissionsList.FindIndex(m => m.id == "MissionLoginToFB");
        mm.MarkMissionAsRewarded("MissionLoginToFB");
        mm.ChangeMissionAsSolvedToNext(fb);
        // Recreating without clear keeps the claim marked since, so the login mission stays out of
        // the list.
        mm.RecreateAllMissions();
        host.Wait(0.5f);
        Assert.DoesNotContain(mm.currentShowingMissionsList, m => m.id == "MissionLoginToFB");
        NoErrors();
    }

    [Fact]
    public void AClaimedMissionIsReplacedByOneNotAlreadyShowing()
    {
        // Score missions up to 2500 come back rewarded from a sync; then each shown mission is claimed, and the
        // first replacement (the 3-spins mission) after it.
        var host = Play.Start();
        var mm = Toolbox.Instance.missionsManager;
        // A score of 2500 and the after-sync marking set the score missions up to it as rewarded
        // before the list is built.
        Sp.AddScore(2500);
        mm.MarkMissionsScoreAfterFBSyncAfterLoad();
        mm.RecreateAllMissions();
        host.Wait(0.5f);
        // Seven claims over six slots: i = 0 to 5 claim each shown mission, and i = 6 claims slot
        // 0 again, which now holds the first replacement.
        for (int i = 0; i < 7; i++)
        {
            mm.MarkMissionAsRewarded(mm.currentShowingMissionsList[i % 6].id);
            mm.ChangeMissionAsSolvedToNext(i % 6);
        }
        var ids = mm.currentShowingMissionsList.Select(m => m.id).ToList();
        // No id may show twice after the replacements.
        Assert.Equal(ids.Distinct(), ids);
        NoErrors();
    }

    [Fact]
    public void ProgressAndScoreKeptOnTheServerComeBackOnAnotherDeviceAfterConnectingInSettings()
    {
        var host = Start();
        host.Facebook("Pat");
        try
        {
            host.Click("MainCanvas/SettingsButton");
            host.Wait(0.5f);
            host.Click(Settings + "/FBConnectButton");
            host.Wait(1f);
            // The server login is made as Facebook, so the unlock and the 700 points that follow
            // belong to this account.
            Assert.True(Toolbox.Instance.parseManager.LoggedAsFB);
            Sp.UnlockNewLevelPack();
            Sp.AddScore(700);
            host.Click(Settings + "/BackButton");
            host.Wait(1f);
            NoErrors();

            // Restarting on a new data folder is another device; the wait covers Play.Start's 3 s
            // plus the start screen's entry.
            host.Execute("restart " + Play.NewDataDir(), Console.Out);
            host.Wait(3f + StartScene.EntryTime + 0.5f);
            host.Click("MainCanvas/LanguagePopup(Clone)/CloseButton");
            host.Wait(1f);
            Assert.Equal("StartScene", host.ActiveScene);
            // The new device starts at pack 0 until the Facebook login loads the account's pack 1
            // and its 700 points.
            Assert.Equal(0, Sp.LastOpenedLevelPack);
            host.Click("MainCanvas/SettingsButton");
            host.Wait(0.5f);
            host.Click(Settings + "/FBConnectButton");
            host.Wait(1f);
            Assert.Equal(1, Sp.LastOpenedLevelPack);
            Assert.Equal(700, Sp.AllScore);
            NoErrors();
        }
        finally { host.Facebook(); }
    }

    [Fact]
    public void AServerUserWithoutAProgressObjectShowsAsAFriendAndGetsOneWhenItLogsIn()
    {
        // Kim's user on the server holds her Facebook id and score but no progress object.
        var kim = Parse.ParseFacebookUtils.LogInAsync("fb-Kim", "", DateTime.Now).Result;
        kim["FBID"] = "fb-Kim";
        kim["Score"] = 50;
        kim.SaveAsync();
        var host = Start();
        // The first account to log in lists the server user among its friends, and that login must
        // raise no error although the user has no progress object.
        host.Facebook("Lee", "Kim");
        try
        {
            host.Click("MainCanvas/FBConnectButton");
            host.Wait(1f);
            Assert.True(Toolbox.Instance.parseManager.LoggedAsFB);
            NoErrors();

            host.Facebook("Kim");
            // The server user then logs in on two new devices: the first finds pack 0 and gets a
            // progress object, so the unlock made there shows as pack 1 on the second.
            for (int device = 0; device < 2; device++)
            {
                host.Execute("restart " + Play.NewDataDir(), Console.Out);
                host.Wait(3f + StartScene.EntryTime + 0.5f);
                host.Click("MainCanvas/LanguagePopup(Clone)/CloseButton");
                host.Click("MainCanvas/FBConnectButton");
                host.Wait(1f);
                Assert.Equal(device, Sp.LastOpenedLevelPack);
                Sp.UnlockNewLevelPack();
                NoErrors();
            }
        }
        finally { host.Facebook(); }
    }

    [Fact]
    public void AFacebookLoginThatFailsOnTheNetworkIsTriedAgainUntilItGetsThrough()
    {
        var host = Start();
        host.Facebook("Ned");
        // The server's Facebook login fails with this network error while it is set.
        Parse.ParseFacebookUtils.TestFailure = new System.Net.WebException("The network is unreachable");
        try
        {
            host.Click("MainCanvas/FBConnectButton");
            host.Wait(1f);
            Assert.False(Toolbox.Instance.parseManager.LoggedAsFB);
            Parse.ParseFacebookUtils.TestFailure = null;
            // Waiting out the connect timeout lets the login be tried again, this time without the
            // failure.
            host.Wait(Sp.ConnectTimeout);
            Assert.True(Toolbox.Instance.parseManager.LoggedAsFB);
            NoErrors();
        }
        finally
        {
            Parse.ParseFacebookUtils.TestFailure = null;
            host.Facebook();
        }
    }

    [Fact]
    public void WhileTheSpecialOfferRunsItsPackShowsTheExtraHintsAndAPaidPurchaseGivesThem()
    {
        var host = Start();
        TimeManager.Instance.ResetTimeStampForKey("SpecialOfferTime", -2 * 24 * 60 * 60);
        host.Click("DownUIBlock/BuyHintsButton");
        host.Wait(0.5f);
        // Putting the offer stamp two days back ends the pause before the offer, so the discount
        // is active when the shop opens.
        Assert.True(Toolbox.Instance.specialOfferManager.DiscountActive);
        string row = Shop + "/Table/Element1";
        Assert.True(GameHost.Find(row + "/SpecialOfferBlock").activeSelf);
        // Only the 30-hint row shows the offer block, in place of its center element, and row 0
        // shows none.
        Assert.False(GameHost.Find(row).transform.Find("CenterElement").gameObject.activeSelf);
        Assert.Equal("+15", Text(row + "/SpecialOfferBlock/PlusHints"));
        host.Wait(1f);
        Assert.StartsWith("23:59:5", Text(row + "/SpecialOfferBlock/Timer/TimerBG/Time"));
        Assert.False(GameHost.Find(Shop + "/Table/Element0").transform.Find("SpecialOfferBlock").gameObject.activeSelf);

        int hints = Sp.NumberOfHints;
        Store.TestAnswerPaid = true;
        try { host.Click(row + "/BuyButton"); }
        finally { Store.TestAnswerPaid = false; }
        // With the paid answer, the row's 30 hints and the offer's 15 are added on the click
        // itself: 30 + 15 = 45.
        Assert.Equal(hints + 45, Sp.NumberOfHints);
        host.Wait(3f);
        // The shop's bottle label is read after 3 s and shows the same 45 more.
        Assert.Equal((hints + 45).ToString(), Text(Shop + "/HintsImage/BottlesText"));
        NoErrors();
    }

    [Fact]
    public void TheLanguageArrowsStopAtTheFirstAndLastLanguages()
    {
        var host = Start();
        host.Click("MainCanvas/SettingsButton");
        host.Wait(0.5f);
        string right = Settings + "/Language/RightButton", left = Settings + "/Language/LeftButton";
        // French is seven steps from English: the eighth click lands on the disabled arrow and
        // changes nothing, so seven left clicks return to English.
        for (int i = 0; i < 8; i++) host.Click(right);
        Assert.Equal(WWConstants.Languages.French, Sp.currentLanguage);
        Assert.False(GameHost.Find(right).GetComponent<Button>().interactable);
        Assert.True(Toolbox.Instance.wordsDBManager.IsWordInDB("JEU"));
        for (int i = 0; i < 7; i++) host.Click(left);
        Assert.Equal(WWConstants.Languages.English, Sp.currentLanguage);
        Assert.False(GameHost.Find(left).GetComponent<Button>().interactable);
        Assert.Equal("CONNECT", Text(Settings + "/FBConnectButton/Text"));
        NoErrors();
    }

    [Fact]
    public void FacebookFriendsMeetOnTheLeaderboardAndTheBookAndTakeTheLeavesSentAndAskedFromTheInbox()
    {
        // Ann plays, sends leaves to Me and asks Me from the inbox, and logs out in settings; Me logs in on the same
        // device.
        var host = Start();
        host.Facebook("Ann", "Me");
        try
        {
            // The first account connects, gains 900 points and opens the levels book before the
            // inbox.
            host.Click("MainCanvas/FBConnectButton");
            host.Wait(1f);
            Assert.True(Toolbox.Instance.facebookManager.UserLoggedIn);
            Sp.AddScore(900);
            host.Click("MainCanvas/PlayButton");
            host.Wait(2f);
            OpenFromBookmark(host, "InboxSwapButton");
            const string inbox = "MainCanvas/InboxCanvas(Clone)/SendCanvas";
            // The send tab's friend list holds one row, the other account.
            Assert.Equal(1, GameHost.Find(inbox + "/Scroll/Content").transform.childCount);
            var inboxScreen = GameHost.Find("MainCanvas/InboxCanvas(Clone)");
            // Turning the inbox off and on checks that its rows and buttons still work after being
            // enabled again.
            inboxScreen.SetActive(false);
            inboxScreen.SetActive(true);
            host.Click(inbox + "/Scroll/Content/FBUserSendLeaves(Clone)");
            Assert.True(GameHost.Find(inbox).transform.Find("SendButton").gameObject.activeSelf);
            host.Click(inbox + "/SelectAllButton");
            host.Click(inbox + "/SendButton");
            // Sending to all swaps the send button for CantSendButton, and asking swaps AskButton
            // for CantAskButton, each with a sent popup to close.
            Assert.True(GameHost.Find(inbox + "/CantSendButton").activeSelf);
            host.Click("MainCanvas/FriendsMessageSentPopup(Clone)/OkButton");
            host.Wait(1f);
            host.Click(inbox + "/AskButton");
            Assert.True(GameHost.Find(inbox + "/CantAskButton").activeSelf);
            host.Click("MainCanvas/FriendsMessageSentPopup(Clone)/OkButton");
            host.Wait(1f);
            host.Click("MainCanvas/InboxCanvas(Clone)/BackButton");
            host.Wait(1f);
            host.Click("MainCanvas/SettingsButton");
            host.Wait(1f);
            // The connect button in settings logs out of both Facebook and the server.
            host.Click(Settings + "/FBConnectButton");
            Assert.False(Toolbox.Instance.facebookManager.UserLoggedIn);
            Assert.False(Toolbox.Instance.parseManager.LoggedAsFB);

            // The second account logs in on the same device with 100 points of its own and the
            // first account listed as its friend.
            host.Facebook("Me", "Ann");
            Sp.AddScore(100);
            host.Click(Settings + "/FBConnectButton");
            host.Wait(1f);
            host.Click(Settings + "/BackButton");
            host.Wait(1f);
            OpenFromBookmark(host, "FBLeadersButton");
            const string board = "PortraitCanvas/FBLeaderboardPortrait(Clone)/TopListCanvas";
            // The leaderboard's top row is the first account with its 900 points, ahead of the
            // 100.
            Assert.Equal("Ann", Text(board + "/Leader1/Name"));
            Assert.Equal("900", Text(board + "/Leader1/Score"));
            host.Click("PortraitCanvas/FBLeaderboardPortrait(Clone)/BackButton");
            host.Wait(1f);
            // The Avas child of pack 0's view holds two entries.
            Assert.Equal(2, GameHost.Find("LevelPackViews Container/LevelPackView 0/Avas").transform.childCount);

            int leaves = Sp.AllLeaves;
            OpenFromBookmark(host, "InboxSwapButton");
            const string got = "MainCanvas/GotFriendsLeavesAndAskForPopup(Clone)";
            // The inbox now opens a popup counting one leaf sent and one request from the first
            // account.
            Assert.Equal("1", GameHost.Find(got + "/SendBlock/Number").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.Equal("1", GameHost.Find(got + "/AskBlock/Number").GetComponent<TMPro.TextMeshProUGUI>().text);
            host.Click(got + "/YesButton");
            host.Wait(2f);
            // Yes takes the sent leaf, adding one, and leaves no app request on Facebook.
            Assert.Equal(leaves + 1, Sp.AllLeaves);
            Assert.Empty(FB.GetAppRequests());
            NoErrors();
        }
        finally { host.Facebook(); }
    }
}
