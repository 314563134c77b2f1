using System.IO;
using System.Linq;
using HM;
using I2.Loc;
using Xunit;

public class DataTests
{
    [Fact]
    public void TheCurrentPacksLevelIsLoadedFloorByFloor()
    {
        Play.Start();
        var sp = Toolbox.Instance.statePersister;
        var levels = Toolbox.Instance.levelsDBManager;
        sp.CurrentLevelPack = 4;
        sp.CurrentLevel = 3;
        levels.LoadCurrentPack();
        Assert.Equal(new[] { 12, 6, 3 }, levels.CurrentLevelPosList.Select(f => f.Count));
        Assert.All(levels.CurrentLevelPosList[2], p => Assert.Equal(2f, p.z));
        Assert.Equal(3, levels.CurrentLevelMultiBonesPerLevel);
    }

    [Fact]
    public void WordsComeFromTheDifficultyRangeOfTheCurrentLanguage()
    {
        Play.Start();
        var words = Toolbox.Instance.wordsDBManager;
        var list = File.ReadAllLines(Path.Combine(UnityEngine.Resources.Root, "WordsDB", "words_5_English.txt")).ToList();
        string word = words.GetWordWithLexxDiff(5, 0, 30);
        int at = list.IndexOf(word.ToLower());
        Assert.InRange(at, 0, (int)(list.Count * 0.3f) - 1);
        Assert.True(words.IsWordInDB(word));

        Toolbox.Instance.statePersister.ChangeLanguageTo(WWConstants.Languages.Russian);
        string russian = words.GetWordWithLexxDiff(5, 0, 100);
        Assert.True(russian.All(c => c >= 'А' && c <= 'Я'), russian);
        Assert.True(words.IsWordInDB(russian));
        Assert.False(words.IsWordInDB(word));
        Assert.Equal("неделя", LocalizationManager.GetTranslation("UI/Week"));
    }
}
