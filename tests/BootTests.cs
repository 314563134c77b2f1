/*
 * Checks boot timing on a fresh data folder: at 1.2 s the loading scene is still active, and by
 * 2.7 s the start scene has replaced it.
 */
using Host;
using UnityEngine;
using Xunit;

public class BootTests
{
    [Fact]
    public void LoadingSceneHandsOverToStartSceneOnlyAfterItsMinimumAnimationTime()
    {
        var host = new GameHost(Play.NewDataDir());
        host.Wait(1.2f);
        Assert.Equal(Scenes.Loading, host.ActiveScene);
        host.Wait(1.5f);
        Assert.Equal("StartScene", host.ActiveScene);
        Assert.Empty(Debug.Errors);
    }
}
