// Helpers the tests share: a fresh start of the host on its own data folder.
using System;
using System.IO;
using Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
    public static string NewDataDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>Starts the game and waits until the loading scene has handed over to StartScene.</summary>
    public static GameHost Start(string dataDir = null)
    {
        var host = new GameHost(dataDir ?? NewDataDir());
        host.Wait(3f);
        Assert.Equal("StartScene", host.ActiveScene);
        return host;
    }
}
