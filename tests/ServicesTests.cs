/*
 * Checks that marking a send to friend 7 blocks sending but not asking, that the block survives
 * SaveToString and a reload, and that a send time 86400 seconds old no longer blocks.
 */
using System;
using Xunit;

public class ServicesTests
{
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
