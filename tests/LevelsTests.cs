/*
 * Drives the levels scene's book through clicks and drags, on a host whose saved state sets how
 * many packs are open. OpenLevels writes the tutorial flags and pack unlocks through
 * StatePersister, quits, and starts again on the same data folder, so the levels scene reads them
 * back as a returning player's state. The tests then check the page text, pack names, page button
 * states, pack starts and the people counter fed from server rows.
 */
using HM;
using Host;
using UnityEngine;
using Xunit;

public class LevelsTests
{
    const string Views = "LevelPackViews Container/LevelPackView ";

    static StatePersister Sp { get { return Toolbox.Instance.statePersister; } }

    /// <summary>A returning player who has finished the tutorial and opened packs 0 to lastOpened, in the levels
    /// scene once its book has opened.</summary>
    static GameHost OpenLevels(int lastOpened)
    {
        string dir = Play.NewDataDir();
        var first = Play.Start(dir);
        Sp.TutorialFinishedAll = true;
        Sp.TutorialBagPassed = true;
        // Each call opens one more pack, so 6 leaves packs 0 to 6 open and 0 leaves only the
        // first.
        for (int i = 0; i < lastOpened; i++) Sp.UnlockNewLevelPack();
        first.Quit();
        // The second start reuses dir, so what the first run saved is read back on load.
        var host = Play.Start(dir);
        Toolbox.Instance.sceneSwitcher.SwitchToLevelsScene();
        host.Wait(1f);
        Assert.Equal("LevelsScene", host.ActiveScene);
        return host;
    }

    /// <summary>
    /// Reads the page indicator as shown, in the form current/total.
    /// </summary>
    static string PageText { get { return GameHost.Find("Book/PagesIndicator/PageText").GetComponent<UnityEngine.UI.Text>().text; } }

    [Fact]
    public void PlayerPagesThroughTheBookPicksAPackThatStartsAndGoesBackToTheStart()
    {
        var host = OpenLevels(6);
        string shown = host.Show();
        Assert.Contains("Book/PagesIndicator/PageText: 1/2", shown);
        Assert.Contains(Views + "0/PackName: First Steps", shown);
        Assert.Contains(Views + "5/PackName: High\\nTower", shown);

        host.Click("Book/RightPageButton");
        host.Wait(1f);
        shown = host.Show();
        Assert.Contains("Book/PagesIndicator/PageText: 2/2", shown);
        Assert.Contains(Views + "0/PackName: Grand\\nFinale", shown);
        Assert.DoesNotContain(Views + "1/", shown);

        // A drag from the swipe area toward the right button turns back a page, and a drag toward
        // the left button turns forward.
        host.Drag("Book/SwipeDetector", "Book/RightPageButton");
        host.Wait(1f);
        Assert.Equal("1/2", PageText);
        host.Drag("Book/SwipeDetector", "Book/LeftPageButton");
        host.Wait(1f);
        Assert.Equal("2/2", PageText);

        // A second press of missions while its screen is on its way opens no second one.
        host.Click("MainCanvas/MissionsButton");
        host.Click("MainCanvas/MissionsButton");
        host.Wait(1f);
        Assert.Single(Object.FindObjectsOfType<MissionsCanvasController>());
        host.Click("PortraitCanvas/MissionsCanvasPortrait(Clone)/BackButton");
        host.Wait(1f);

        host.Click("MainCanvas/BackButton");
        host.Wait(1f);
        Assert.Equal("StartScene", host.ActiveScene);

        Toolbox.Instance.sceneSwitcher.SwitchToLevelsScene();
        host.Wait(1f);
        // View 1 on the first page is the second pack, which OpenLevels(6) left open, so it starts
        // and becomes the current pack.
        host.Click(Views + "1/RoundButton");
        host.Wait(1f);
        Assert.Equal("MainScene", host.ActiveScene);
        Assert.Equal(1, Sp.CurrentLevelPack);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void ThePeopleIndicatorShowsThePagesPlayersFromTheServerWhoseRowForPageZeroIsLeftOut()
    {
        var zero = new Parse.ParseObject("UsersOnPages");
        zero["page"] = 0;
        zero["numberofusers"] = 7;
        zero.SaveAsync();
        var first = new Parse.ParseObject("UsersOnPages");
        first["page"] = 1;
        first["numberofusers"] = 1500;
        first.SaveAsync();
        var host = OpenLevels(0);
        host.Facebook("Ivy");
        try
        {
            Toolbox.Instance.facebookManager.Login();
            host.Wait(1f);
            // Page 1's 1500 users are written as 1K at the start of the indicator's text.
            Assert.StartsWith("1K ", GameHost.Find("Book/PeopleIndicator/numberText").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Empty(Debug.Errors);
        }
        finally
        {
            // The two server rows are deleted here even when an assertion above fails.
            host.Facebook();
            zero.DeleteAsync();
            first.DeleteAsync();
        }
    }

    [Fact]
    public void SideButtonsStopAtTheBooksEndsAndALockedPackDoesNotStart()
    {
        var host = OpenLevels(0);
        var left = GameHost.Find("Book/LeftPageButton").GetComponent<LeftRightBookButtonController>();
        var right = GameHost.Find("Book/RightPageButton").GetComponent<LeftRightBookButtonController>();
        // With only pack 0 open the book starts on page 1 with the left button disabled, so the
        // left click and the backward drag both leave the page at 1/2.
        Assert.Equal(LeftRightBookButtonController.ButtonState.LeftDisabled, left.State);
        host.Click("Book/LeftPageButton");
        host.Drag("Book/SwipeDetector", "Book/RightPageButton");
        host.Wait(1f);
        Assert.Equal("1/2", PageText);

        // The canvas with the scene's buttons manager goes off and on again: the page buttons still turn pages.
        var canvas = GameHost.Find("MainCanvas");
        // The canvas stays off for 0.1 s, so its components are disabled and enabled again before
        // the next click.
        canvas.SetActive(false);
        host.Wait(0.1f);
        canvas.SetActive(true);
        host.Click("Book/RightPageButton");
        host.Wait(1f);
        Assert.Equal("2/2", PageText);
        Assert.Equal(LeftRightBookButtonController.ButtonState.LeftEnabled, left.State);
        Assert.Equal(LeftRightBookButtonController.ButtonState.RightDisabled, right.State);
        host.Click("Book/RightPageButton");
        host.Wait(1f);
        Assert.Equal("2/2", PageText);

        // Page 2's view 0 holds a pack that OpenLevels(0) left locked, so its button leaves both
        // the scene and the current pack unchanged.
        host.Click(Views + "0/RoundButton");
        host.Wait(1f);
        Assert.Equal("LevelsScene", host.ActiveScene);
        Assert.Equal(0, Sp.CurrentLevelPack);
        Assert.Empty(Debug.Errors);
    }
}
