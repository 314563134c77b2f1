using System;
using Billing;
using Facebook;
using HM;
using Xunit;

public class ServicesTests
{
    [Fact]
    public void AnUnpaidHintPurchaseAddsNothingAndRaisesTheFailure()
    {
        Play.Start();
        var sp = Toolbox.Instance.statePersister;
        int hints = sp.NumberOfHints;
        bool failed = false, bought = false;
        Toolbox.Instance.inAppManager.OnPurchaseFailedAction += () => failed = true;
        Toolbox.Instance.inAppManager.OnBoughtHints += (i, n) => bought = true;
        Toolbox.Instance.inAppManager.BuyHintsByInAppIndex(1);
        Assert.True(failed);
        Assert.False(bought);
        Assert.Equal(hints, sp.NumberOfHints);
    }

    [Fact]
    public void ProgressSavedToTheServerIsFetchedBackOnAnotherDevice()
    {
        FB.LoginAnswer = LoginResult.Success;
        try
        {
            var first = Play.Start();
            Toolbox.Instance.facebookManager.Login();
            first.Wait(1f);
            Assert.True(Toolbox.Instance.parseManager.LoggedAsFB);
            Toolbox.Instance.statePersister.SetLevelAsPassed(0, 3);

            FB.LogOut();
            var second = Play.Start();
            Assert.False(Toolbox.Instance.statePersister.IfLevelPassed(0, 3));
            Toolbox.Instance.facebookManager.Login();
            second.Wait(1f);
            Assert.True(Toolbox.Instance.statePersister.IfLevelPassed(0, 3));
        }
        finally
        {
            FB.LoginAnswer = LoginResult.Cancelled;
            FB.LogOut();
        }
    }

    [Fact]
    public void AFriendCanBeSentLeavesAndAskedOnceADayEach()
    {
        var times = new RequestFriendsTimesInfo("");
        Assert.True(times.UserCanSend("7") && times.UserCanAsk("7"));
        times.MarkSentNow("7");
        Assert.False(times.UserCanSend("7"));
        Assert.True(times.UserCanAsk("7"));
        var reread = new RequestFriendsTimesInfo(times.SaveToString());
        Assert.False(reread.UserCanSend("7"));
        long dayAgo = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 86400;
        Assert.True(new RequestFriendsTimesInfo("7:" + dayAgo + ":0").UserCanSend("7"));
    }
}
