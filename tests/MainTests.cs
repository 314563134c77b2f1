// Playing a level, the win and unlock screens and the in-level hint: through the host's commands on MainScene, the
// level's words read from MainGameManager's own lists.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using HM;
using Host;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;
using GameState = WWConstants.GameState;

/// <summary>
/// Plays levels through the host's drag, click, wait and show commands, then checks the outcome two
/// ways: by reading MainGameManager's fields through reflection, and by parsing the text that
/// `show` prints. Every test starts with AtLevel, which stores a pack and level for a player past
/// the tutorial and loads MainScene. Solve drags a word's tiles in the order TilesOf holds them and
/// then waits for the board to settle. OpenWords compares the floor's words with its solved words,
/// so each check follows the game's own progress. RestartUntil retries random boards until a wanted
/// feature shows up.
/// </summary>
public class MainTests
{
    static T Field<T>(object o, string name)
    {
        // GetField returns null when no instance field has this name, so a wrong name fails here
        // with a NullReferenceException rather than a clear message.
        return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
    }

    /// <summary>
    /// The manager is looked up on every read, so after a restart or a scene switch the tests see
    /// the new manager instead of a destroyed one.
    /// </summary>
    static MainGameManager Game { get { return Object.FindObjectOfType<MainGameManager>(); } }
    static StatePersister Sp { get { return Toolbox.Instance.statePersister; } }

    internal static List<BoneController> TilesOf(string word)
    {
        // Throws KeyNotFoundException for a word that is not on the level; the assertion on the
        // Char texts in the first test shows the list follows the word's spelling.
        return Field<Dictionary<string, List<BoneController>>>(Game, "_boneControllersToWords")[word];
    }

    internal static string[] Paths(IEnumerable<BoneController> tiles)
    {
        return tiles.Select(b => GameHost.PathOf(b.transform)).ToArray();
    }

    /// <summary>The unsolved words of the open floor.</summary>
    internal static List<string> OpenWords()
    {
        var solved = Field<List<string>>(Game, "_solvedWordsOnTheFloor");
        // Keeps the floor's order and drops solved words, so OpenWords()[0] is always the first
        // unsolved word.
        return Field<List<string>>(Game, "_wordsOnFloor").Where(w => !solved.Contains(w)).ToList();
    }

    /// <summary>The letters the words view shows, opened or hinted ('_' for an empty frame), as `show` lists them.</summary>
    static string Frames(GameHost host)
    {
        // A frame line ending in ": " is an empty frame and becomes '_', otherwise the text after
        // ": " is taken; for example "…/RegularChar: C" and "…/HintChar: " give "C_", so Length
        // counts every frame.
        return string.Concat(host.Show().Split('\n').Where(l => l.Contains("/RegularChar:") || l.Contains("/HintChar:"))
            .Select(l => l.EndsWith(": ") ? "_" : l.Substring(l.IndexOf(": ") + 2)));
    }

    /// <summary>The letters of the opened words, as `show` lists them.</summary>
    static string Opened(GameHost host)
    {
        // Only regular characters count here, so hinted letters never appear among the opened
        // ones.
        return string.Concat(host.Show().Split('\n').Where(l => l.Contains("/RegularChar: ")).Select(l => l.Substring(l.IndexOf(": ") + 2)));
    }

    internal static void Solve(GameHost host, string word)
    {
        host.Drag(Paths(TilesOf(word)));
        // The wait lets the solve animation finish before the next check or drag.
        host.Wait(2.5f);
    }

    /// <summary>A player past the tutorial opens level `level` of pack `pack`.</summary>
    static GameHost AtLevel(int pack, int level)
    {
        var host = Play.Start();
        Sp.TutorialFinishedAll = true;
        // Marking the tutorial ended keeps its steps and comments from taking over the level.
        Toolbox.Instance.tutorialManager.currentTutorialStep = WWConstants.TutorialStep.TutorialEnded;
        Sp.CurrentLevelPack = pack;
        Sp.CurrentLevel = level;
        // The pack and level are stored before the switch, so MainScene loads that level.
        Toolbox.Instance.sceneSwitcher.SwitchToMainScene();
        host.Wait(4f);
        Assert.Equal("MainScene", host.ActiveScene);
        Assert.Equal(GameState.WaitingTurn, Sp.gameState);
        return host;
    }

