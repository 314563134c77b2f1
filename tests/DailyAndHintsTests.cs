// The daily puzzle from the bottom block's button through its solve to the day's reward and the wait
// for the next; the free hints of the bottom block (the bag on its timer, the video with no ad) and their popups.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using HM;
using Host;
using UnityEngine;
using Xunit;

public class DailyAndHintsTests
{
    const string Daily = "PortraitCanvas/DailyPuzzlePortraitPopup(Clone)";
    const string NewHints = "PortraitCanvas/NewHintsPortraitPopup(Clone)";

    static StatePersister Sp { get { return Toolbox.Instance.statePersister; } }
    static MainGameManager Game { get { return UnityEngine.Object.FindObjectOfType<MainGameManager>(); } }

    static T Field<T>(object o, string name)
    {
        return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
    }

    static string Text(GameHost host, string path)
    {
        return host.Show(path).Split('"')[1];
    }

    /// <summary>The start screen of a player past the tutorial; setup runs before it loads again.</summary>
    static GameHost Start(Action setup)
    {
        var host = Play.Start();
        host.Wait(StartScene.EntryTime + 0.5f);
        host.Click("MainCanvas/LanguagePopup(Clone)/CloseButton");
        host.Wait(1f);
        Sp.TutorialFinishedAll = true;
        Toolbox.Instance.tutorialManager.currentTutorialStep = WWConstants.TutorialStep.TutorialEnded;
        setup();
        Toolbox.Instance.sceneSwitcher.SwitchToStartScene();
        host.Wait(StartScene.EntryTime + 0.5f);
        return host;
    }

    /// <summary>Drags the tiles of every word of the level, floor after floor.</summary>
    static void SolveAll(GameHost host)
    {
        var solved = Field<List<string>>(Game, "_solvedWordsOnTheFloor");
        var tiles = Field<Dictionary<string, List<BoneController>>>(Game, "_boneControllersToWords");
        for (string word; host.ActiveScene == "MainScene" && (word = Field<List<string>>(Game, "_wordsOnFloor").FirstOrDefault(w => !solved.Contains(w))) != null;)
        {
            host.Drag(tiles[word].Select(b => GameHost.PathOf(b.transform)).ToArray());
            host.Wait(2.5f);
        }
    }

