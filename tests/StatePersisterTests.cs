/*
 * Checks level-pass bookkeeping and per-language progress in the state persister of a freshly
 * started game.
 */
using HM;
using Xunit;

public class StatePersisterTests
{
    [Fact]
    public void PassedLevelsDecideThePacksNextLevelAndWhetherThePackIsPassed()
    {
        Play.Start();
        var sp = Toolbox.Instance.statePersister;
        sp.SetLevelAsPassed(1, 0);
        sp.SetLevelAsPassed(1, 2);
        Assert.True(sp.IfLevelPassed(1, 2));
        Assert.False(sp.IfLevelPassed(1, 1));
        // With levels 0 and 2 passed, the next level is 1, the first gap, not the level after the
        // highest passed.
        Assert.Equal(1, sp.GetLastNonPassedLevel(1));
        for (int level = 0; level < 10; level++) sp.SetLevelAsPassed(1, level);
        Assert.True(sp.IfLevelPackPassed(1));
        Assert.False(sp.IfLevelPackPassed(0));
    }

    [Fact]
    public void EachLanguageKeepsItsOwnProgress()
    {
        Play.Start();
        var sp = Toolbox.Instance.statePersister;
        sp.CurrentLevelPack = 2;
        // Pack 2 stays with English; Russian starts at pack 0, and switching back restores 2.
        sp.ChangeLanguageTo(WWConstants.Languages.Russian);
        Assert.Equal("ru", sp.LanguageStr);
        Assert.Equal(0, sp.CurrentLevelPack);
        sp.ChangeLanguageTo(WWConstants.Languages.English);
        Assert.Equal(2, sp.CurrentLevelPack);
    }
}