    [Fact]
    public void DraggingTheTilesOfAWordOpensItOnlyInTheRightOrderAndRestartAndHomeWork()
    {
        var host = AtLevel(1, 0);
        var words = OpenWords();
        Assert.Equal(2, words.Count);
        System.Func<string, string> reversed = w => new string(w.Reverse().ToArray());
        // The word picked must not read as another word when reversed, neither on the floor nor in
        // the dictionary, so the reversed drag below cannot count as a hit.
        string word = words.First(w => !words.Contains(reversed(w)) && !Toolbox.Instance.wordsDBManager.IsWordInDB(reversed(w)));
        // Level 0 of pack 1 shows eight frames across its two words.
        Assert.Equal(8, Frames(host).Length);
        Assert.Equal("", Opened(host));
        // A tile's Char line holds its letter between quotes, so index 1 of the split is that
        // letter.
        Assert.Equal(word, string.Concat(TilesOf(word).Select(t => host.Show(GameHost.PathOf(t.transform) + "/Char").Split('"')[1])));

        host.Drag(Paths(TilesOf(word).AsEnumerable().Reverse()));
        host.Wait(1f);
        Assert.Equal("", Opened(host));
        Assert.Equal(2, OpenWords().Count);

        Solve(host, word);
        Assert.Equal(word, Opened(host));
        Assert.Equal(words.Where(w => w != word), OpenWords());
        // The score is the word's length; a four-letter word shows "* 4".
        Assert.Contains("Canvas/Score: * " + word.Length, host.Show());
        // Solving removes the word's tiles, so 8 becomes 4.
        Assert.Equal(4, Object.FindObjectsOfType<BoneController>().Length);

        host.Click("Canvas/Buttons/RestartContainer/RestartButton");
        host.Wait(3f);
        Assert.Equal("", Opened(host));
        // Restart may order the words differently, so both lists are sorted first.
        Assert.Equal(words.OrderBy(w => w), OpenWords().OrderBy(w => w));
        Assert.Equal(8, Object.FindObjectsOfType<BoneController>().Length);

        host.Click("Canvas/Buttons/HomeBookButton");
        host.Wait(2f);
        Assert.Equal("LevelsScene", host.ActiveScene);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void SolvingTheLastWordShowsTheWinScreenAndNextStartsTheNextLevel()
    {
        var host = AtLevel(1, 0);
        int letters = 0;
        while (OpenWords().Count > 0)
        {
            // The lengths are summed because each word scores its length, and that sum is what
            // AllScore must equal.
            letters += OpenWords()[0].Length;
            Solve(host, OpenWords()[0]);
        }
        Assert.Equal(GameState.WaitingRestart, Sp.gameState);
        string shown = host.Show();
        Assert.Contains("WinScreen/LevelsInPack: 1/10 LEVELS COMPLETED", shown);
        Assert.Matches("WinScreen/Cheer: .+", shown);
        Assert.DoesNotContain("Canvas/WordsView", shown);
        Assert.True(Sp.IfLevelPassed(1, 0));
        Assert.Equal(letters, Sp.AllScore);

        host.Click("WinScreen/NextLevelButton");
        host.Wait(4f);
        Assert.Equal(1, Sp.CurrentLevel);
        Assert.Equal(GameState.WaitingTurn, Sp.gameState);
        Assert.Null(GameObject.Find("WinScreen"));
        Assert.NotEmpty(OpenWords());
        // The new level's frames match the total letters of its open words.
        Assert.Equal(OpenWords().Sum(w => w.Length), Frames(host).Length);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void SolvingTheKeyWordOfTheNewestPackShowsTheUnlockScreenWithWorkingButtons()
    {
        // Level 7 of pack 0 opens with a single word; KEY waits on the floor below it.
        var host = AtLevel(0, 7);
        Solve(host, OpenWords().Single());
        Assert.Contains("KEY", OpenWords());
        // The displayed score is read just before KEY is solved.
        int shown = Field<int>(Game, "_currentDisplayedScore");
        Solve(host, "KEY");
        Assert.Equal(GameState.ShowingUnlockLevelScreen, Sp.gameState);
        // The unlock screen hides the score sparkles in flight; each still counts once.
        Assert.Equal(shown + 3, Field<int>(Game, "_currentDisplayedScore"));
        // Solving KEY unlocks pack 1.
        Assert.Equal(1, Sp.LastOpenedLevelPack);
        // The back button is hidden while the unlock screen is shown and comes back after
        // Continue.
        Assert.Null(GameObject.Find("Canvas/Buttons/BackButton"));
        host.Click("Canvas/UnlockScreen/ShareButton");
        Assert.IsType<ShareSheet>(NPBinding.Sharing.Shown.Last());
        Assert.NotNull(GameObject.Find("Canvas/UnlockScreen"));
        host.Click("Canvas/UnlockScreen/ContinueButton");
        Assert.Null(GameObject.Find("Canvas/UnlockScreen"));
        Assert.NotNull(GameObject.Find("Canvas/Buttons/BackButton"));
        Assert.Equal(GameState.WaitingTurn, Sp.gameState);
        Solve(host, OpenWords().Single());
        Assert.NotNull(GameObject.Find("WinScreen"));

        // A fresh start replays the same level to test the Levels button.
        host = AtLevel(0, 7);
        Solve(host, OpenWords().Single());
        Solve(host, "KEY");
        host.Click("Canvas/UnlockScreen/LevelsButton");
        host.Wait(2f);
        Assert.Equal("LevelsScene", host.ActiveScene);
        Assert.Equal(1, Sp.LastOpenedLevelPack);

        // A made level of the newest pack holds its keyword, also when a floor had to be made again.
        host = AtLevel(4, 8);
        while (Sp.LastOpenedLevelPack < 4) Sp.UnlockNewLevelPack();
        // Each pass drops the saved level, so the restart builds the level anew, and then checks
        // for the uppercased keyword.
        for (int i = 0; i < 8; i++)
        {
            Sp.RemoveLevelData(4, 8, Sp.currentLanguage);
            Restart(host);
            Assert.Contains(Field<string>(Game, "_keyword").ToUpper(), Field<List<string>>(Game, "_wordsOnThisLevel"));
        }
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void AHintOpensALetterAndSpendsOneAndWithNoneLeftOpensTheShop()
    {
        var host = AtLevel(1, 0);
        string before = Frames(host);
        int hints = Sp.NumberOfHints;
        host.Click("Canvas/Buttons/HintsContainer/HintsButton");
        host.Wait(1.5f);
        Assert.Equal(hints - 1, Sp.NumberOfHints);
        Assert.Contains("HintsButton/kolvoText: " + (hints - 1), host.Show());
        Assert.Equal(before.Count(c => c == '_') - 1, Frames(host).Count(c => c == '_'));

        Sp.NumberOfHints = 0;
        host.Click("Canvas/Buttons/HintsContainer/HintsButton");
        host.Wait(0.5f);
        Assert.Equal(GameState.SettingsScreen, Sp.gameState);
        Assert.NotNull(GameObject.Find("Canvas/ShopCanvas(Clone)"));
        Assert.Empty(Debug.Errors);
    }

    static void Restart(GameHost host)
    {
        host.Click("Canvas/Buttons/RestartContainer/RestartButton");
        // Four seconds lets the rebuilt level settle before the next check.
        host.Wait(4f);
    }

    /// <summary>Bombs and stacked tiles are random: the saved level is dropped and the level made anew until one
    /// has what the test needs.</summary>
    static void RestartUntil(GameHost host, System.Func<bool> has)
    {
        // At most thirty rebuilds, stopping as soon as the condition holds; the assertion below
        // fails if it never does.
        for (int i = 0; i < 30 && !has(); i++)
        {
            Sp.RemoveLevelData(Sp.CurrentLevelPack, Sp.CurrentLevel, Sp.currentLanguage);
            Restart(host);
        }
        Assert.True(has());
    }

    /// <summary>
    /// Re-queried on each read, so destroyed tiles drop out.
    /// </summary>
    static BoneController[] Board { get { return Object.FindObjectsOfType<BoneController>(); } }

    [Fact]
    public void BoardRules_FloorsIceStacksAndBombs()
    {
        // A floor opens only when the floor above it is done: its tiles cannot be picked before.
        var host = AtLevel(1, 2);
        string top = OpenWords().Single();
        var below = Field<List<string>>(Game, "_wordsOnThisLevel").Where(w => w != top).ToList();
        Assert.Equal(2, below.Count);
        // A tile of the lower floor is dragged before the top floor is done, so the drag must do
        // nothing.
        host.Drag(Paths(TilesOf(below[0])));
        host.Wait(1f);
        Assert.Equal(new[] { top }, OpenWords());
        Solve(host, top);
        Assert.Equal(below.OrderBy(w => w), OpenWords().OrderBy(w => w));
        // With the top word solved, the two lower words show eight frames.
        Assert.Equal(8, Frames(host).Length);
        Solve(host, below[0]);
        Assert.Equal(new[] { below[1] }, OpenWords());
        // Once the floor's rows are shown, hiding the words view slides them out for good.
        Game.wordsView.HideNow();
        host.Wait(2f);
        // A negative x means the container has slid off to the left.
        Assert.True(GameObject.Find("Canvas/WordsView/MovingContainer").GetComponent<RectTransform>().anchoredPosition.x < 0);

        // Iced tiles cannot be picked; the last word of a floor thaws all its ice.
        host = AtLevel(2, 0);
        var view = Game.wordsView;
        // Exactly one open word is under ice; Single fails otherwise.
        string iced = OpenWords().Single(w => view.IfWordIsUnderIce(view.GetWordIndexByString(w)));
        string free = OpenWords().Single(w => w != iced);
        Assert.Contains(TilesOf(iced), t => t.underIce);
        Assert.Contains("Ice", host.Show(GameHost.PathOf(TilesOf(iced).First(t => t.underIce).transform)));
        host.Drag(Paths(TilesOf(iced).Where(t => t.underIce)));
        host.Wait(1f);
        Assert.Equal(GameState.WaitingTurn, Sp.gameState);
        Assert.Equal(2, OpenWords().Count);
        Solve(host, free);
        // Solving the other word of the floor thaws every iced tile.
        Assert.DoesNotContain(Board, t => t.underIce);
        Solve(host, iced);
        Assert.NotNull(GameObject.Find("WinScreen"));

        // A stacked tile gives one letter to a word and stays on the board for the next.
        host = AtLevel(4, 0);
        // When it is the word's last tile, the word's other tiles and the copies still go.
        RestartUntil(host, () => OpenWords().Any(w => TilesOf(w).Last().Kolvo > 1));
        // A last tile with a Kolvo above 1 is a stack of letters.
        string stacked = OpenWords().First(w => TilesOf(w).Last().Kolvo > 1);
        var stack = TilesOf(stacked).Last();
        var single = TilesOf(stacked).Where(t => t.Kolvo == 1).ToList();
        int letters = stack.Kolvo;
        Solve(host, stacked);
        // Unity's overloaded == reports destroyed objects as null, so this checks the stack
        // survived.
        Assert.True(stack != null);
        Assert.Equal(letters - 1, stack.Kolvo);
        // Every single-letter tile of the word has been destroyed.
        Assert.All(single, t => Assert.True(t == null));
        Assert.Empty(Object.FindObjectsOfType<FlyingBoneController>());
        while (stack != null) Solve(host, OpenWords().First(w => TilesOf(w).Contains(stack)));

        // A bomb's countdown shows on its tile; when it runs out the level blows up and only restart goes on.
        host = AtLevel(3, 0);
        // A black tile is the bomb.
        RestartUntil(host, () => Board.Any(t => t.GetComponent<ChangeSpriteController>().BoneColor == WWConstants.BoneColor.Black));
        var bomb = Board.First(t => t.GetComponent<ChangeSpriteController>().BoneColor == WWConstants.BoneColor.Black);
        Assert.Matches(GameHost.PathOf(bomb.transform) + "/BombTimer/TimerText: \\d", host.Show());
        // The wait outlasts the countdown, as the state check after it requires.
        host.Wait(65f);
        Assert.Equal(GameState.WaitingRestart, Sp.gameState);
        Assert.True(Game.restartButtonContainer.GetComponent<Animator>().GetBool("Pulse"));
        var words = OpenWords();
        host.Drag(Paths(TilesOf(words[0])));
        host.Wait(1f);
        // After the blow-up, dragging a word's tiles solves nothing.
        Assert.Equal(words, OpenWords());
        Restart(host);
        Assert.Equal(GameState.WaitingTurn, Sp.gameState);
        Assert.Empty(Debug.Errors);
    }
}