    [Fact]
    public void DailyPuzzleStartsFromItsButtonAndItsSolveGivesTheDaysHintsThenTheNextWaitsForItsPeriod()
    {
        // Past the bag's tutorial too: it shows (and holds the other buttons) the first time the levels scene opens.
        var host = Start(() =>
        {
            Sp.DailyPuzzlePeriodTime = 60;
            Sp.TutorialBagPassed = true;
        });
        int hints = Sp.NumberOfHints, score = Sp.AllScore;
        host.Click("DownUIBlock/BonusPuzzleButton");
        host.Wait(2f);
        Assert.Equal("MainScene", host.ActiveScene);
        Assert.True(Sp.playingDailyPuzzle);
        Assert.Equal(10, UnityEngine.Object.FindObjectsOfType<BoneController>().Length);

        SolveAll(host);
        host.Wait(2f);
        Assert.Equal("LevelsScene", host.ActiveScene);
        Assert.Equal(score + 10, Sp.AllScore);
        Assert.Equal(1, Sp.PlayingDailyPuzzleDayNumber);
        Assert.Equal("You won 1 hint!", Text(host, Daily + "/SolvedContainer/Caption"));
        Assert.Equal("Tomorrow: 2 hints", Text(host, Daily + "/SolvedContainer/SubCaption"));
        Assert.Equal(hints, Sp.NumberOfHints);
        host.Click(Daily + "/SolvedContainer/OkButton");
        host.Wait(2f);
        Assert.Null(GameObject.Find(Daily));
        Assert.Equal(hints + Sp.DailyPuzzleRewards[0], Sp.NumberOfHints);
        Assert.Equal((hints + 1).ToString(), Text(host, "DownUIBlock/BuyHintsButton/hintsNumberText"));
        Assert.StartsWith("0:00:5", Text(host, "DownUIBlock/BonusPuzzleButton/Timer/Clock/Time"));

        // Before the period is over the button shows how long is left; once it is, the popup lets the player go.
        host.Click("DownUIBlock/BonusPuzzleButton");
        host.Wait(1f);
        Assert.Equal("LevelsScene", host.ActiveScene);
        Assert.StartsWith("0:00:5", Text(host, Daily + "/SoonContainer/Timer"));
        Assert.Null(GameObject.Find(Daily + "/SoonContainer/SoonOkButton"));
        host.Wait(60f);
        Assert.Null(GameObject.Find("DownUIBlock/BonusPuzzleButton/Timer/Clock"));
        host.Click(Daily + "/SoonContainer/SoonOkButton");
        host.Wait(1f);
        Assert.Null(GameObject.Find(Daily));
        Assert.Equal(hints + 1, Sp.NumberOfHints);

        host.Click("DownUIBlock/BonusPuzzleButton");
        host.Wait(2f);
        Assert.Equal("MainScene", host.ActiveScene);
        Assert.True(Sp.playingDailyPuzzle);
        Assert.Equal(18, UnityEngine.Object.FindObjectsOfType<BoneController>().Length);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void TheSeventhDaysPuzzleGivesTheWeeksBoxAndDoubleScoreAndTheWeekStartsAgain()
    {
        var host = Start(() =>
        {
            Sp.TutorialBagPassed = true;
            Sp.PlayingDailyPuzzleDayNumber = 6;
        });
        int hints = Sp.NumberOfHints;
        host.Click("DownUIBlock/BonusPuzzleButton");
        host.Wait(4f);
        // The debug build's button solves the level at once (the last day's board has bombs).
        host.Click("Canvas/Buttons/SolveButton");
        host.Wait(3f);
        Assert.Equal("LevelsScene", host.ActiveScene);
        Assert.Equal(0, Sp.PlayingDailyPuzzleDayNumber);
        Assert.True(Sp.doubleScoreEnabled);
        Assert.Equal("Day 7: 10 hints and double score for 24 h", Text(host, Daily + "/LastDayContainer/Caption"));
        host.Click(Daily + "/LastDayContainer/OkButton");
        host.Wait(2f);
        Assert.Equal(hints + Sp.DailyPuzzleRewards[6], Sp.NumberOfHints);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void TheBagGivesItsHintsOnOkAndTheVideoButtonSaysNoVideoIsReady()
    {
        var host = Start(() => Sp.BagAvailTime = 60);
        int hints = Sp.NumberOfHints;
        host.Click("DownUIBlock/BagButton");
        host.Wait(1f);
        Assert.Equal("2 HINTS", Text(host, NewHints + "/FreeHintsBlock/FreeHints"));
        Assert.Equal("A FREE BAG OF HINTS", Text(host, NewHints + "/SubCaption"));
        Assert.Equal(hints, Sp.NumberOfHints);
        host.Click(NewHints + "/OkButton");
        host.Wait(2f);
        Assert.Null(GameObject.Find(NewHints));
        Assert.Equal(hints + Sp.BagHints, Sp.NumberOfHints);
        Assert.Equal((hints + Sp.BagHints).ToString(), Text(host, "DownUIBlock/BuyHintsButton/hintsNumberText"));
        Assert.Equal(1, Sp.MissionOpenFreeBagNumber);
        Assert.StartsWith("0:00:5", Text(host, "DownUIBlock/BagButton/Timer/Clock/Time"));
        // The first bag asks for notifications, once its potions have landed.
        host.Click("MainCanvas/NotifyPopup(Clone)/CloseButton");
        host.Wait(1f);

        host.Click("DownUIBlock/VideoADButton");
        host.Wait(1f);
        Assert.Equal("THE VIDEO IS NOT READY YET", Text(host, NewHints + "/SubCaption"));
        Assert.Null(GameObject.Find(NewHints + "/OkButton"));
        host.Click(NewHints + "/BackButton");
        host.Wait(1f);
        Assert.Null(GameObject.Find(NewHints));
        Assert.Equal(hints + Sp.BagHints, Sp.NumberOfHints);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void FreeHintsWaitForTheirTime_BagBeforeItsPeriodAndVideosAfterTheDaysLast()
    {
        // The bag opened a moment ago: its popup counts down and gives nothing, even by OK at the end; then it opens.
        var host = Start(() =>
        {
            Sp.BagAvailTime = 5;
            TimeManager.Instance.ResetTimeStampForKey("BagTimerTimer");
        });
        int hints = Sp.NumberOfHints;
        host.Click("DownUIBlock/BagButton");
        host.Wait(1f);
        Assert.Equal("NEXT REWARD IN", Text(host, NewHints + "/SubCaption"));
        Assert.StartsWith("0:00:0", Text(host, NewHints + "/SandClock/Timer"));
        Assert.Null(GameObject.Find(NewHints + "/OkButton"));
        host.Wait(5f);
        host.Click(NewHints + "/OkButton");
        host.Wait(1f);
        Assert.Null(GameObject.Find(NewHints));
        Assert.Equal(hints, Sp.NumberOfHints);
        host.Click("DownUIBlock/BagButton");
        host.Wait(1f);
        Assert.Equal("A FREE BAG OF HINTS", Text(host, NewHints + "/SubCaption"));

        // The day's videos all watched: the button counts down to the next period and its popup gives nothing.
        host = Start(() =>
        {
            Sp.VideoAdsDailyNumber = Sp.VideoADHints.Length;
            TimeManager.Instance.ResetTimeStampForKey("VideoADTimer");
        });
        hints = Sp.NumberOfHints;
        Assert.StartsWith("23:59:", Text(host, "DownUIBlock/VideoADButton/Timer/Clock/Time"));
        host.Click("DownUIBlock/VideoADButton");
        host.Wait(1f);
        Assert.Equal("HINTS FOR A VIDEO", Text(host, NewHints + "/FreeHintsBlock/FreeHints"));
        Assert.StartsWith("NO MORE VIDEOS FOR NOW", Text(host, NewHints + "/SubCaption"));
        Assert.StartsWith("23:59:", Text(host, NewHints + "/SandClock/Timer"));
        host.Click(NewHints + "/BackButton");
        host.Wait(1f);
        Assert.Null(GameObject.Find(NewHints));
        Assert.Equal(hints, Sp.NumberOfHints);
        Assert.Empty(Debug.Errors);
    }
}
