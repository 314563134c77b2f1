/*
 * Drives the game through a GameHost from the start screen and checks the state persister after
 * each step. Each test begins with FirstStart, which closes the language popup shown on a first
 * start. The third test quits and starts again on one data directory to check that progress
 * carries over and that the first-start screens do not come back.
 */
using Host;
using HM;
using UnityEngine;
using Xunit;

public class StartTests
{
    static StatePersister Sp { get { return Toolbox.Instance.statePersister; } }

    /// <summary>Past the start screen's entry and the first start's language popup, closed.</summary>
    static GameHost FirstStart(string dir = null)
    {
        var host = Play.Start(dir);
        // Waiting past StartScene.EntryTime lets the entry finish before the popup is looked for.
        host.Wait(StartScene.EntryTime + 0.5f);
        Assert.NotNull(Object.FindObjectOfType<LanguagePopupController>());
        host.Click("MainCanvas/LanguagePopup(Clone)/CloseButton");
        host.Wait(1f);
        Assert.Null(Object.FindObjectOfType<LanguagePopupController>());
        return host;
    }

    [Fact]
    public void StartScreenButtonsOpenTheirScreensAndPlayTakesANewPlayerToTheFirstLevel()
    {
        var host = FirstStart();
        Assert.True(GameHost.Find("GDPRText").activeSelf);
        // Without a finished tutorial the bottom block with the hints button is absent; the second
        // test shows it once the flag is set.
        Assert.Null(GameObject.Find("DownUIBlock"));
        GameHost.Find("Mage");

        host.Click("MainCanvas/SettingsButton");
        host.Wait(0.5f);
        Assert.Equal(WWConstants.GameState.SettingsScreen, Sp.gameState);
        host.Click("MainCanvas/SettingsCanvas(Clone)/BackButton");
        host.Wait(1f);
        Assert.Null(Object.FindObjectOfType<SettingsCanvasController>());
        Assert.Equal(WWConstants.GameState.WaitingTurn, Sp.gameState);

        host.Click("MainCanvas/MissionsButton");
        // A second press while the screen is still on its way opens no second one.
        host.Click("MainCanvas/MissionsButton");
        host.Wait(0.5f);
        GameHost.Find("PortraitCanvas/MissionsCanvasPortrait(Clone)");
        Assert.Single(Object.FindObjectsOfType<MissionsCanvasController>());
        host.Click("PortraitCanvas/MissionsCanvasPortrait(Clone)/BackButton");
        host.Wait(1f);
        Assert.Empty(Object.FindObjectsOfType<MissionsCanvasController>());

        host.Click("MainCanvas/RouletteButton");
        host.Wait(0.5f);
        Assert.NotNull(Object.FindObjectOfType<PopupRouletteController>());
        host.Click("MainCanvas/RoulettePopup(Clone)/CloseButton");
        host.Wait(1f);
        Assert.Null(Object.FindObjectOfType<PopupRouletteController>());

        host.Facebook("Sue");
        // The try/finally puts back the argument-less Facebook setting even if the click or the
        // wait throws; the asserts after it check that the login reached the Facebook and Parse
        // managers and the saved FBLoginAchieved flag.
        try
        {
            host.Click("MainCanvas/FBConnectButton");
            host.Wait(0.5f);
        }
        finally { host.Facebook(); }
        Assert.True(Toolbox.Instance.facebookManager.UserLoggedIn);
        Assert.True(Toolbox.Instance.parseManager.LoggedAsFB);
        Assert.True(Sp.FBLoginAchieved);

        host.Click("MainCanvas/PlayButton");
        host.Wait(1.5f);
        // A new player's Play leads to MainScene at pack 0, level 0, and the GDPR message is
        // recorded as shown.
        Assert.Equal("MainScene", host.ActiveScene);
        Assert.Equal(0, Sp.CurrentLevelPack);
        Assert.Equal(0, Sp.CurrentLevel);
        Assert.True(Sp.GDPRMessageShowed);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void WithTheTutorialFinishedTheBottomBlockOpensTheShopAndPlayGoesToTheLevelsBook()
    {
        var host = FirstStart();
        // Setting the flag and then reloading the start scene, with a fresh wait past its entry,
        // lets the start screen read the finished tutorial.
        Sp.TutorialFinishedAll = true;
        Toolbox.Instance.sceneSwitcher.SwitchToStartScene();
        host.Wait(StartScene.EntryTime + 0.5f);
        Assert.True(GameHost.Find("DownUIBlock").activeSelf);
        Assert.Equal(Sp.NumberOfHints.ToString(), GameHost.Find("DownUIBlock/BuyHintsButton/hintsNumberText").GetComponent<TextMesh>().text);

        host.Click("DownUIBlock/BuyHintsButton");
        host.Wait(0.5f);
        Assert.NotNull(Object.FindObjectOfType<ShopCanvasController>());
        host.Click("MainCanvas/ShopCanvas(Clone)/BackButton");
        host.Wait(1f);
        Assert.Null(Object.FindObjectOfType<ShopCanvasController>());
        Assert.Equal(WWConstants.GameState.WaitingTurn, Sp.gameState);

        host.Click("MainCanvas/PlayButton");
        host.Wait(1.5f);
        // With the tutorial finished, Play opens LevelsScene instead of MainScene.
        Assert.Equal("LevelsScene", host.ActiveScene);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void ASecondStartOnTheSameDataContinuesWhereTheFirstStopped()
    {
        // Both starts share this data directory, so the second one reads what the first saved.
        string dir = Play.NewDataDir();
        var host = FirstStart(dir);
        Sp.SetLevelAsPassed(0, 0);
        Sp.SetLevelAsPassed(0, 1);
        Sp.AddScore(250);
        Sp.AddHint(3);
        host.Click("MainCanvas/PlayButton");
        host.Wait(1.5f);
        // With levels 0 and 1 passed, Play opens level 2, the level after them.
        Assert.Equal(2, Sp.CurrentLevel);
        host.Quit();

        Play.Start(dir).Wait(StartScene.EntryTime + 0.5f);
        // The second start counts as session 2 and shows neither the language popup nor the GDPR
        // text again.
        Assert.Equal(2, Sp.SessionCounter);
        Assert.Null(Object.FindObjectOfType<LanguagePopupController>());
        Assert.Null(GameObject.Find("GDPRText"));
        Assert.Equal(250, Sp.AllScore);
        // 8 hints means the player held 5 before the 3 added.
        Assert.Equal(8, Sp.NumberOfHints);
        Assert.True(Sp.IfLevelPassed(0, 1));
        Assert.Equal(2, Sp.CurrentLevel);
        Assert.True(Sp.IfCurrentLevelSaved());
        Assert.Empty(Debug.Errors);
    }
}
