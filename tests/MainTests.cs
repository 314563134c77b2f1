using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using HM;
using Host;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class MainTests
{
    readonly ITestOutputHelper output;
    public MainTests(ITestOutputHelper output) { this.output = output; }

    static T Field<T>(object o, string name)
    {
        return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
    }

    static MainGameManager Game { get { return UnityEngine.Object.FindObjectOfType<MainGameManager>(); } }

    static string[] Tiles(string word)
    {
        return Field<Dictionary<string, List<BoneController>>>(Game, "_boneControllersToWords")[word].Select(b => GameHost.PathOf(b.transform)).ToArray();
    }

    static string Frames(GameHost host)
    {
        return string.Concat(host.Show().Split('\n').Where(l => l.Contains("/RegularChar:")).Select(l => l.Length > l.IndexOf(": ") + 2 ? l.Substring(l.IndexOf(": ") + 2) : "_"));
    }

    static GameHost AtLevel(int pack, int level)
    {
        var host = Play.Start();
        var sp = Toolbox.Instance.statePersister;
        sp.TutorialFinishedAll = true;
        Toolbox.Instance.tutorialManager.currentTutorialStep = WWConstants.TutorialStep.TutorialEnded;
        sp.CurrentLevelPack = pack;
        sp.CurrentLevel = level;
        Toolbox.Instance.sceneSwitcher.SwitchToMainScene();
        host.Wait(4f);
        Assert.Equal("MainScene", host.ActiveScene);
        Assert.Equal(WWConstants.GameState.WaitingTurn, sp.gameState);
        return host;
    }

    [Fact]
    public void Explore()
    {
        var host = AtLevel(1, 0);
        var words = Field<List<string>>(Game, "_wordsOnFloor");
        output.WriteLine(string.Join(",", words) + " " + string.Join(" ", Tiles(words[0])));
        output.WriteLine(Frames(host));
        host.Drag(Tiles(words[0]).Reverse().ToArray());
        host.Wait(1f);
        output.WriteLine(Frames(host));
        host.Drag(Tiles(words[0]));
        host.Wait(1.7f);
        output.WriteLine(host.Show());
        output.WriteLine(string.Join("\n", Debug.Errors));
    }
}
