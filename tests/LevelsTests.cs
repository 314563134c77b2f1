using System;
using HM;
using Host;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class LevelsTests
{
    readonly ITestOutputHelper _out;
    public LevelsTests(ITestOutputHelper o) { _out = o; }

    static StatePersister Sp { get { return Toolbox.Instance.statePersister; } }

    [Fact]
    public void Explore()
    {
        var host = Play.Start();
        var logos = new Sprite[7];
        for (int i = 0; i < 7; i++) logos[i] = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        Toolbox.Instance.levelsDBManager.levelPackLogos = logos;
        Sp.TutorialFinishedAll = true;
        Sp.TutorialBagPassed = true;
        Toolbox.Instance.sceneSwitcher.SwitchToLevelsScene();
        host.Wait(1.5f);
        _out.WriteLine(host.Show());
        _out.WriteLine(string.Join("\n", Debug.Errors));
        host.Click("Book/RightPageButton");
        host.Wait(1f);
        _out.WriteLine(host.Show());
        _out.WriteLine(string.Join("\n", Debug.Errors));
    }
}
