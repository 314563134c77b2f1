// The tutorial as a new player meets it: the steps of the first four levels, then in the levels scene the lit
// missions button, the claim of the completed tutorial mission (a tap closes its comment), the lit back button, the
// lit roulette button and its spin, the lit close button and the lit first pack end the tutorial.
using HM;
using Host;
using UnityEngine;
using Xunit;
using Step = WWConstants.TutorialStep;

public class TutorialTests
{
    const string Missions = "PortraitCanvas/MissionsCanvasPortrait(Clone)";
    const string Roulette = "MainCanvas/RoulettePopup(Clone)";
    const string RewardOk = "PortraitCanvas/NewHintsPortraitPopup(Clone)/OkButton";

    static StatePersister Sp { get { return Toolbox.Instance.statePersister; } }
    static TutorialManager Tutorial { get { return Toolbox.Instance.tutorialManager; } }

    /// <summary>Taps the button and waits: the tutorial is then at step, its light on the next button or off.</summary>
    static void Tap(GameHost host, string path, float wait, Step step, bool lit = true)
    {
        host.Click(path);
        host.Wait(wait);
        Assert.Equal(step, Tutorial.currentTutorialStep);
        Assert.Equal(lit, Tutorial.TutorialLightAnimatorActive());
    }

    [Fact]
    public void TheFirstFourLevelsThenTheLitMissionsAndRouletteButtonsLeadToTheTutorialsEnd()
    {
        var host = Play.Start();
        host.Wait(StartScene.EntryTime + 0.5f);
        host.Click("MainCanvas/LanguagePopup(Clone)/CloseButton");
        host.Click("MainCanvas/PlayButton");
        host.Wait(4f);
        var steps = new[] { Step.Level_1_RunShowAllFirstWord, Step.Level_2_RunShowAllOneColored, Step.Level_3_RunShowAllTwoFloors };
        var wins = new[] { Step.Level_1_WinScene, Step.Level_2_WinScene, Step.Level_3_WinScene };
        for (int level = 0; level < 3; level++)
        {
            Assert.Equal(level, Sp.CurrentLevel);
            Assert.Equal(steps[level], Tutorial.currentTutorialStep);
            Assert.True(Tutorial.AnyCommentVisible());
            while (MainTests.OpenWords().Count > 0) MainTests.Solve(host, MainTests.OpenWords()[0]);
            Assert.Equal(wins[level], Tutorial.currentTutorialStep);
            host.Click("WinScreen/NextLevelButton");
            host.Wait(4f);
        }
        Assert.Equal(Step.Level_4_LightLevelsButton, Tutorial.currentTutorialStep);
        Assert.True(Sp.TutorialFinishedUntillMission);
        Assert.True(Sp.IfLevelPassed(0, 2));
        var words = MainTests.OpenWords();
        host.Drag(MainTests.Paths(MainTests.TilesOf(words[0])));
        host.Wait(1f);
        Assert.Equal(words, MainTests.OpenWords());
        Tap(host, "Canvas/Buttons/HomeBookButton", 2f, Step.ShowLevelsSceneForMission);
        Assert.Equal("LevelsScene", host.ActiveScene);

        int hints = Sp.NumberOfHints;
        const string Comment = "Managers/DownCommentUI(Clone)/Body/Text: MISSION COMPLETE! CLAIM YOUR REWARD";
        Tap(host, "MainCanvas/MissionsButton", 1f, Step.ShowMissionsAndTakeTutorialEnd);
        Assert.Contains(Missions + "/List/Mission0/Task: Complete the tutorial", host.Show());
        Assert.Contains(Comment, host.Show());
        // Turning the device back and forth re-places the light, whose rotation handler stays bound once.
        foreach (var turn in new[] { DeviceOrientation.LandscapeLeft, DeviceOrientation.Portrait, DeviceOrientation.LandscapeLeft, DeviceOrientation.Portrait })
        {
            Input.deviceOrientation = turn;
            host.Wait(0.1f);
        }
        var onRotate = GameHost.Find("RotationManager").GetComponent<RotationManager>().onRotateNow;
        Assert.Single((System.Collections.IList)typeof(UnityEngine.Events.UnityEventBase)
            .GetField("listeners", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(onRotate));
        Assert.Contains(Comment, host.Show());
        Tap(host, Missions + "/List/Mission0/Claim/ClaimButton", 1f, Step.ShowHintGreenScreen, false);
        Assert.DoesNotContain(Comment, host.Show());
        Tap(host, RewardOk, 2f, Step.ShowMissionsLightBackButtonAfterTutorialEnd);
        Tap(host, Missions + "/BackButton", 1f, Step.ShowRouletteTutorial_Phase1_ShowRouletteButton);
        Tap(host, "MainCanvas/RouletteButton", 1f, Step.ShowRouletteTutorial_Phase2_PerformRoulette);
        Tap(host, Roulette + "/SpinButton", 25f, Step.ShowRouletteTutorial_Phase2_PerformRoulette, false);
        host.Click(RewardOk);
        Tap(host, RewardOk, 1f, Step.ShowRouletteTutorial_Phase2_PerformRoulette);
        Assert.True(Sp.NumberOfHints > hints + 1);
        Tap(host, Roulette + "/CloseButton", 1f, Step.ShowLevelsSceneFirstPackOnlyAfterRoulette);
        Assert.False(Sp.TutorialFinishedAll);

        Tap(host, "LevelPackViews Container/LevelPackView 0/RoundButton", 4f, Step.TutorialEnded, false);
        Assert.Equal("MainScene", host.ActiveScene);
        Assert.Equal(3, Sp.CurrentLevel);
        Assert.True(Sp.TutorialFinishedAll);
        Assert.True(Sp.TutorialFinishedUntillMission);
        Assert.Empty(Debug.Errors);
    }
}
