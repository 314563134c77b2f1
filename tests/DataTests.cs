/*
 * Checks that the word database draws words by difficulty from the current language's list files.
 */
using System.IO;
using System.Linq;
using HM;
using Xunit;

public class DataTests
{
    [Fact]
    public void WordsComeFromTheDifficultyRangeOfTheCurrentLanguage()
    {
        Play.Start();
        var words = Toolbox.Instance.wordsDBManager;
        var list = File.ReadAllLines(Path.Combine(UnityEngine.Resources.Root, "WordsDB", "words_5_English.txt")).ToList();
        string word = words.GetWordWithLexxDiff(5, 0, 30);
        int at = list.IndexOf(word.ToLower());
        // A range of 0 to 30 allows only the first 30 percent of the list: with 1000 lines the
        // index must fall in 0 to 299.
        Assert.InRange(at, 0, (int)(list.Count * 0.3f) - 1);
        Assert.True(words.IsWordInDB(word));

        // The narrowest range, the easiest end, gives the first words of the list in turn.
        var easiest = File.ReadAllLines(Path.Combine(UnityEngine.Resources.Root, "WordsDB", "words_3_English.txt"));
        for (int i = 0; i < 3; i++)
            Assert.Equal(easiest[i].ToUpper(), words.GetWordWithLexxDiff(3, 0, 0));
    }
}
