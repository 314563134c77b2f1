/*
 * Exercises the popups around the start and main screens through clicks on a host started by
 * Play.Start: the roulette and its reward, the spin refill timer, the pot's leaves-for-hints
 * exchange, the popup queue and the language chooser. Start closes the first-run language popup
 * and, for a player past the tutorial, runs the setup on StatePersister and loads the start screen
 * again after it. Most checks read StatePersister values and UI text, and each test ends with an
 * empty error log.
 */
using System;
using HM;
using Host;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PopupsTests
{
    static StatePersister Sp { get { return Toolbox.Instance.statePersister; } }
    static PopupManager Pm { get { return Toolbox.Instance.popupManager; } }

    static string TextAt(string path) { return GameHost.Find(path).GetComponent<Text>().text; }

    /// <summary>The start screen after the first start's language popup, closed; then, for a player past the
    /// tutorial (setup run before the screen loads again), the start screen once more.</summary>
    static GameHost Start(bool tutorialFinished, Action setup = null)
    {
        var host = Play.Start();
        host.Wait(StartScene.EntryTime + 0.5f);
        host.Click("MainCanvas/LanguagePopup(Clone)/CloseButton");
        host.Wait(1f);
        // A player still in the tutorial gets the screen as it is after the language popup, with
        // no reload.
        if (!tutorialFinished) return host;
        Sp.TutorialFinishedAll = true;
        setup?.Invoke();
        // The wait after the reload covers the start screen's entry time plus half a second.
        Toolbox.Instance.sceneSwitcher.SwitchToStartScene();
        host.Wait(StartScene.EntryTime + 0.5f);
        return host;
    }

    [Fact]
    public void RouletteFirstSpinWinsHintsThatItsRewardPopupAddsOnce()
    {
        var host = Start(true);
        host.Click("MainCanvas/RouletteButton");
        host.Wait(0.5f);
        // A player just past the tutorial starts with one spin.
        Assert.Equal(1, Sp.NumberOfSpins);
        Assert.Equal("You have 1 spin", TextAt("MainCanvas/RoulettePopup(Clone)/YouHaveText"));
        int hints = Sp.NumberOfHints;

        host.Click("MainCanvas/RoulettePopup(Clone)/SpinButton");
        // The spin is taken on the click itself, before the wheel turns.
        Assert.Equal(0, Sp.NumberOfSpins);
        host.Wait(25f);
        const string reward = "PortraitCanvas/NewHintsPortraitPopup(Clone)";
        // The reward text starts with the number won, as in 2 HINTS, so its first space-separated
        // word is parsed.
        int won = int.Parse(TextAt(reward + "/FreeHintsBlock/FreeHints").Split(' ')[0]);
        Assert.True(won > 0);
        // Stopping the wheel adds nothing yet; the hints wait for the reward popup's OK.
        Assert.Equal(hints, Sp.NumberOfHints);
        host.Click(reward + "/OkButton");
        // The second OK comes before the popup has closed, and the count after it shows the reward
        // was added just once.
        host.Click(reward + "/OkButton");
        host.Wait(1f);
        Assert.Equal(hints + won, Sp.NumberOfHints);
        Assert.Null(GameObject.Find(reward));
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void RouletteSpinsComeBackOnlyOnceTheRefillTimeHasPassed()
    {
        var host = Start(true);
        Sp.RouletteTimeToAddSpins = 120;
        host.Click("MainCanvas/RouletteButton");
        host.Click("MainCanvas/RoulettePopup(Clone)/SpinButton");
        host.Wait(25f);
        host.Click("PortraitCanvas/NewHintsPortraitPopup(Clone)/OkButton");
        host.Wait(1f);
        const string spin = "MainCanvas/RoulettePopup(Clone)/SpinButton";
        Assert.False(GameHost.Find(spin).GetComponent<Button>().interactable);
        // Counted from the spin, 25 + 1 s have passed, so about 94 s of the 120 s remain and the
        // timer reads 0:01:xx.
        Assert.StartsWith("0:01:", TextAt(spin + "/Timer"));
        Assert.Equal("No free spins", TextAt("MainCanvas/RoulettePopup(Clone)/YouDontHaveText"));

        // At 106 s since the spin the 120 s refill is not yet due; 30 s more bring it to 136 s,
        // and the spin is back.
        host.Wait(80f);
        Assert.Equal(0, Sp.NumberOfSpins);
        host.Wait(30f);
        Assert.Equal(1, Sp.NumberOfSpins);

        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void PotPopupPagesLeftAndRightTurnsLeavesIntoHintsAndSwapsToTheInbox()
    {
        var host = Start(true, () =>
        {
            Sp.TutorialRewardPotPassed = true;
            Sp.AllLeaves = 25;
        });
        Toolbox.Instance.sceneSwitcher.SwitchToMainScene();
        host.Wait(2f);
        int hints = Sp.NumberOfHints;

        host.Click("Canvas/Buttons/Pot");
        host.Wait(0.5f);
        const string popup = "Canvas/PotPopup(Clone)";
        // 25 leaves against a cost of 10 are shown as 25/10.
        Assert.Equal("25/10", GameHost.Find(popup + "/Page1/Number").GetComponent<TextMeshProUGUI>().text);
        Assert.False(GameHost.Find(popup + "/LeftButton").GetComponent<Button>().interactable);
        host.Click(popup + "/RightButton");
        Assert.Null(GameObject.Find(popup + "/Page1"));
        GameHost.Find(popup + "/Page2");
        host.Click(popup + "/LeftButton");
        Assert.Null(GameObject.Find(popup + "/Page2"));
        host.Click(popup + "/Page1/YesButton");
        host.Wait(1f);
        Assert.Null(GameObject.Find(popup));
        // Yes spends leaves in tens: 25 leaves give 2 hints and leave 5.
        Assert.Equal(5, Sp.AllLeaves);
        Assert.Equal(hints + 2, Sp.NumberOfHints);
        Assert.Equal(WWConstants.GameState.WaitingTurn, Sp.gameState);

        host.Click("Canvas/Buttons/Pot");
        host.Wait(0.5f);
        // With fewer leaves than the cost, the 5 is wrapped in a color tag and Yes cannot be
        // pressed.
        Assert.Equal("<#FFFEC0>5</color>/10", GameHost.Find(popup + "/Page1/Number").GetComponent<TextMeshProUGUI>().text);
        Assert.False(GameHost.Find(popup + "/Page1/YesButton").GetComponent<Button>().interactable);
        host.Click(popup + "/RightButton");
        host.Click(popup + "/Page2/SwapButton");
        host.Wait(1f);
        Assert.Null(GameObject.Find(popup));
        GameHost.Find("Canvas/InboxCanvas(Clone)");
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void QueuedPopupsShowOneAfterAnotherAndDoWhatTheirButtonsSay()
    {
        var host = Start(true, () =>
        {
            // Setup queues four popups for the reload: the new pack's news, rate us, the
            // notification permission and, after the discount check, the special offer.
            Sp.UnlockNewLevelPack();
            Pm.ShowRateUsPopupWhenPossible();
            Pm.ShowAskNotificationPermissionPopupWhenPossible();
            // The pause before the first special offer (two days) is over.
            TimeManager.Instance.ResetTimeStampForKey("SpecialOfferTime", -2 * 24 * 60 * 60);
            Toolbox.Instance.specialOfferManager.CheckAndSwitchDiscountState();
        });
        // They show one at a time in the order rate, notifications, offer, news, each once the
        // previous one is closed.
        host.Click("MainCanvas/RatePopup(Clone)/RateButton");
        host.Wait(1f);
        Assert.Contains(Sp.ShareAndroidURL, Application.OpenedURLs);
        Assert.False(Sp.RateUsCanShowStars);

        host.Click("MainCanvas/NotifyPopup(Clone)/AllowButton");
        host.Wait(1f);
        Assert.True(Sp.NotificationPermissionsAsked);

        const string offer = "MainCanvas/OfferPopup(Clone)";
        Assert.StartsWith("23:59:", TextAt(offer + "/Timer/Text"));
        // Buy on the offer does not close it here, so its close button is needed to move on.
        host.Click(offer + "/BuyButton");
        host.Wait(1f);
        GameHost.Find(offer);
        host.Click(offer + "/CloseButton");
        host.Wait(1f);
        Assert.Null(GameObject.Find(offer));

        Assert.Equal("New level packs are here! Open the book and play.", TextAt("MainCanvas/NewsPopup(Clone)/Text"));
        host.Click("MainCanvas/NewsPopup(Clone)/OkButton");
        host.Wait(1f);
        Assert.Null(GameObject.Find("MainCanvas/NewsPopup(Clone)"));

        // These two popups are shown directly, not queued, and each is closed with its own button.
        Pm.ShowNoInternetPopup();
        host.Click("MainCanvas/NoInternetPopup(Clone)/OkButton");
        host.Wait(1f);
        Pm.ShowWentWrongPopup();
        host.Click("MainCanvas/WentWrongPopup(Clone)/CloseButton");
        host.Wait(1f);
        Assert.Null(GameObject.Find("MainCanvas/WentWrongPopup(Clone)"));

        // An offer with two seconds left shows its last second and closes when it is up.
        TimeManager.Instance.ResetTimeStampForKey("SpecialOfferTime", 2 - 24 * 60 * 60);
        Pm.ShowOfferPopup();
        host.Wait(1.5f);
        // 0.5 s of the 2 s remain, and the timer reads 0:00:01.
        Assert.Equal("0:00:01", TextAt(offer + "/Timer/Text"));
        Assert.True(GameHost.Find(offer + "/BuyButton").GetComponent<Button>().interactable);
        host.Wait(2f);
        Assert.Null(GameObject.Find(offer));

        // A rate popup queued behind another shows once that one is closed.
        Pm.ShowAskNotificationPermissionPopupWhenPossible();
        Pm.ShowRateUsPopupWhenPossible();
        // Notifications was queued first, so it shows first and rate us waits behind it.
        Pm.ShowNextPopupFromQueue();
        host.Click("MainCanvas/NotifyPopup(Clone)/CloseButton");
        host.Wait(1f);
        GameHost.Find("MainCanvas/RatePopup(Clone)");
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void LanguagePopupPreviewsEachLanguageAndOnlyYesKeepsIt()
    {
        var host = Play.Start();
        host.Wait(StartScene.EntryTime + 0.5f);
        const string popup = "MainCanvas/LanguagePopup(Clone)";
        // English is first in the list, so the left arrow starts disabled, and a right click
        // previews Russian at once.
        Assert.False(GameHost.Find(popup + "/LeftButton").GetComponent<Button>().interactable);
        host.Click(popup + "/RightButton");
        Assert.Equal(WWConstants.Languages.Russian, Sp.currentLanguage);
        host.Click(popup + "/CloseButton");
        host.Wait(1f);
        // Closing without Yes brings back the language that was in use before the preview.
        Assert.Equal(WWConstants.Languages.English, Sp.currentLanguage);

        Pm.ShowLanguagePopup();
        host.Wait(0.5f);
        host.Click(popup + "/RightButton");
        host.Click(popup + "/RightButton");
        // Two right steps from English reach Belarusian, and Yes keeps it.
        host.Click(popup + "/YesButton");
        host.Wait(1f);
        Assert.Null(GameObject.Find(popup));
        Assert.Equal(WWConstants.Languages.Belarusian, Sp.currentLanguage);
        Assert.Empty(Debug.Errors);
    }
}
