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

public class ScreensTests
{
    const string Shop = "MainCanvas/ShopCanvas(Clone)";
    const string Settings = "MainCanvas/SettingsCanvas(Clone)";
    const string Missions = "PortraitCanvas/MissionsCanvasPortrait(Clone)";

    static StatePersister Sp { get { return Toolbox.Instance.statePersister; } }

    static void NoErrors() { Assert.True(Debug.Errors.Count == 0, string.Join("\n", Debug.Errors)); }

    static string Text(string path) { return GameHost.Find(path).GetComponent<Text>().text; }

    /// <summary>The start screen past its entry and the first start's language popup; with tutorialDone, as for a
    /// player who has finished the tutorial (the start screen is loaded again).</summary>
    static GameHost Start(bool tutorialDone)
    {
        var host = Play.Start();
        host.Wait(StartScene.EntryTime + 0.5f);
        host.Click("MainCanvas/LanguagePopup(Clone)/CloseButton");
        host.Wait(1f);
        if (tutorialDone)
        {
            Sp.TutorialFinishedAll = true;
            Toolbox.Instance.sceneSwitcher.SwitchToStartScene();
            host.Wait(StartScene.EntryTime + 0.5f);
        }
        return host;
    }

    /// <summary>Facebook's stand-in answers a login with this player (an id of its own, so the server's users of
    /// other tests are not met) and these friends.</summary>
    static void FacebookPlayer(params string[] friends)
    {
        string id = Guid.NewGuid().ToString("N");
        FB.LogOut();
        FB.LoginAnswer = LoginResult.Success;
        FB.Me = new FBUser { id = id, name = "Me", picurl = "" };
        FB.Friends.Clear();
        foreach (string name in friends) FB.Friends.Add(new FBUser { id = id + name, name = name, picurl = "" });
    }

    static void FacebookOff()
    {
        FB.LogOut();
        FB.LoginAnswer = LoginResult.Cancelled;
        FB.Friends.Clear();
    }

    [Fact]
    public void ShopShowsPricesAndUnpaidPurchasesGrantNothing()
    {
        var host = Start(true);
        int hints = Sp.NumberOfHints;
        host.Click("DownUIBlock/BuyHintsButton");
        host.Wait(0.5f);
        Assert.Equal("0.99 USD", Text(Shop + "/Table/Element0/BuyButton/Price"));
        Assert.Equal("30", Text(Shop + "/Table/Element1/HintsNumber"));
        Assert.Equal("19.99 USD", Text(Shop + "/BigInapp/BuyButton/Price"));
        Assert.Equal("+5 spins", Text(Shop + "/BigInapp/Spins"));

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
        Assert.Null(UnityEngine.Object.FindObjectOfType<VipPopupController>());
        Assert.False(Sp.SubscriptionActive);
        Assert.Equal(hints, Sp.NumberOfHints);

        // The restore button is hidden whenever the shop opens; its handler is called as the button would.
        int restores = Store.RestoresAsked;
        UnityEngine.Object.FindObjectOfType<ShopCanvasController>().RestorePurchasesPressed();
        Assert.Equal(restores + 1, Store.RestoresAsked);
        Assert.False(Sp.SubscriptionActive);

        host.Click(Shop + "/BackButton");
        host.Wait(1f);
        Assert.Null(UnityEngine.Object.FindObjectOfType<ShopCanvasController>());
        Assert.Equal(WWConstants.GameState.WaitingTurn, Sp.gameState);
        NoErrors();
    }

    [Fact]
    public void SettingsSwitchesAndButtonsChangeWhatIsKept()
    {
        var host = Start(true);
        host.Click("MainCanvas/SettingsButton");
        host.Wait(0.5f);
        host.Click(Settings + "/MusicButton");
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
        Assert.False(GameHost.Find(Settings + "/Haptics/HapticsButton").transform.Find("Galka").gameObject.activeSelf);
        host.Click(Settings + "/Notifications/NotificationsButton");
        Assert.False(Sp.NotificationsEnabledByUser);
        host.Click(Settings + "/Notifications/NotificationsButton");
        Assert.Equal("app-settings:", Application.OpenedURLs.Last());

        host.Click(Settings + "/RateUsButton");
        Assert.Equal(Sp.ShareAndroidURL, Application.OpenedURLs.Last());
        Assert.False(Sp.RateUsCanShowStars);
        host.Click(Settings + "/EmailButton");
        Assert.Equal(Sp.SupportEmail, ((MailShareComposer)NPBinding.Sharing.Shown.Last()).ToRecipients.Single());

        FacebookPlayer();
        try
        {
            host.Click(Settings + "/FBConnectButton");
            host.Wait(0.5f);
            Assert.True(Sp.FBLoginAchieved);
            Assert.Equal("LOG OUT", Text(Settings + "/FBConnectButton/Text"));
            host.Click(Settings + "/FBConnectButton");
            host.Wait(0.1f);
            Assert.False(Toolbox.Instance.facebookManager.UserLoggedIn);
            Assert.Equal("CONNECT", Text(Settings + "/FBConnectButton/Text"));
        }
        finally { FacebookOff(); }

        Sp.AddScore(300);
        host.Click(Settings + "/ResetProgressButton");
        host.Wait(1f);
        Assert.Null(UnityEngine.Object.FindObjectOfType<SettingsCanvasController>());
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
        var host = Start(true);
        var words = Toolbox.Instance.wordsDBManager;
        Assert.True(words.IsWordInDB("GAME"));
        host.Click("MainCanvas/SettingsButton");
        host.Wait(0.5f);
        Assert.Equal("CONNECT", Text(Settings + "/FBConnectButton/Text"));
        Assert.False(GameHost.Find(Settings + "/Language/LeftButton").GetComponent<Button>().interactable);

        host.Click(Settings + "/Language/RightButton");
        Assert.Equal(WWConstants.Languages.Russian, Sp.currentLanguage);
        Assert.Equal("ВОЙТИ", Text(Settings + "/FBConnectButton/Text"));
        Assert.True(words.IsWordInDB("ИГРА"));
        Assert.False(words.IsWordInDB("GAME"));
        host.Click(Settings + "/BackButton");
        host.Wait(1f);
        Assert.Equal("ru", Sp.LanguageStr);
        NoErrors();
    }

    [Fact]
    public void MissionsShowProgressFromGameEventsAndAClaimAddsItsReward()
    {
        var host = Start(false);
        FacebookPlayer();
        try
        {
            host.Click("MainCanvas/FBConnectButton");
            host.Wait(1f);
        }
        finally { FacebookOff(); }
        host.Click("MainCanvas/MissionsButton");
        host.Wait(1f);
        Assert.Equal("Connect to Facebook", Text(Missions + "/List/Mission3/Task"));
        Assert.True(GameHost.Find(Missions + "/List/Mission3/Claim").activeSelf);
        Assert.Equal("0%", Text(Missions + "/List/Mission0/Progress/Percent"));

        int hints = Sp.NumberOfHints;
        host.Click(Missions + "/List/Mission3/Claim/ClaimButton");
        host.Wait(1f);
        Assert.Equal(hints + Sp.FBLoginBonusHints, Sp.NumberOfHints);
        host.Click("PortraitCanvas/NewHintsPortraitPopup(Clone)/OkButton");
        host.Wait(2f);
        Assert.NotEqual("Connect to Facebook", Text(Missions + "/List/Mission3/Task"));
        Assert.False(GameHost.Find(Missions + "/List/Mission3/Claim").activeSelf);
        Assert.Equal(hints + Sp.FBLoginBonusHints, Sp.NumberOfHints);
        NoErrors();
    }
}
