// Job 14, the tutorial's run after level 4: in the levels scene the lit missions button, the claim of the completed
// tutorial mission, the lit back button, the lit roulette button and its spin, the lit close button and the lit first
// pack end the tutorial.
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
    public void AfterLevelFourTheLitMissionsAndRouletteButtonsLeadToTheTutorialsEnd()
    {
        // As the first four levels leave it (MainTests): the first start's language popup closed, level 4's step
        // with the first three levels passed; its lit home button opens the levels scene.
        var host = Play.Start();
        host.Wait(StartScene.EntryTime + 0.5f);
        host.Click("MainCanvas/LanguagePopup(Clone)/CloseButton");
        Tutorial.currentTutorialStep = Step.Level_4_LightLevelsButton;
        Sp.TutorialFinishedUntillMission = true;
        for (int i = 0; i < 3; i++) Sp.SetLevelAsPassed(0, i);
        Sp.CurrentLevel = 3;
        Toolbox.Instance.sceneSwitcher.SwitchToLevelsScene();
        host.Wait(1f);
        Assert.Equal(Step.ShowLevelsSceneForMission, Tutorial.currentTutorialStep);
        Assert.True(Tutorial.TutorialLightAnimatorActive());

        int hints = Sp.NumberOfHints;
        Tap(host, "MainCanvas/MissionsButton", 1f, Step.ShowMissionsAndTakeTutorialEnd);
        Assert.Contains(Missions + "/List/Mission0/Task: Complete the tutorial", host.Show());
        Tap(host, Missions + "/List/Mission0/Claim/ClaimButton", 1f, Step.ShowHintGreenScreen, false);
        Tap(host, RewardOk, 2f, Step.ShowMissionsLightBackButtonAfterTutorialEnd);
        Tap(host, Missions + "/BackButton", 1f, Step.ShowRouletteTutorial_Phase1_ShowRouletteButton);
        Tap(host, "MainCanvas/RouletteButton", 1f, Step.ShowRouletteTutorial_Phase2_PerformRoulette);
        Tap(host, Roulette + "/SpinButton", 15f, Step.ShowRouletteTutorial_Phase2_PerformRoulette, false);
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
