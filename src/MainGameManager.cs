using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using EasyButtons;
using ELBELIA;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using static WWConstants;
using Random = UnityEngine.Random;

public class MainGameManager : MonoBehaviour {
    /// <summary>
    /// Tracks how the current selection is being made. NotDefined is set when the first tile goes
    /// up; dragging onto a second tile in the same press makes it Continuous, while releasing with
    /// one tile up makes it OneByOne, where later taps add tiles one at a time. In OneByOne, a
    /// second tile added within one press also switches to Continuous. NoSelection means nothing is
    /// being selected.
    /// </summary>
    enum SelectingMode
    {
        OneByOne, Continuous, NoSelection, NotDefined
    }
    public string levelsSceneName = "LevelsScene";
    [Header("Global properties")]
    public MainSceneButtonsManager buttonsManager;
    public GameObject unlockLevelScreen;
    [SerializeField] GameObject winLevelScreen;

    [Header("Map properties")]
    public bool useCustomGamePackAndLevel;

    /// <summary>
    /// customGameLevel and customGameLevelPack overwrite _sp.CurrentLevel and _sp.CurrentLevelPack
    /// in StartNewGame when useCustomGamePackAndLevel is ticked, so a chosen level can be launched
    /// directly.
    /// </summary>
    public int customGameLevel;
    public int customGameLevelPack;

    [Header("Game field properties")]
    public GameObject bonePrefab;
    /// <summary>
    /// Prefab for the detached copy that flies to the word frame when a selected tile still holds
    /// more characters after solving; see MakeSpecialBone.
    /// </summary>
    public GameObject flyingOnlyBonePrefab;
    /// <summary>
    /// Instantiated by PlaceLightArrowBetweenBones once for each link between two selected tiles.
    /// </summary>
    public GameObject lightArrowPrefab;
    [Space]
    public Transform bonesContainer;
    /// <summary>
    /// Its OnScoreLightingFlyEnded event, subscribed in OnEnable, raises the shown score as each
    /// lightning lands.
    /// </summary>
    public ScoreLightingsController scoreLightingsController;

    [Space]
    public WordsViewController wordsView;

    [Header("UI properties")]
    public HintsButtonManagerUI hintButton;
    public GameObject restartButtonContainer;
    public GameObject restartButton;
    /// <summary>
    /// Hidden at the end of every score refresh; OnScoreLightingFlyEnded shows it while lightnings
    /// land.
    /// </summary>
    [SerializeField] TextField scoreText;
    /// <summary>
    /// Shown next to the score only in portrait with double score on.
    /// </summary>
    [SerializeField] GameObject scoreStar;
    [SerializeField] CharsStackViewController _charsStackViewController;
    /// <summary>
    /// Shown by LevelCannotBeSolvedActions unless the persister suppresses it, and hidden again by
    /// RestartLevel.
    /// </summary>
    [SerializeField] GameObject _blackRestartPanel;


    /// <summary>
    /// saveAndLoadLevels, on the next line, gates reading saved regular levels and writing level,
    /// ice and floor data; daily puzzles are read from their save whatever its value.
    /// </summary>
    [Header("Test options")]
    public bool saveAndLoadLevels = true;
    public bool saveAndLoadHints = true;
    /// <summary>
    /// The floor number is saved only when this, saveAndLoadLevels and a finished tutorial all
    /// hold, and the level is not a daily puzzle.
    /// </summary>
    public bool saveAndLoadFloors = true;
    /// <summary>
    /// When set, color frames are opened after the reveal and after the words view finishes its
    /// show animation.
    /// </summary>
    public bool openColorFramesAtLevelStart=true;
    /// <summary>
    /// When off, words stay in generation order inside each floor.
    /// </summary>
    public bool randomizeWordsOrder = true;
    /// <summary>
    /// Vertical lift per floor, in container units, added by
    /// GetWorldLocalPositionForBoneLogicCoords so higher floors sit higher on screen.
    /// </summary>
    public float upperLayersOffset = 0.46f;
    public float heightToGetUpBoneToFly = 1f;
    /// <summary>
    /// Added, on top of 0.5, to the light arrow's height in PlaceLightArrowBetweenBones.
    /// </summary>
    public float heightToGetUpBoneOnTouch = 0.3f;
    public iTween.EaseType wdEaseType = iTween.EaseType.easeOutCubic;

    [Header("Camera sizes")]
    public Sprite referenceBackgroundImage;

    [Header("Waterdrop")]
    public GameObject waterdropPrefab;

    [Header("Leaf")]
    [SerializeField] Transform _potTr;
    /// <summary>
    /// Disabled while the last word of a level flies in, and enabled again by
    /// FullRestartAfterWinCoroutine.
    /// </summary>
    [SerializeField] PotButtonController _potCtrl;
    [SerializeField] GameObject leafPrefab;

    // Hide in inspector public fields
    [HideInInspector] public int numberOfWordsOnLevel;
    /// <summary>
    /// Rebuilt by FillCurrentFloorWithIce with the board coordinates of every tile frozen on the
    /// current floor; stays empty when the ice factor is 0.
    /// </summary>
    [HideInInspector] public List<Vector3> posesToIce;
    /// <summary>
    /// Gap between successive tile reveals; SetBoneAppearDelay sets it between 0.1 and 0.05 seconds
    /// from the tile count.
    /// </summary>
    float _boneAppearDelay = 0.1f;
    /// <summary>
    /// _currMaxWordLength and _currMaxMultipleCharsPerLevel come from the level data in
    /// LoadCurrentGameLevelFromPack; generated words are also capped at 7 letters, the same cap
    /// InputProcessing puts on a selection.
    /// </summary>
    int _currMaxWordLength = 5;
    int _currMaxMultipleCharsPerLevel = 3;
    /// <summary>
    /// Most characters one cell may hold; GenerateNewLevel skips a shared cell whose numberOf has
    /// reached it.
    /// </summary>
    int _maxCharsOnBone = 3;

    /// <summary>
    /// Prefab sprite size measured in Start; every board-to-local position conversion is a multiple
    /// of it.
    /// </summary>
    Vector2 _boneSpriteSize;
    /// <summary>
    /// Level words. Generated levels keep them grouped by floor, bottom floor first.
    /// _positionsOnThisLevel and _colorsOnThisLevel use the same index, and each word's positions
    /// and colors hold one entry per letter.
    /// </summary>
    List<string> _wordsOnThisLevel;
    /// <summary>
    /// Word string to the tile controllers under its letters, in letter order. Built once after the
    /// reveal, an entry is removed when its word is solved, and MoveRightBonesToNewPositions
    /// rewrites entries when tiles move. Keys must be unique, as Dictionary.Add throws on a
    /// repeated key; the generator's duplicate checks keep level words distinct.
    /// </summary>
    Dictionary<string, List<BoneController>> _boneControllersToWords;
    /// <summary>
    /// Words of the current floor in level order. An index into this list is the floor index used
    /// by _solvedWordsOnTheFloorIndexes, the ice melt sequence and wordsView; _colorsOnFloor lines
    /// up with it.
    /// </summary>
    List<string> _wordsOnFloor;
    List<List<BoneColor>> _colorsOnThisLevel;
    List<List<BoneColor>> _colorsOnFloor;
    List<List<SerializableVector3>> _positionsOnThisLevel;
    /// <summary>
    /// Extra words already rewarded on this level, loaded from and saved to the persister, so each
    /// one pays out once.
    /// </summary>
    List<string> _rewardedWords;
    /// <summary>
    /// _wordsOnFloorLeft counts unsolved words on the current floor and _wordsOnLevelLeft on the
    /// whole level; both drop by one per solved word.
    /// </summary>
    int _wordsOnFloorLeft;
    int _wordsOnLevelLeft;
    /// <summary>
    /// Floor indexes and strings of the words solved on the current floor; both are cleared
    /// whenever the floor's word list is rebuilt.
    /// </summary>
    List<int> _solvedWordsOnTheFloorIndexes;
    List<string> _solvedWordsOnTheFloor;
    /// <summary>
    /// Board model indexed [x, y, floor], sized 14×14×10 in PrepareAllLists. A cell's numberOf
    /// counts the characters stacked there, and occupied turns false when that count reaches zero.
    /// </summary>
    GFCell[,,] _gameField;
    /// <summary>
    /// Word to place on levels 6 to 9 of the newest pack; "-" means there is none.
    /// </summary>
    string _keyword;
    /// <summary>
    /// Cell positions of the level shape, one list per floor, from the level database or a tutorial
    /// template.
    /// </summary>
    List<List<SerializableVector3>> _posList;
    /// <summary>
    /// Per-level settings: the Lexx min and max passed to GetWordWithLexxDiff, the placement
    /// direction, the color factor, the ice factor (share of a floor's characters to freeze), the
    /// bomb chance per single tile and the base bomb time.
    /// </summary>
    int _currDiffLexxMin;
    int _currDiffLexxMax;
    int _currDiffDirection;
    float _currDiffColorFactor;
    float _currDiffIceFactor;
    float _currDiffBombFactor;
    int _currDiffBombTime;
    /// <summary>
    /// Tile objects and their controllers, kept in step. Tiles are added at reveal and by
    /// MakeMultiboneCopy and leave both lists only when their cell count reaches zero.
    /// </summary>
    List<GameObject> _bonesOnGameField;
    List<BoneController> _bonesOnGameFieldControllers;
    /// <summary>
    /// Tiles of the selection in pick order; _lightArrowStack holds the arrow between each pair of
    /// neighbours in it, so it is one shorter.
    /// </summary>
    List<BoneController> _boneControllersStack;
    List<GameObject> _lightArrowStack;

    /// <summary>
    /// Highest floor that still has tiles; only its tiles take touches.
    /// </summary>
    int _currentFloor;
    /// <summary>
    /// -1 for a fresh level; otherwise the floor saved for this level, and floors above it are
    /// treated as already cleared.
    /// </summary>
    int _loadedCurrentFloor;
    SelectingMode _selectionMode = SelectingMode.NoSelection;
    /// <summary>
    /// Word count per floor, index 0 being the bottom floor; used to split _wordsOnThisLevel into
    /// floor blocks.
    /// </summary>
    List<int> _wordsOnFloorsNumber;
    /// <summary>
    /// Count of all cells in _posList, including floors not built; also the score added for solving
    /// the level.
    /// </summary>
    int _numberOfAllChars;
    WordsDBManager _wordsDBManager;
    StatePersister _sp;
    LevelsDBManager _levelsDBManager;
    TutorialManager _tutorialManager;
    /// <summary>
    /// Set when the keyword is solved in the newest pack; Update shows the unlock screen as soon as
    /// the state is WaitingTurn.
    /// </summary>
    bool _needToShowUnlockScreenFlag;
    /// <summary>
    /// Blocks picking tiles until the mouse button is released, so one press cannot end a selection
    /// and start a new one.
    /// </summary>
    bool _touchOnBonesDisabled;
    /// <summary>
    /// Tile raised during the current press, null after release; a tap on the last tile removes it
    /// only when this press has not just raised a tile.
    /// </summary>
    BoneController _lastUppedBoneThisTouch;
    /// <summary>
    /// Scratch state for the flood fill in CheckFloorNotSplittingByFill: _marks has one slot per
    /// free cell and _markedObjects counts the marked slots.
    /// </summary>
    int _markedObjects = 0;
    List<int> _marks;
    /// <summary>
    /// Animator parameter hashes computed once; the string forms of the same names are also used in
    /// two places.
    /// </summary>
    static readonly int disappear = Animator.StringToHash("Disappear");
    static readonly int iceType = Animator.StringToHash("IceType");

    /// <summary>
    /// Countdown to the hint suggestion. Each time it fires, _maxTimeToShowHintComment doubles and
    /// the countdown restarts from it, so from 120 s the gaps run 120, 240, 480 s. Pressing the
    /// hint button or solving a word restarts the countdown from the current interval.
    /// </summary>
    float _currentTimeToShowHintComment = 120f;
    float _maxTimeToShowHintComment;
    GameState _lastGameState = GameState.RevealingBones;
    /// <summary>
    /// Set by BangNow so further explosion calls do nothing; cleared by RestartLevel.
    /// </summary>
    bool _banging;
    /// <summary>
    /// Set when a hint opens a letter; a level in a pack above 0 solved without one sets the
    /// no-hints mission.
    /// </summary>
    bool _hintsUsed;
    /// <summary>
    /// Wrong selections in a row; reset by every solved word.
    /// </summary>
    int _numberOfWrongTryes;
    /// <summary>
    /// Score as drawn: set from the stored total by the score refresh methods and raised per
    /// lightning by OnScoreLightingFlyEnded.
    /// </summary>
    int _currentDisplayedScore;

    Camera _mainCamera;
    /// <summary>
    /// Controllers on _currentFloor, rebuilt by UpdateCurrentFloorAndCheckTutorialConditions and
    /// trimmed as tiles are solved. Touch tests and collider reshaping use only this list.
    /// </summary>
    List<BoneController> _currentFloorBoneControllersCache;
    /// <summary>
    /// Last tile touched, used to keep reshaping colliders while the pointer is between tiles.
    /// </summary>
    BoneController _lastTouchedBC;
    /// <summary>
    /// Floor indexes of words whose ice melts in this order, one per solved word; saved with the
    /// level.
    /// </summary>
    List<int> _currentFloorIceRemoveSeq;
    /// <summary>
    /// True once a tile was added during the current press in OneByOne mode; a second addition in
    /// that press switches to Continuous.
    /// </summary>
    bool _touching;
    /// <summary>
    /// Whether the level was already passed when it started; such levels give no score per
    /// lightning and no extra-word rewards.
    /// </summary>
    bool _levelWasPassedEarlier;
    bool _blackScreenShowed;
    /// <summary>
    /// While true, InputProcessing ignores all input.
    /// </summary>
    bool _vipPopupOpened;
    
    #region UNITY_METHODS
    /// <summary>
    /// Caches services and sizes before StartNewGame, which needs all of them: the camera for the
    /// score text and touch mapping, the tile size for board positions, and the two stacks for
    /// input.
    /// </summary>
    void Start ()
    {
        _mainCamera = Camera.main;
        _boneControllersStack = new List<BoneController>();
        _lightArrowStack = new List<GameObject>();
        _marks = new List<int>();
        _boneSpriteSize = new Vector2(bonePrefab.GetComponent<SpriteRenderer>().bounds.size.x, bonePrefab.GetComponent<SpriteRenderer>().bounds.size.y);
        _wordsDBManager = Toolbox.Instance.wordsDBManager;
        _sp = Toolbox.Instance.statePersister;
        _levelsDBManager = Toolbox.Instance.levelsDBManager;
        _tutorialManager = Toolbox.Instance.tutorialManager;
        // The score is drawn from the stored total before any level data exists.
        UpdateScoreOnScreenForStart();
        StartNewGame();
	}

    /// <summary>
    /// Each subscription here is undone in OnDisable.
    /// </summary>
    void OnEnable()
    {
        scoreLightingsController.OnScoreLightingFlyEnded += OnScoreLightingFlyEnded;
        AdsManager.OnFullscreenStarted += OnInterstStarted;
        AdsManager.OnFullscreenFinished += OnInterstEnded;
        PopupManager.OnVIPPopupOpened += OnVipPopupOpened;
        PopupManager.OnVIPPopupClosed += OnVipPopupClosed;
    }

    void OnDisable()
    {
        // Skips the unsubscription when the controller reference is null or destroyed.
        if (scoreLightingsController != null)
        {
            scoreLightingsController.OnScoreLightingFlyEnded -= OnScoreLightingFlyEnded;
        }

        AdsManager.OnFullscreenStarted -= OnInterstStarted;
        AdsManager.OnFullscreenFinished -= OnInterstEnded;
        PopupManager.OnVIPPopupOpened -= OnVipPopupOpened;
        PopupManager.OnVIPPopupClosed -= OnVipPopupClosed;
    }

    /// <summary>
    /// Runs every frame: the deferred unlock screen first, then the idle hint countdown, then
    /// input.
    /// </summary>
    void Update()
    {
        // The unlock screen waits until play is idle in WaitingTurn.
        if ((_needToShowUnlockScreenFlag) && (_sp.gameState == GameState.WaitingTurn))
        {
            UnlockNewLevelAndShowScreen();
        }
        // The countdown runs only while the player can move and no tutorial comment is on screen.
        if((_sp.gameState==GameState.WaitingTurn) && (!_tutorialManager.AnyCommentVisible()))
        {
            _currentTimeToShowHintComment -= Time.deltaTime;
            if(_currentTimeToShowHintComment <= 0)
            {
                _maxTimeToShowHintComment *= 2;
                _currentTimeToShowHintComment = _maxTimeToShowHintComment;
                TimeToShowHintComment();
            }
        }
        InputProcessing();
    }
    #endregion
    #region PUBLIC_METHODS
    /// <summary>
    /// Plays the start-screen music and advances comments, but leaves for the levels scene only
    /// from WaitingTurn, the unlock screen or WaitingRestart.
    /// </summary>
    public void StopLevel()
    {
        Toolbox.Instance.soundManager.PlayStartScreenMusic();
        Toolbox.Instance.tutorialManager.UpdateCommentsToNextStrings();

        if( (_sp.gameState == GameState.WaitingTurn) ||
            (_sp.gameState == GameState.ShowingUnlockLevelScreen) ||
            (_sp.gameState == GameState.WaitingRestart) )
            {
                if(_sp.dailyLevelJustSolved)
                {
                    Toolbox.Instance.sceneSwitcher.SwitchToLevelsScene(true);
                }
                else
                {
                    Toolbox.Instance.sceneSwitcher.SwitchToLevelsScene(true);
                }
            }
    }

    /// <summary>
    /// A hint is spent only when the words view opens a hidden letter; it also returns that
    /// letter's world position for the waterdrop.
    /// </summary>
    public void HintButtonPressed()
    {
        // Any press restarts the idle hint countdown, even with no hints left.
        _currentTimeToShowHintComment = _maxTimeToShowHintComment;
        if ((_sp.gameState == GameState.WaitingTurn) && (_sp.NumberOfHints > 0))
        {
            Vector3 hidenWordCoords;
            if (wordsView.OpenCharByHintButtonPressed(out hidenWordCoords))
            {
                _hintsUsed = true;
                _sp.NumberOfHints--;
                _sp.MissionHintsUsedNumber++;
                UpdateHintsNumberAndButton();
                hintButton.ShowEffect();
                AnimateHintWaterdrop(hintButton.transform.position, hidenWordCoords);
                Toolbox.Instance.facebookManager.RegisterEventHintUsed(Toolbox.Instance.statePersister.CurrentLevelPack, Toolbox.Instance.statePersister.CurrentLevel);
            }
        }
    }

    /// <summary>
    /// Gives each tile a fog level equal to how many floors it sits below the current one: with
    /// _currentFloor 2, a floor-0 tile gets 2 + 1 − (0 + 1) = 2 and a top tile gets 0.
    /// </summary>
    public void UpdateBonesFogStatus()
    {
        for (int i = 0; i < _bonesOnGameField.Count; i++)
        {
            BoneController boneController = _bonesOnGameField[i].GetComponent<BoneController>();
            boneController.SetFog(_currentFloor + 1 - ((int) boneController.gameFieldCoords.z + 1));
        }
    }

    /// <summary>
    /// Closes the unlock screen, returns to play, and runs CheckLevelForSolving at once in case the
    /// remaining words can no longer be formed.
    /// </summary>
    public void HideUnlockLevelScreen()
    {
        unlockLevelScreen.SetActive(false);
        restartButtonContainer.SetActive(true);
        _sp.gameState = GameState.WaitingTurn;
        buttonsManager.ShowingUnlockLevelScreen = false;
        scoreText.gameObject.SetActive(true);
        CheckLevelForSolving();

    }

    /// <summary>
    /// Reapplies the layout that depends on screen aspect: container scale and score text.
    /// </summary>
    public void RepositionNow()
    {
        UpdateBonesContainerScale();
        UpdateScoreOnRotate();
    }

    /// <summary>
    /// True when exactly one occupied cell on the current floor has this color in the model.
    /// </summary>
    public bool IfNeedToOpenColorChar(BoneColor color)
    {
        return (HowManyColorOnFloor(color, _currentFloor)==1);
    }

    /// <summary>
    /// Explosion handler. The guard makes repeat calls do nothing until RestartLevel clears
    /// _banging. It stops every bomb timer and the tick, drops the selection and its arrows, and
    /// sets WaitingRestart, a state in which InputProcessing takes no tiles.
    /// </summary>
    public void BangNow()
    {
        if (_banging)
        {
            return;
        }
        StopBombTickSound();
        StopAllBombsTimers();
        _banging = true;
        StopBoneHotspotsAnimating();
        _selectionMode = SelectingMode.NoSelection;
        _sp.gameState = GameState.WaitingRestart;
        _touchOnBonesDisabled = false;
        foreach (BoneController boneController in _boneControllersStack)
        {
            boneController.GetDown();
        }
        foreach (GameObject lightArrow in _lightArrowStack)
        {
            Destroy(lightArrow);
        }
        _boneControllersStack.Clear();
        _lightArrowStack.Clear();
        _charsStackViewController.Hide();
        //шейк камеры
        _mainCamera.DOShakePosition(1f, 0.5f, 10);
        _mainCamera.DOShakeRotation(1f, 3f, 10);
    }

    /// <summary>
    /// Shows the bombed comment and pulses the restart button.
    /// </summary>
    public void BangEnded()
    {
        LevelBoomedHintShow();
    }

    /// <summary>
    /// Runs the level-solved sequence directly, without any word check.
    /// </summary>
    public void SolveLevelNow()
    {
        LevelSolvedActions();
    }

    public void SetHintsUsed()
    {
        _hintsUsed = true;
    }

    /// <summary>
    /// Looks the word up case-insensitively to get its level index and saves the hinted letter
    /// under it; only the first match is used.
    /// </summary>
    public void SaveHints(string word, int charIndex)
    {
        for (int i = 0; i < _wordsOnThisLevel.Count; i++)
        {
            if (word.ToUpper() == _wordsOnThisLevel[i].ToUpper())
            {
                _sp.SaveHint(charIndex, i, _sp.CurrentLevel, _sp.CurrentLevelPack, _sp.playingDailyPuzzle);
                break;
            }
        }
    }

    /// <summary>
    /// Returns the saved hinted letter indexes for the word, or an empty list when the word is not
    /// on this level.
    /// </summary>
    public List<int> RestoreHints(string word)
    {
        for (int i = 0; i < _wordsOnThisLevel.Count; i++)
        {
            if (word.ToUpper() == _wordsOnThisLevel[i].ToUpper())
            {
                return _sp.RestoreHints(i, _sp.CurrentLevel, _sp.CurrentLevelPack, _sp.playingDailyPuzzle);
            }
        }
        return new List<int>();
    }

    /// <summary>
    /// EasyButtons' [Button] attribute puts this method on the inspector as a button; it turns
    /// double score on.
    /// </summary>
    [Button]
    public void EnableDoubleScore()
    {
        _sp.doubleScoreEnabled = true;
    }

    public void FullRestartAfterWin()
    {
        StartCoroutine(FullRestartAfterWinCoroutine());
    }
    #endregion
    #region PRIVATE_METHODS
    /// <summary>
    /// Writes one character into the model. An occupied cell only has its count raised and keeps
    /// its symbol, so a cell may be shared only by equal characters; GetNearPositionsWithMultiple
    /// offers used cells only when their symbol matches. A new cell starts as Stone until
    /// FillGameFieldColors sets the real color.
    /// </summary>
    void AddSymbolToGameField(char symb, SerializableVector3 p)
    {
        if (_gameField[(int)p.x, (int)p.y, (int)p.z].occupied)
        {
            _gameField[(int)p.x, (int)p.y, (int)p.z].numberOf++;
        }
        else
        {
            _gameField[(int)p.x, (int)p.y, (int)p.z] = new GFCell(symb, true, 1, BoneColor.Stone);
        }
    }
    /// <summary>
    /// Builds the level data before any tile exists: load the shape and settings, scale the
    /// container, then either restore a save or create words, positions and colors, and finally set
    /// the word counters. Saved data whose positions do not fit the bundled shape is deleted and
    /// the level is created again.
    /// </summary>
    void FillGameFieldModelMultiBones()
    {
        _sp.CheckDailyPuzzleTimersAndRemoveIfNeeded();
        LoadCurrentGameLevelFromPack();
        UpdateBonesContainerScale();
        // A successful load fills the level lists directly through the persister's out parameters.
        bool hasLevelLoaded = LoadSavedGameLevelIfNeeded();
        // With nothing loaded the position list is empty and this check passes.
        bool isSameLoadedLevelAsBundled = CheckIfSavedLevelSameAsBundled();
        if(!isSameLoadedLevelAsBundled)
        {
            MyDebug.Log("MGM: Level was renewed, generating new");
            _sp.RemoveLevelData(_sp.CurrentLevelPack, _sp.CurrentLevel, _sp.currentLanguage, _sp.playingDailyPuzzle);
            // Resets every list and the board model but not _posList, so the level is rebuilt on
            // the bundled shape.
            PrepareAllLists();
            hasLevelLoaded = false;
        }

        // Pack 0 levels 5 and 6, outside the daily puzzle, force the ice factor to 1, so the
        // freeze budget equals the floor's whole character count.
        if((_sp.CurrentLevelPack == 0) && (_sp.CurrentLevel == 5) && (!_sp.playingDailyPuzzle))
        {
            _currDiffIceFactor = 1f;
        }
        else
        if ((_sp.CurrentLevelPack == 0) && (_sp.CurrentLevel == 6) && (!_sp.playingDailyPuzzle))
        {
            _currDiffIceFactor = 1f;
        }
        if (!hasLevelLoaded)
        {
            MyDebug.Log("MGM: level didn'y loaded, generating");
            // A daily puzzle that has to be created restarts its solve timer.
            if(_sp.playingDailyPuzzle)
            {
                _sp.StartDPLevelTimerToSolve();
                MyDebug.Log("MGM: Resetting DP timer to solve");
            }
            int tutorLevelIndex = _sp.TutorialLevelIndex();
            // Tutorial levels use fixed templates and keep their template colors; all others are
            // generated, colored and shuffled within floors.
            if (tutorLevelIndex >= 0)
            {
                LoadLevelForTutorial(tutorLevelIndex);
                GenerateLoadedLevel();
                FillGameFieldColors(false);
            }
            else
            {
                if (!_sp.playingDailyPuzzle)
                {
                    Toolbox.Instance.facebookManager.RegisterEventLevelStarted(_sp.CurrentLevelPack, _sp.CurrentLevel);
                }
                else
                {
                    Toolbox.Instance.facebookManager.RegisterEventLevelDailyStarted(_sp.PlayingDailyPuzzleDayNumber);
                }
                GenerateNewLevel();
                FillGameFieldColors(true);
                MyDebug.Log("MGM: Generated new level filled with colors");
                RandomizeWordsOrderOnFloors();
            }
            // Saved right after creation so the next start of this level loads the same words and
            // layout.
            if (saveAndLoadLevels)
            {
                _sp.SaveLevelData(_wordsOnThisLevel, _colorsOnThisLevel, _positionsOnThisLevel, _wordsOnFloorsNumber, _sp.CurrentLevelPack, _sp.CurrentLevel, _sp.playingDailyPuzzle);
            }
            // A new level starts with every word unsolved.
            _wordsOnLevelLeft = _wordsOnThisLevel.Count;
        }
        else
        {
            // -1 when no floor was saved for this level.
            _loadedCurrentFloor = _sp.RetrieveFloorNumberData(_sp.CurrentLevelPack, _sp.CurrentLevel, _sp.playingDailyPuzzle);
            _sp.LoadIceDataCacheFromDisk();
            MyDebug.Log("MGM: level loaded,  will be generated from load");
            GenerateLoadedLevel();
            MyDebug.Log("MGM: level from load generated");

            FillGameFieldColors(false);
            MyDebug.Log("MGM: colors from load filled");
            // With a saved floor, only words on floors 0 to that floor remain: words per floor [3,
            // 2, 4] with saved floor 1 give 3 + 2 = 5. With -1 the loop below does not run and
            // every word counts.
            if (_loadedCurrentFloor != -1)
            {
                _wordsOnLevelLeft = 0;
            }
            else
            {
                _wordsOnLevelLeft = _wordsOnThisLevel.Count;
            }
            for (int i = 0; i <= _loadedCurrentFloor; i++)
            {
                _wordsOnLevelLeft += _wordsOnFloorsNumber[i];
            }
        }
        // Extra words already rewarded are reloaded for this level and language.
        _rewardedWords = _sp.RetrieveRewardedWords(_sp.CurrentLevel, _sp.CurrentLevelPack, _sp.currentLanguage, _sp.playingDailyPuzzle);
        if (_loadedCurrentFloor > -1)
        {
            numberOfWordsOnLevel = _wordsOnThisLevel.Count;
        }
        else
        {
            numberOfWordsOnLevel = _wordsOnThisLevel.Count;
        }
    }

    /// <summary>
    /// Refills the model from the saved words and positions; cells on floors above
    /// _loadedCurrentFloor are skipped, so those floors stay empty.
    /// </summary>
    void GenerateLoadedLevel()
    {
        for (int i = 0; i < _positionsOnThisLevel.Count; i++)
        {
            List<SerializableVector3> poses = _positionsOnThisLevel[i];
            for (int j = 0; j < poses.Count; j++)
            {
                SerializableVector3 p = poses[j];
                if (_loadedCurrentFloor > -1)
                {
                    if (p.z > _loadedCurrentFloor)
                    {
                        continue;
                    }
                }
                AddSymbolToGameField(_wordsOnThisLevel[i][j], p);
            }
        }
        MyDebug.Log("MGM: Loaded level generated and added to gamefield");
    }

    /// <summary>
    /// Fills each floor of _posList with words, floor by floor. A floor is cut into words one at a
    /// time: pick a length, a word, a start cell and a chain of neighbouring cells, each chosen so
    /// the cells still free stay connected. If a letter finds no such cell, the floor is wiped and
    /// tried again from scratch.
    /// </summary>
    void GenerateNewLevel()
    {
        // Counts wiped floor attempts across the whole level; it only feeds the log.
        int badTryes = 0;
        // Budget of cells that may hold more than one character, shared by all floors.
        int multipleBonesLeftOnGameField = _currMaxMultipleCharsPerLevel;
        _wordsOnFloorsNumber = new List<int>();
        bool keyIsPlaced = false;
        for (int i = 0; i < _posList.Count; i++)
        {
            bool levelMadeSuccesfully;
            List<string> wordsToSet;
            List<List<SerializableVector3>> wordsPositions = new List<List<SerializableVector3>>();
            // Snapshots taken before the floor so each retry starts from the same keyword and
            // budget state.
            bool keyWasPlaced = keyIsPlaced;
            int multipleBonesLeftBeforeFloor = multipleBonesLeftOnGameField;
            do
            {
                wordsToSet = new List<string>();
                keyIsPlaced = keyWasPlaced;
                multipleBonesLeftOnGameField = multipleBonesLeftBeforeFloor;
                levelMadeSuccesfully = true;
                wordsPositions.Clear();
                // Each attempt works on a fresh copy of the floor's cells.
                List<SerializableVector3> positionsToSet = new List<SerializableVector3>(_posList[i]);
                List<SerializableVector3> allUsedPositions = new List<SerializableVector3>();

                while (positionsToSet.Count > 0)
                {
                    List<SerializableVector3> posesForWord = new List<SerializableVector3>();
                    bool ifPosListAsWordLength = false;
                    // The length starts at the number of free cells left, capped at 7 and at the
                    // level maximum.
                    int currWordLenth = positionsToSet.Count;
                    if (currWordLenth> 7)
                    {
                        currWordLenth = 7;
                    }

                    if (currWordLenth > _currMaxWordLength)
                    {
                        currWordLenth = _currMaxWordLength;
                    }

                    // A word that fills every remaining cell never shares cells for its letters.
                    if (positionsToSet.Count == currWordLenth)
                    {
                        ifPosListAsWordLength = true;
                    }

                    // Otherwise the length is trimmed so the cells left over can still form words.
                    // Fixed cases: 8 free with length 5 or 6 becomes 4; 9 free with 6 or 7 becomes
                    // 5; 10 free with 7 becomes 6, each leaving 4. Else, if fewer than 3 cells
                    // would remain, the length drops until exactly 3 remain: 6 free with length 5
                    // becomes 3.
                    if (!ifPosListAsWordLength)
                    {

                        if ((currWordLenth==5) && (positionsToSet.Count==8))
                        {
                            currWordLenth = 4;
                        }
                        else
                        if ((currWordLenth == 6) && (positionsToSet.Count == 9))
                        {
                            currWordLenth = 5;
                        }
                        else
                        if ((currWordLenth == 7) && (positionsToSet.Count == 10))
                        {
                            currWordLenth = 6;
                        }
                        else
                        if ((currWordLenth == 7) && (positionsToSet.Count == 9))
                        {
                            currWordLenth = 5;
                        }
                        else
                        if ((currWordLenth == 6) && (positionsToSet.Count == 8))
                        {
                            currWordLenth = 4;
                        }
                        else if (positionsToSet.Count - currWordLenth < 3)//проверка остаточных от вычитания слов позиций
                        {
                            // The length-0 check stops the loop if 3 leftover cells can never be
                            // reached.
                            while (positionsToSet.Count - currWordLenth != 3)
                            {
                                if (currWordLenth <= 0)
                                {
                                    break;
                                }
                                currWordLenth--;
                            }
                        }
                    }
                    string currWord;
                    // The keyword goes in only when its length fits, another word is already on
                    // this floor, and it is not yet on the floor or level; otherwise random words
                    // are drawn until one is new to both.
                    if ((!keyIsPlaced) && (_keyword != "-") && (_keyword.Length == currWordLenth) && (wordsToSet.Count > 0) && (!wordsToSet.Contains(_keyword)) && (!_wordsOnThisLevel.Contains(_keyword)))
                    {
                        currWord = _keyword.ToUpper();
                        keyIsPlaced = true;
                    }
                    else
                    {
                        do
                        {
                            currWord = _wordsDBManager.GetWordWithLexxDiff(currWordLenth, _currDiffLexxMin, _currDiffLexxMax);
                        }
                        while(wordsToSet.Contains(currWord) || _wordsOnThisLevel.Contains(currWord));
                    }
                    char[] characters = currWord.ToCharArray();
                    wordsToSet.Add(currWord);
                    posesForWord.Clear();

                    Vector3 initPos = new Vector3(-1f, -1f, -1f);
                    // Orders the free cells by the difficulty direction, so the start cell is
                    // taken from the front.
                    MoveFreePositionsAsDifficalt(positionsToSet);
                    // Takes the first free cell as the start; if removing it would split the
                    // remaining free cells, it goes back to the end of the list and the next first
                    // cell is tried.
                    do
                    {
                        if (!initPos.Equals(new Vector3(-1f, -1f, -1f)))
                        {
                            allUsedPositions.Remove(initPos);
                            positionsToSet.Add(initPos);
                        }
                        initPos = positionsToSet.First();
                        allUsedPositions.Add(initPos);
                        positionsToSet.Remove(initPos);
                    }
                    while (!CheckFloorNotSplittingByFill(positionsToSet));

                    // The first letter goes into the start cell, which is the last entry of
                    // allUsedPositions.
                    AddSymbolToGameField(characters[0], allUsedPositions[allUsedPositions.Count - 1]);

                    SerializableVector3 posForChar = allUsedPositions[allUsedPositions.Count - 1];
                    posesForWord.Add(posForChar);
                    // Places letters 1 to n−1, each next to the previous letter.
                    for (int j = 1; j < characters.Length; j++)
                    {
                        List<SerializableVector3> nearPositions;
                        // Shared cells are offered only while the budget lasts and the word does
                        // not fill all remaining cells.
                        if ((multipleBonesLeftOnGameField > 0) && (!ifPosListAsWordLength))
                        {
                            nearPositions = GetNearPositionsWithMultiple(characters[j] , posForChar, positionsToSet, allUsedPositions);
                        }
                        else
                        {
                            nearPositions = GetNearPositions(posForChar, positionsToSet);
                        }
                        // Candidates are shuffled, then ordered by difficulty direction, then
                        // occupied cells are moved to the front, so sharing an existing cell is
                        // tried first.
                        Shuffle(nearPositions);
                        MoveToStartAsDifficalt(nearPositions, posForChar);
                        MoveOccupaedToStart(nearPositions);
                        bool hasFoundPosMakeNotSplit = false;

                        foreach (SerializableVector3 pos in nearPositions)
                        {
                            // A cell this word already uses cannot take another of its letters.
                            if ((_gameField[(int)pos.x, (int)pos.y, (int)pos.z].occupied) && (posesForWord.Contains(pos)))
                            {
                                continue;
                            }

                            // A shared cell already holding _maxCharsOnBone characters is skipped.
                            if ((_gameField[(int)pos.x, (int)pos.y, (int)pos.z].occupied) && (_gameField[(int)pos.x, (int)pos.y, (int)pos.z].numberOf >= _maxCharsOnBone))
                            {
                                continue;
                            }
                            // hasRemoved is false for a shared cell, which was never in the free
                            // list; only removed cells go back to it when the cell is rejected.
                            bool hasRemoved = positionsToSet.Remove(pos);
                            allUsedPositions.Add(pos);
                            // The cell is accepted only if the free cells left still form one
                            // connected group.
                            bool ifNotSplits = CheckFloorNotSplittingByFill(positionsToSet);
                            if (ifNotSplits)
                            {
                                posForChar = pos;
                                posesForWord.Add(posForChar);
                                // Reusing an occupied cell spends one unit of the shared-cell
                                // budget.
                                if (_gameField[(int)pos.x, (int)pos.y, (int)pos.z].occupied)
                                {
                                    multipleBonesLeftOnGameField--;
                                }
                                AddSymbolToGameField(characters[j], posForChar);
                                hasFoundPosMakeNotSplit = true;
                                break;
                            }
                            else
                            {
                                if (hasRemoved)
                                {
                                    positionsToSet.Add(pos);
                                }

                                allUsedPositions.Remove(pos);
                            }
                        }
                        // No usable neighbour was found, so this attempt fails.
                        if (!hasFoundPosMakeNotSplit)
                        {
                            levelMadeSuccesfully = false;
                            break;
                        }
                    }
                    // Clears this floor in the model and leaves the inner loop; the outer do-while
                    // then restarts the floor.
                    if (!levelMadeSuccesfully)
                    {
                        PrepareFloorOnGameFieldWithBones(i);
                        badTryes++;
                        break;
                    }
                    wordsPositions.Add(posesForWord);
                }
            }
            while (!levelMadeSuccesfully);
            MyDebug.Log(badTryes+ " bad tryes to make level");
            // Floors are appended in order, which keeps words grouped by floor.
            _wordsOnThisLevel.AddRange(wordsToSet);
            _positionsOnThisLevel.AddRange(wordsPositions);
            _wordsOnFloorsNumber.Add(wordsToSet.Count);
        }
        MyDebug.Log("MGM: Level generated, " + _wordsOnThisLevel.Count + " words");
    }

    /// <summary>
    /// Shuffles word order inside each floor's block of indexes, swapping words, positions and
    /// colors together so the three lists stay aligned. Blocks come from _wordsOnFloorsNumber:
    /// counts [3, 2] give blocks 0–2 and 3–4, and no word moves across floors.
    /// </summary>
    void RandomizeWordsOrderOnFloors()
    {
        if (!randomizeWordsOrder)
        {
            return;
        }
        int minIndex = 0;
        for (int i = 0; i < _wordsOnFloorsNumber.Count; i++)
        {
            int numOfWordsOnFloor = _wordsOnFloorsNumber[i];
            int maxIndex = numOfWordsOnFloor + minIndex;
            while (maxIndex > minIndex)
            {
                maxIndex--;
                // The random index covers the whole block; when it equals maxIndex no swap is
                // made.
                int randIndex = Random.Range(minIndex, (numOfWordsOnFloor + minIndex));
                if (maxIndex == randIndex)
                {
                    continue;
                }
                string tempString = _wordsOnThisLevel[randIndex];
                _wordsOnThisLevel[randIndex] = _wordsOnThisLevel[maxIndex];
                _wordsOnThisLevel[maxIndex] = tempString;

                List<SerializableVector3> tempPosList = _positionsOnThisLevel[randIndex];
                _positionsOnThisLevel[randIndex] = _positionsOnThisLevel[maxIndex];
                _positionsOnThisLevel[maxIndex] = tempPosList;

                List<BoneColor> tempColorList = _colorsOnThisLevel[randIndex];
                _colorsOnThisLevel[randIndex] = _colorsOnThisLevel[maxIndex];
                _colorsOnThisLevel[maxIndex] = tempColorList;
            }
            minIndex += numOfWordsOnFloor;
        }
        MyDebug.Log("MGM: Words randomized");
    }

    /// <summary>
    /// Tutorial levels take their shape from a fixed template list.
    /// </summary>
    void LoadBasicPosListForTutorial(int tutorialIndex)
    {
        _posList = DifficaltTemplates.tutorPosList[tutorialIndex];
    }

    /// <summary>
    /// Loads tutorial positions, colors and word counts from templates and fetches each word from
    /// localization by pack, level and a number counted from the end: with 3 words, index 0 uses
    /// number 2. On level 7 the keyword is used instead for the first word after index 0 whose
    /// length matches it.
    /// </summary>
    void LoadLevelForTutorial(int tutorialIndex)
    {
        _positionsOnThisLevel = DifficaltTemplates.tutorPositions[tutorialIndex];
        _colorsOnThisLevel = DifficaltTemplates.tutorColors[tutorialIndex].ToList();
        _wordsOnFloorsNumber = DifficaltTemplates.tutorWordsOnFloor[tutorialIndex];
        _wordsOnThisLevel.Clear();
        PrepareKeyWord();
        bool usedKeyword = false;
        for (int i = 0; i < _positionsOnThisLevel.Count; i++)
        {
            if ((_sp.CurrentLevel == 7) && (!usedKeyword) && (_keyword != String.Empty) &&
                (_keyword.Length == _positionsOnThisLevel[i].Count) && (i != 0))
            {
                _wordsOnThisLevel.Add(_keyword.ToUpper());
                usedKeyword = true;
            }
            else
            {
                int packNum = _sp.CurrentLevelPack;
                int lvlNum = _sp.CurrentLevel;
                int wordNum = (_positionsOnThisLevel.Count - i) - 1;
                string wordKey = "Tutorial/LvlWordNew" + packNum + "-" + lvlNum + "-" + wordNum;
                MyDebug.Log("MGM: Tutorial term " + wordKey);
                string tutWord = LocalizationManager.GetTranslation(wordKey).ToUpper();
                _wordsOnThisLevel.Add(tutWord);
            }
        }
    }

    /// <summary>
    /// Returns true when saved level data was read into the level lists. Regular levels need a save
    /// and saveAndLoadLevels; daily puzzles load from their own save under pack and level 0
    /// regardless of that flag. A failed read falls back to creating the level.
    /// </summary>
    bool LoadSavedGameLevelIfNeeded()
    {
        bool isHaveToGenerateNewLevel = true;
        if(!_sp.playingDailyPuzzle)
        {
            if (_sp.IfCurrentLevelSaved() && saveAndLoadLevels)
            {
                isHaveToGenerateNewLevel = false;
            }

            if (!isHaveToGenerateNewLevel)
            {
                bool LevelDataHasLoaded = _sp.RetrieveLevelData(_sp.CurrentLevelPack, _sp.CurrentLevel, out _wordsOnThisLevel, out _colorsOnThisLevel, out _positionsOnThisLevel, out _wordsOnFloorsNumber, false);
                if (!LevelDataHasLoaded)
                {
                    isHaveToGenerateNewLevel = true;
                }
            }
        }
        else
        {
            if (_sp.IfDaylyPuzzleLevelSaved())
            {
                isHaveToGenerateNewLevel = false;
            }

            if (!isHaveToGenerateNewLevel)
            {
                MyDebug.Log("Loading daily puzzle from save");
                bool LevelDataHasLoaded = _sp.RetrieveLevelData(0, 0, out _wordsOnThisLevel, out _colorsOnThisLevel, out _positionsOnThisLevel, out _wordsOnFloorsNumber, true);
                if (!LevelDataHasLoaded)
                {
                    isHaveToGenerateNewLevel = true;
                }
            }

        }

        return !isHaveToGenerateNewLevel;
    }

    /// <summary>
    /// Returns false when any word has no positions or any saved position is missing from the
    /// bundled shape on its floor; the caller then deletes the save and creates the level again.
    /// </summary>
    bool CheckIfSavedLevelSameAsBundled()
    {
        for (int i = 0; i < _positionsOnThisLevel.Count; i++)
        {
            if (_positionsOnThisLevel[i].Count == 0)
            {
                return false;
            }
            for (int j = 0; j < _positionsOnThisLevel[i].Count; j++)
            {
                SerializableVector3 posOnLevel = _positionsOnThisLevel[i][j];
                bool ifThisPosInBundle = false;
                int posFloor = (int)posOnLevel.z;
                for (int k = 0; k < _posList[posFloor].Count; k++)
                {
                    SerializableVector3 posOnBundle = _posList[posFloor][k];
                    if((posOnLevel.x == posOnBundle.x) && (posOnLevel.y == posOnBundle.y) && (posOnLevel.z == posOnBundle.z))
                    {
                        ifThisPosInBundle = true;
                        break;
                    }
                }
                if(!ifThisPosInBundle)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Melts ice after a word is solved on the same floor. With one word left on the floor all ice
    /// melts, so that word can be formed. Otherwise the saved sequence names the next word: entries
    /// already solved are dropped and the first unsolved one melts; with no sequence, or when
    /// nothing melted, a random unsolved word melts instead.
    /// </summary>
    void ClearIceOnWordIfNeeded()
    {
        bool isIceCleared = false;
        if (_wordsOnFloorLeft == 1)
        {
            isIceCleared = ClearAllIce();
        }
        else
        {
            if((_currentFloorIceRemoveSeq == null) || (_currentFloorIceRemoveSeq.Count == 0))
            {
                isIceCleared = ClearIceOldMethod(isIceCleared);
            }
            else
            {
                // Sequence entries are floor indexes, the same numbering as _wordsOnFloor.
                int wordForChecking = _currentFloorIceRemoveSeq[0];
                while(_solvedWordsOnTheFloorIndexes.Contains(wordForChecking))
                {
                    _currentFloorIceRemoveSeq.Remove(wordForChecking);
                    if(_currentFloorIceRemoveSeq.Count > 0)
                    {
                        wordForChecking = _currentFloorIceRemoveSeq[0];
                    }
                    else
                    {
                        wordForChecking = -1;
                        break;
                    }
                }
                if(wordForChecking != -1)
                {
                    _currentFloorIceRemoveSeq.Remove(wordForChecking);
                    // Maps the floor word to its level index to reach its positions; level words
                    // are distinct, so the first match is the word.
                    int wordIndex = _wordsOnThisLevel.IndexOf(_wordsOnFloor[wordForChecking]);
       
                    List<SerializableVector3> wordPositions = _positionsOnThisLevel[wordIndex];
                    for (int j = 0; j < wordPositions.Count; j++)
                    {
                        SerializableVector3 wP = wordPositions[j];
                        for (int i = 0; i < _bonesOnGameField.Count; i++)
                        {
                            BoneController boneController = _bonesOnGameField[i].GetComponent<BoneController>();
                            if(!boneController.underIce)
                            {
                                continue;
                            }
                            SerializableVector3 bcCoords = boneController.gameFieldCoords;
                            if ((bcCoords.z == wP.z) && (bcCoords.x == wP.x) && (bcCoords.y == wP.y))
                            {
                                boneController.boneIce.GetComponent<Animator>().SetTrigger(disappear);
                                isIceCleared = true;
                                boneController.underIce = false;
                                wordsView.DeIceCharWithPosition(bcCoords);
                                break;
                            }
                        }
                    }
                }
                if(!isIceCleared)
                {
                    isIceCleared = ClearIceOldMethod(isIceCleared);
                }
                
            }


        }
        if (isIceCleared)
        {
            Toolbox.Instance.soundManager.PlayBoneDefreezeSound();
        }
    }

    /// <summary>
    /// Collects unsolved words on the current floor, picks one at random and melts every frozen
    /// tile on its cells. Returns true if it melted anything or isIceCleared was already true.
    /// </summary>
    bool ClearIceOldMethod(bool isIceCleared)
    {
        List<List<SerializableVector3>> wordsPositionsOnThisFloor = new List<List<SerializableVector3>>();
        for (int i = 0; i < _positionsOnThisLevel.Count; i++)
        {
            // A word's floor is read from its first position; all letters of a word lie on one
            // floor.
            int floorToCheck = (int)_positionsOnThisLevel[i][0].z;
            if (floorToCheck == _currentFloor)
            {
                if (!_solvedWordsOnTheFloorIndexes.Contains(wordsView.GetFloorIndexOfWord(_wordsOnThisLevel[i])))
                {
                    wordsPositionsOnThisFloor.Add(_positionsOnThisLevel[i]);
                }
            }
        }
        if (wordsPositionsOnThisFloor.Count > 0)
        {
            int wordIndexPositionsToClear = Random.Range(0, wordsPositionsOnThisFloor.Count);
            List<SerializableVector3> positionsToClear = wordsPositionsOnThisFloor[wordIndexPositionsToClear];
            for (int j = 0; j < positionsToClear.Count; j++)
            {
                SerializableVector3 posToClear = positionsToClear[j];
                for (int i = 0; i < _bonesOnGameField.Count; i++)
                {
                    BoneController boneController = _bonesOnGameField[i].GetComponent<BoneController>();
                    if (!boneController.underIce)
                    {
                        continue;
                    }
                    SerializableVector3 bcCoords = boneController.gameFieldCoords;
                    if ((bcCoords.z == posToClear.z) && (bcCoords.x == posToClear.x) && (bcCoords.y == posToClear.y))
                    {
                        boneController.boneIce.GetComponent<Animator>().SetTrigger("Disappear");
                        isIceCleared = true;
                        boneController.underIce = false;
                        wordsView.DeIceCharWithPosition(bcCoords);
                    }
                }
            }
        }

        return isIceCleared; 
    }

    /// <summary>
    /// Melts every frozen tile on the board and reports whether any was frozen.
    /// </summary>
    bool ClearAllIce()
    {
        bool iceWasCleared = false;
        for (int i = 0; i < _bonesOnGameField.Count; i++)
        {
            BoneController boneController = _bonesOnGameField[i].GetComponent<BoneController>();
            if (!boneController.underIce)
            {
                continue;
            }
            boneController.boneIce.GetComponent<Animator>().SetTrigger(disappear);
            iceWasCleared = true;
            boneController.underIce = false;
            wordsView.DeIceCharWithPosition(boneController.gameFieldCoords);
        }

        return iceWasCleared;
    }

    /// <summary>
    /// Puts ice on the current floor. Saved ice is restored by tile index; with none saved, new ice
    /// is chosen and saved. The number frozen is the floor's character count times the ice factor,
    /// truncated: 12 characters at 0.4 give 4. One word is always left free; the others are visited
    /// in random order and their single-character Stone tiles freeze until the count runs out.
    /// </summary>
    void FillCurrentFloorWithIce()
    {
        posesToIce.Clear();
        if (_currDiffIceFactor == 0)
        {
            return;
        }
        bool IsThereIce = false;
        int[] iceIndexes = _sp.RetrieveIceFloorData(_sp.CurrentLevelPack, _sp.CurrentLevel, _currentFloor, _sp.playingDailyPuzzle);
        // null means ice was never chosen for this floor.
        if (iceIndexes == null)
        {
            int numberOfCharsOnCurrFloor = 0;
            float chance = _currDiffIceFactor;
            List<List<SerializableVector3>> wordsPositionsOnThisFloor = new List<List<SerializableVector3>>();
            for (int i = 0; i < _positionsOnThisLevel.Count; i++)
            {
                int floorToCheck = (int)_positionsOnThisLevel[i][0].z;
                if (floorToCheck == _currentFloor)
                {
                    wordsPositionsOnThisFloor.Add(_positionsOnThisLevel[i]);
                    numberOfCharsOnCurrFloor += _positionsOnThisLevel[i].Count;
                }
            }

            int charsToFreeze = (int) (numberOfCharsOnCurrFloor*chance);
            // On pack 0 levels 6 and 5, when the floor has more than one word, the word kept free
            // is fixed to 1 and 0.
            int unfrozenWordIndex = Random.Range(0, wordsPositionsOnThisFloor.Count);
            if((wordsPositionsOnThisFloor.Count>1) && (!_sp.playingDailyPuzzle) && (_sp.CurrentLevelPack == 0) && (_sp.CurrentLevel == 6) )
            {
                unfrozenWordIndex = 1;
            }
            if((wordsPositionsOnThisFloor.Count>1) && (!_sp.playingDailyPuzzle) && (_sp.CurrentLevelPack == 0) && (_sp.CurrentLevel == 5) )
            {
                unfrozenWordIndex = 0;
            }
            // Indexes here follow level order filtered to this floor, the same order
            // UpdateWordViewAfterFloorChanged uses, so they are floor indexes.
            List<int> wordsToIceIndexesSequence = new List<int>();
            for (int i = 0; i < wordsPositionsOnThisFloor.Count; i++)
            {                
                if(i == unfrozenWordIndex)
                {
                    continue;
                }
                wordsToIceIndexesSequence.Add(i);
            }
            Shuffle(wordsToIceIndexesSequence);
            for (int j = 0; j < wordsToIceIndexesSequence.Count; j++)
            {
                if (charsToFreeze <= 0)
                {
                    break;
                }
                List<SerializableVector3> positionsToFroze = wordsPositionsOnThisFloor[wordsToIceIndexesSequence[j]];
                for (int k = 0; k < positionsToFroze.Count; k++)
                {
                    if (charsToFreeze <= 0)
                    {
                        break;
                    }
                    SerializableVector3 posToFroze = positionsToFroze[k];
                    for (int i = 0; i < _currentFloorBoneControllersCache.Count; i++)
                    {
                        if (_currentFloorBoneControllersCache[i].GetComponent<ChangeSpriteController>().BoneColor != BoneColor.Stone)
                        {
                            continue;
                        }
                        BoneController boneController = _currentFloorBoneControllersCache[i];
                        // Tiles holding more than one character never freeze.
                        if (boneController.Kolvo > 1)
                        {
                            continue;
                        }
                        Vector3 bcCoords = boneController.gameFieldCoords;
                        if ((bcCoords.z == posToFroze.z) && (bcCoords.x == posToFroze.x) && (bcCoords.y == posToFroze.y))
                        {
                            charsToFreeze--;
                            IsThereIce = true;
                            boneController.underIce = true;
                            boneController.boneIce.SetActive(true);
                            // IceType gets 1, 2 or 3, because the int Random.Range leaves out its
                            // upper bound.
                            boneController.boneIce.GetComponent<Animator>().SetInteger(iceType, UnityEngine.Random.Range(1, 4));
                            posesToIce.Add(bcCoords);
                            if (saveAndLoadLevels)
                            {
                                _sp.SaveIceFloorData(_sp.CurrentLevelPack, _sp.CurrentLevel, _currentFloor, boneController.index, _sp.playingDailyPuzzle);
                            }
                            break;
                        }
                    }
                }
            }
            // The melt order is a second shuffle of the candidate words, saved so a reload melts
            // them in the same order.
            if (IsThereIce)
            {
                Shuffle(wordsToIceIndexesSequence);
                _sp.SaveIceRemoveSeqData(_sp.CurrentLevelPack, _sp.CurrentLevel, _currentFloor, wordsToIceIndexesSequence, _sp.playingDailyPuzzle);
                _currentFloorIceRemoveSeq = wordsToIceIndexesSequence;
            }
            if (saveAndLoadLevels)
            {
                // Saves tile index -1, which no tile has, for a floor that got no ice.
                if (!IsThereIce)
                {
                    _sp.SaveIceFloorData(_sp.CurrentLevelPack, _sp.CurrentLevel, _currentFloor, -1, _sp.playingDailyPuzzle); 
                }
            }
        }
        else
        {
            // Restores ice by tile index; indexes follow the reveal scan order.
            for (int i = 0; i < iceIndexes.Length; i++)
            {
                for (int j = 0; j < _bonesOnGameField.Count; j++)
                {
                    BoneController boneController = _bonesOnGameField[j].GetComponent<BoneController>();
                    if (boneController.index == iceIndexes[i])
                    {
                        IsThereIce = true;
                        boneController.underIce = true;
                        boneController.boneIce.SetActive(true);
                        boneController.boneIce.GetComponent<Animator>().SetInteger("IceType", UnityEngine.Random.Range(1, 4));
                        posesToIce.Add(boneController.gameFieldCoords);
                        break;
                    }
                }
            }
            _currentFloorIceRemoveSeq = _sp.RetrieveIceRemoveSeqData(_sp.CurrentLevelPack, _sp.CurrentLevel, _currentFloor, _sp.playingDailyPuzzle);
        }

        if (IsThereIce)
        {
            Toolbox.Instance.soundManager.PlayBoneFreezeSound();
        }
    }

    /// <summary>
    /// Starts the countdown of every Black tile on the current floor. Lower floors get more time:
    /// each floor below the top adds BombFloorOffsetTime, plus a random −2 to 2. Example: 3 floors,
    /// current floor 0, offset 5, base 30 give 30 + 2×5 ± 2, so 38 to 42.
    /// </summary>
    void StartCurrentFloorBombTimersAndTick()
    {
        int numberOfFloors = _posList.Count;
        int floorInverted = numberOfFloors - (_currentFloor + 1);
        int floorsOffsetTime = floorInverted*_sp.BombFloorOffsetTime;
        bool isInitTick = false;

        for (int i = 0; i < _bonesOnGameField.Count; i++)
        {

            if (_bonesOnGameField[i].GetComponent<ChangeSpriteController>().BoneColor == BoneColor.Black)
            {
                int randomBombTimePlusMinus = Random.Range(-2, 3);
                BoneController boneController = _bonesOnGameField[i].GetComponent<BoneController>();
                if (boneController.gameFieldCoords.z == _currentFloor)
                {
                    isInitTick = true;
                    boneController.StartTimer(_currDiffBombTime + floorsOffsetTime +  randomBombTimePlusMinus);
                }
            }
        }
        if (isInitTick)
        {
            StartBombTickSound();
        }
    }

    /// <summary>
    /// Restarts only the tick sound, without resetting timers, when the current floor has a Black
    /// tile.
    /// </summary>
    void StartCurrentFloorBombTickIfNeeded()
    {
        bool isInitTick = false;
        for (int i = 0; i < _bonesOnGameField.Count; i++)
        {
            if (_bonesOnGameField[i].GetComponent<ChangeSpriteController>().BoneColor == BoneColor.Black)
            {
                BoneController boneController = _bonesOnGameField[i].GetComponent<BoneController>();
                if (boneController.gameFieldCoords.z == _currentFloor)
                {
                    isInitTick = true;
                }
            }
        }
        if (isInitTick)
        {
            StartBombTickSound();
        }
    }

    /// <summary>
    /// With needNewColors, draws a color pattern per word from a point budget that is reset to the
    /// floor's allowance whenever the word's floor changes, subtracting each pattern's cost. Then,
    /// for new and saved colors alike, stacked cells are forced to Stone, new single cells may turn
    /// Black with the bomb factor as chance, and every color is written into the model. Floors
    /// above a saved floor are skipped.
    /// </summary>
    void FillGameFieldColors(bool needNewColors)
    {
        if (needNewColors)
        {
            _colorsOnThisLevel.Clear();
            int floorOfChar = -1;
            int colorPointsLeft = 0;
            for (int i = 0; i < _wordsOnThisLevel.Count; i++)
            {
                string word = _wordsOnThisLevel[i];
                int pointsUsedForWordCost;
                List<BoneColor> wordColorsList;
                int charFloor = (int)_positionsOnThisLevel[i][0].z;
                if (charFloor != floorOfChar)
                {
                    floorOfChar = charFloor;
                    colorPointsLeft = _levelsDBManager.GetColorPointsForFloor(charFloor, _sp.playingDailyPuzzle);
                }
                // Once the floor's points run out, GetColorRuleIndex still returns 1, so later
                // words still get a pattern and the remaining points go below zero.
                BoneColor[] wordColors = GetArrayOfColorsForWord(word, colorPointsLeft, out pointsUsedForWordCost);
                wordColorsList = new List<BoneColor>();
                for (int j = 0; j < wordColors.Length; j++)
                {
                    wordColorsList.Add(wordColors[j]);
                }
                colorPointsLeft -= pointsUsedForWordCost;
                _colorsOnThisLevel.Add(wordColorsList);
            }
        }
        for (int i = 0; i < _positionsOnThisLevel.Count; i++)
        {
            if (_loadedCurrentFloor > -1)
            {
                if(_positionsOnThisLevel[i][0].z > _loadedCurrentFloor)
                {
                    continue;
                }
            }
            List<SerializableVector3> wordPositions = _positionsOnThisLevel[i];
            for (int j = 0; j < wordPositions.Count; j++)
            {
                SerializableVector3 pos = wordPositions[j];
                // A stacked cell is always Stone, replacing whatever color the word's list held
                // for it.
                if (_gameField[(int) pos.x, (int) pos.y, (int) pos.z].numberOf > 1)
                {
                    _colorsOnThisLevel[i][j] = BoneColor.Stone;
                }
                else
                if (needNewColors)
                {
                    // Random.value lies in 0 to 1, so a bomb factor of 0.1 turns about one single
                    // cell in ten Black.
                    float chanceOfBomb = Random.value;
                    if (chanceOfBomb < _currDiffBombFactor)
                    {
                        _colorsOnThisLevel[i][j] = BoneColor.Black;
                    }
                }
                _gameField[(int) pos.x, (int) pos.y, (int) pos.z].color = _colorsOnThisLevel[i][j];
            }
        }
    }

    /// <summary>
    /// Creates the tile objects for floors 0 up to the top floor still in play, scanning each floor
    /// from row 13 down to row 0 and column 0 to 13. Tile indexes and reveal delays follow that
    /// scan order, the delay growing by _boneAppearDelay per tile. After the last delay,
    /// SetAfterRevealGameState finishes the start.
    /// </summary>
    void FillGameFieldViewMultiBones()
    {

        int boneIndex = 0;
        _sp.gameState = GameState.RevealingBones;
        float delay = 0;
        int floorNumToReveal;
        // All floors for a new level; floors 0 to the saved floor for a resumed one.
        if (_loadedCurrentFloor == -1)
        {
            floorNumToReveal = _posList.Count;
        }
        else
        {
            floorNumToReveal = _loadedCurrentFloor + 1;
        }

        // Counts every shape cell, including floors not built; used for the reveal speed and as
        // the level's score.
        int numOfAllChars = 0;
        for (int i = 0; i < _posList.Count; i++)
        {
            for (int j = 0; j < _posList[i].Count; j++)
            {
                numOfAllChars++;
            }
        }

        _numberOfAllChars = numOfAllChars;
        SetBoneAppearDelay(numOfAllChars);

        for (int c = 0; c < floorNumToReveal; c++)
        {
            List<SerializableVector3> currentFloorPositions = _posList[c];
            for (int i = 13; i >= 0; i--)
            {
                for (int j = 0; j < 14; j++)
                {
                    if (currentFloorPositions.Contains(new Vector3(j, i, c)))
                    {
                        int positionIndexInList = currentFloorPositions.IndexOf(new Vector3(j, i, c));

                        //создание боунов по координатам

                        Vector3 worldPos = GetWorldLocalPositionForBoneLogicCoords(currentFloorPositions[positionIndexInList]);
                        char boneChar = _gameField[(int) currentFloorPositions[positionIndexInList].x,
                            (int) currentFloorPositions[positionIndexInList].y, c].symbol;
                        int numberOfBonesOnFieldPos = _gameField[(int) currentFloorPositions[positionIndexInList].x,
                            (int) currentFloorPositions[positionIndexInList].y, c].numberOf;
                        BoneColor colorOfBone = _gameField[(int) currentFloorPositions[positionIndexInList].x,
                            (int) currentFloorPositions[positionIndexInList].y, c].color;

                        GameObject bone = Instantiate(bonePrefab, bonesContainer, false);
                        Vector3 boneLocalPos = new Vector3(worldPos.x, worldPos.y, -worldPos.z);
                        bone.transform.localPosition = boneLocalPos;

                        BoneController boneContr = bone.GetComponent<BoneController>();
                        boneContr.mainGameManager = this;
                        boneContr.Symbol = boneChar;
                        boneContr.Kolvo = numberOfBonesOnFieldPos;
                        boneContr.GetComponent<ChangeSpriteController>().BoneColor = colorOfBone;
                        //shadow initialization
                        Transform boneShadow = bone.transform.Find("Shadow");
                        boneShadow.GetComponent<ChangeSpriteController>().BoneColor = colorOfBone;
                        Transform lightBox = bone.transform.Find("LightBox");
                        lightBox.GetComponent<ChangeSpriteController>().BoneColor = colorOfBone;
                        Color shadowColor = boneShadow.GetComponent<SpriteRenderer>().color;
                        if (bone.transform.localPosition.z == 0)
                        {
                            shadowColor.a = 1f;
                        }
                        else
                        {
                            shadowColor.a = 1f;
                        }

                        boneShadow.GetComponent<SpriteRenderer>().color = shadowColor;
                        bone.name = "Bone_" + boneIndex;
                        boneContr.gameFieldCoords = new Vector3(currentFloorPositions[positionIndexInList].x,
                            currentFloorPositions[positionIndexInList].y, c);
                        boneContr.index = boneIndex;
                        boneContr.numberOfBonesAtStart = numOfAllChars;
                        boneIndex++;
                        // Draw order: rows lower on screen draw above higher rows, and each floor
                        // adds 60. Example: y 4 on floor 1 gives (12 − 4)×5 + 1×60 = 100.
                        bone.GetComponent<SpriteRenderer>().sortingOrder = (12 - (int) boneContr.gameFieldCoords.y) * 5 +
                                                                            (int) worldPos.z * 12 * 5;
                        boneContr.defBoneOrderInLayer =
                            bone.GetComponent<SpriteRenderer>().sortingOrder;
                        boneContr.UpdateChildrenSortingOrder();
                        _bonesOnGameField.Add(bone);
                        _bonesOnGameFieldControllers.Add(boneContr);
                        // The second argument is how many floors this tile sits below the top
                        // built floor.
                        boneContr.AnimateRevealWithDelay(delay, floorNumToReveal - (c + 1));
                        delay += _boneAppearDelay;
                    }
                }
            }
        }

        // The word-to-tile map is built only after every tile exists; positions on floors not
        // built map to null.
        FillBoneControllersToWordsDB();
        Invoke("SetAfterRevealGameState", delay);
    }

    /// <summary>
    /// Turns the mouse into selections. While the button is held, the tile under the pointer starts
    /// a selection, extends it with an adjacent tile, trims it back to an earlier tile, or in
    /// OneByOne mode ends it. On release, the mode decides whether the selection is checked now or
    /// waits for more taps. Nothing happens during a blocking tutorial animation or while the VIP
    /// popup is open.
    /// </summary>
    void InputProcessing()
    {
        if((_tutorialManager.currentTutorialStep != TutorialStep.TutorialEnded) && _tutorialManager.TutorialLightAnimatorActive())
        {
            return;
        }
        if (_vipPopupOpened)
        {
            return;
        }
        bool needToUpdateWordView = false;
        // GetMouseButton is true on every frame the button is held, so this block runs for each
        // frame of a press.
        if (Input.GetMouseButton(0) && (_tutorialManager.currentTutorialStep != TutorialStep.Level_4_LightLevelsButton))
        {
            // A selection still marked while the state is WaitingTurn is finished first.
            if ((_sp.gameState == GameState.WaitingTurn) && (_selectionMode != SelectingMode.NoSelection))
            {
                SelectionFinished();
            }
            if ((!_touchOnBonesDisabled) && (_sp.gameState == GameState.WaitingTurn) && (_selectionMode == SelectingMode.NoSelection))
            {
                BoneController boneCtrl = GetTouchingBone();
                _lastTouchedBC = boneCtrl;
                // Frozen tiles only shake and never join a selection.
                if ((boneCtrl != null) && (boneCtrl.underIce))
                {
                    boneCtrl.Vibro();
                }
                else
                    if (boneCtrl != null)
                {
                    _sp.gameState = GameState.SelectingBones;
                    _boneControllersStack.Add(boneCtrl);
                    boneCtrl.GetUp();
                    _selectionMode = SelectingMode.NotDefined;
                    StartBoneHotspotsAnimating();
                    needToUpdateWordView = true;
                }
            }
            else if ((!_touchOnBonesDisabled) && (_sp.gameState == GameState.SelectingBones))
            {
                BoneController boneCtrl = GetTouchingBone();
                if ((boneCtrl != null) && (boneCtrl.underIce))
                {
                    boneCtrl.Vibro();
                }
                else
                    if (boneCtrl!=null)
                {
                    if (!_boneControllersStack.Contains(boneCtrl))
                    {
                        // Selections stop at 7 tiles, the longest word the generator makes.
                        if(_boneControllersStack.Count == 7)
                        {
                            return;
                        }
                        Vector3 lastBoneInStackPos = _boneControllersStack[_boneControllersStack.Count - 1].gameFieldCoords;
                        Vector3 boneToStackPos = boneCtrl.gameFieldCoords;
                        Vector3 posDifference = boneToStackPos - lastBoneInStackPos;
                        // Only a tile within 2 units in x and y on the same floor as the last
                        // picked tile can follow it, the same rule as IfVectorsNear.
                        if((Mathf.Abs(posDifference.x)<=2)&&(Mathf.Abs(posDifference.y) <= 2)&&(posDifference.z == 0))
                        {
                            _boneControllersStack.Add(boneCtrl);
                            boneCtrl.GetUp();
                            _lastUppedBoneThisTouch = boneCtrl;
                            _lastTouchedBC = boneCtrl;
                            if(_selectionMode == SelectingMode.NotDefined)
                            {
                                _selectionMode = SelectingMode.Continuous;
                            }
                            // A second tile added within the same press turns OneByOne into
                            // Continuous; the first one only marks the press.
                            if ((_selectionMode == SelectingMode.OneByOne) && (_touching))
                            {
                                _selectionMode = SelectingMode.Continuous;
                            }
                            else
                            {
                                _touching = true;
                            }
                            // The new arrow links the previous tile to this one.
                            GameObject fromBone = _boneControllersStack[_boneControllersStack.Count - 2].gameObject;
                            GameObject toBone = boneCtrl.gameObject;
                            GameObject lightArr = PlaceLightArrowBetweenBones(fromBone, toBone);
                            _lightArrowStack.Add(lightArr);
                            needToUpdateWordView = true;
                        }
                        else if (_selectionMode == SelectingMode.OneByOne)
                        {
                            // In OneByOne a non-adjacent tap ends the selection and blocks touches
                            // until release.
                            SelectionFinished();
                            needToUpdateWordView = true;
                            _touchOnBonesDisabled = true;
                        }

                        
                    }
                    else if (boneCtrl != _boneControllersStack[_boneControllersStack.Count - 1])
                    {
                        // Touching an earlier tile drops everything after it. Arrow k links tiles
                        // k and k+1, so keeping tiles 0 to n keeps arrows 0 to n−1. Example: 5
                        // tiles, touch index 2: tiles 3 and 4 go down and arrows 2 and 3 are
                        // destroyed.
                        int indexOfBC = _boneControllersStack.IndexOf(boneCtrl);
                        for (int i = indexOfBC + 1; i < _boneControllersStack.Count; i++)
                        {
                            _boneControllersStack[i].GetDown(false);
                        }
                        for (int i = indexOfBC; i < _lightArrowStack.Count; i++)
                        {
                            Destroy(_lightArrowStack[i]);
                        }
                        _boneControllersStack.RemoveRange(indexOfBC + 1, _boneControllersStack.Count - indexOfBC - 1);
                        _lightArrowStack.RemoveRange(indexOfBC, _lightArrowStack.Count - indexOfBC);
                        needToUpdateWordView = true;
                    }else if((_selectionMode==SelectingMode.OneByOne)&&(_lastUppedBoneThisTouch == null))
                    {
                        // The touched tile is the last one here. In OneByOne, tapping it in a
                        // press that raised nothing removes it with its arrow; removing the only
                        // tile ends the selection.
                        int boneNumber = _boneControllersStack.IndexOf(boneCtrl);
                        boneCtrl.GetDown(false);
                        if (_lightArrowStack.Count > 0)
                        {
                            Destroy(_lightArrowStack[boneNumber - 1]);
                            _lightArrowStack.RemoveAt(boneNumber - 1);
                        }
                        _boneControllersStack.Remove(boneCtrl);
                        if (_boneControllersStack.Count == 0)
                        {
                            SelectionFinished();
                        }
                        needToUpdateWordView = true;
                        _touchOnBonesDisabled = true;
                    }
                }
                else
                {
                    // Tapping empty space in OneByOne ends the selection, unless this press
                    // already added a tile.
                    if ((_selectionMode == SelectingMode.OneByOne)&&(!_touching))
                    {
                        SelectionFinished();
                        needToUpdateWordView = true;
                        _touchOnBonesDisabled = true;
                    }
                }
            }
        }
       
        // Release: a Continuous selection is checked now; a lone first tile switches to OneByOne
        // and waits; a OneByOne selection shorter than the shortest unsolved word waits; one
        // longer than the longest is checked and fails; otherwise it is checked only when
        // IntermediateCheck finds the word, an extra word, or that no unsolved word is longer.
        if (Input.GetMouseButtonUp(0))
        {
            _touching = false;
            _lastUppedBoneThisTouch = null;
            if ((_sp.gameState == GameState.SelectingBones) && (_selectionMode == SelectingMode.Continuous))
            {
                SelectionFinished();
            }
            else
            if ((_sp.gameState == GameState.SelectingBones) && (_boneControllersStack.Count == 1) && (_selectionMode== SelectingMode.NotDefined))
            {
                _selectionMode = SelectingMode.OneByOne;
            }
            else
            if ((_sp.gameState == GameState.SelectingBones) && (_selectionMode == SelectingMode.OneByOne) && (_boneControllersStack.Count < GetMinWordLengthOnTheFloor()))
            {
                needToUpdateWordView = true;
                _touchOnBonesDisabled = false;
            }
            else
            if ((_sp.gameState == GameState.SelectingBones) && (_selectionMode == SelectingMode.OneByOne) && (_boneControllersStack.Count > GetMaxWordLengthOnTheFloor()))
            {
                SelectionFinished();
                _touchOnBonesDisabled = false;
            }
            else
            if ((_sp.gameState == GameState.SelectingBones) && (_selectionMode == SelectingMode.OneByOne))
            {
                bool ifWordIsIntermwdiateFound;
                bool canBeLeaf;
                bool canSitDown;
                ifWordIsIntermwdiateFound = IntermediateCheck(out canBeLeaf, out canSitDown);
                if (ifWordIsIntermwdiateFound || canBeLeaf || canSitDown)
                {
                    SelectionFinished();
                    _touchOnBonesDisabled = false;
                }
                else
                {
                    needToUpdateWordView = true;
                    _touchOnBonesDisabled = false;
                }
            }

            // Clears a touch block once the selection has ended and play is waiting again.
            if ((_touchOnBonesDisabled) && (_sp.gameState == GameState.WaitingTurn))
            {
                _touchOnBonesDisabled = false;
            }
            // Restores every collider on the floor to full size.
            ReturnBonesColliders();
        }
        if (needToUpdateWordView)
        {
            _charsStackViewController.UpdateWithBones(_boneControllersStack);
        }
    }

    /// <summary>
    /// Maps each word to the tile controllers on its positions, in letter order; a stacked tile
    /// appears in every word that uses its cell.
    /// </summary>
    void FillBoneControllersToWordsDB()
    {
        for (int i = 0; i < _wordsOnThisLevel.Count; i++)
        {
            List<SerializableVector3> wordPositions = _positionsOnThisLevel[i];
            List<BoneController> boneControllers = new List<BoneController>();
            for (int j = 0; j < wordPositions.Count; j++)
            {
                boneControllers.Add(GetBoneCtrlAtCoords(wordPositions[j]));
            }
            _boneControllersToWords.Add(_wordsOnThisLevel[i], boneControllers);
        }
    }

    /// <summary>
    /// Sets the current floor to the highest floor with tiles left (0 when none), rebuilds the
    /// floor cache and fog, and saves the floor number when allowed. On a new floor or the first
    /// call it sets up ice and starts bomb timers, and after the first call it also rebuilds the
    /// words view. On the same floor it restarts the bomb tick and melts ice for the solved word.
    /// Tutorial checks run last.
    /// </summary>
    void UpdateCurrentFloorAndCheckTutorialConditions(bool firstTime = false)
    {
        StopBombTickSound();
        _currentFloorBoneControllersCache.Clear();
        int maxZ = 0;
        for (int i = 0; i < _bonesOnGameField.Count; i++)
        {
            BoneController boneController = _bonesOnGameField[i].GetComponent<BoneController>();
            // maxZ holds the largest z, the topmost floor that still has tiles.
            if (boneController.gameFieldCoords.z>maxZ)
            {
                maxZ = (int)boneController.gameFieldCoords.z;
            }
        }
        bool hasFloorBeenChanged = !(_currentFloor == maxZ);
        _currentFloor = maxZ;
        for (int i = 0; i < _bonesOnGameField.Count; i++)
        {
            var boneController = _bonesOnGameField[i].GetComponent<BoneController>();
            if((int)boneController.gameFieldCoords.z == _currentFloor)
            {
                _currentFloorBoneControllersCache.Add(boneController);
            }
        }
        UpdateBonesFogStatus();
        if (hasFloorBeenChanged)
        {
            if (_sp.TutorialFinishedAll)
            {
                if (saveAndLoadLevels)
                {
                    if(!_sp.playingDailyPuzzle)
                    {
                        // The first call comes at level start, before any floor has been cleared
                        // in this run.
                        if(!firstTime)
                        {
                            if (saveAndLoadFloors)
                            {
                                _sp.SaveFloorNumberData(_sp.CurrentLevelPack, _sp.CurrentLevel, _currentFloor, _sp.playingDailyPuzzle);
                            }
                        }
                    }
                }
            }
            
        }
        if (hasFloorBeenChanged || firstTime)
        {
            // The first call skips this because StartLevel already set up the words view.
            if (!firstTime)
            {
                UpdateWordViewAfterFloorChanged(firstTime);
            }
            FillCurrentFloorWithIce();
            if(firstTime)
            {
                wordsView.IceChars(false, true);
            }
            StartCurrentFloorBombTimersAndTick();
        }
        else
        {
            StartCurrentFloorBombTickIfNeeded();
            ClearIceOnWordIfNeeded();
        }
        CheckIfNeedShowMultiboneTutorial();
        CheckIfNeedShowIceTutorial();
        CheckIfNeedShowBombTutorial();
    }

    /// <summary>
    /// Applies the inspector level override, then starts the level.
    /// </summary>
    void StartNewGame()
    {
        if (useCustomGamePackAndLevel)
        {
            _sp.CurrentLevel = customGameLevel;
            _sp.CurrentLevelPack = customGameLevelPack;
        }
        if(_sp.playingDailyPuzzle)
        {
            MyDebug.LogWhite("MainGameManager: Starting Daily puzzle, day "+_sp.PlayingDailyPuzzleDayNumber);
        }
        CleanBonesAndStartLevel();
    }

    /// <summary>
    /// Destroys the tiles of a previous run and records whether the level was passed before this
    /// run, which later reward and score checks read.
    /// </summary>
    void CleanBonesAndStartLevel()
    {
        if (_bonesOnGameField != null)
        {
            foreach (GameObject bone in _bonesOnGameField)
            {
                Destroy(bone);
            }
            _bonesOnGameField.Clear();
            _bonesOnGameFieldControllers.Clear();
        }

        _levelWasPassedEarlier = _sp.CurrentLevelPassed();
        StartCoroutine(StartLevel());
    }

    /// <summary>
    /// Coroutine: resets state, builds the level data and the words view for the starting floor,
    /// starts the tutorial stage for the current step, waits one frame, then builds the tiles.
    /// </summary>
    IEnumerator StartLevel()
    {
        _hintsUsed = false;
        UpdateHintsNumberAndButton();
        PrepareAllLists();
        FillGameFieldModelMultiBones();
        UpdateWordViewAfterFloorChanged(true);
        if (_tutorialManager.currentTutorialStep == TutorialStep.FirstStart)
        {
            _tutorialManager.StartLevel1_Phase1_ShowClosedEmptyFramesAndBones(wordsView.transform, bonesContainer);
            yield return null;
        }
        else if (_tutorialManager.currentTutorialStep == TutorialStep.Level_1_WinScene)
        {
            _tutorialManager.StartLevel2_Phase1_ColoredBone(wordsView.transform, bonesContainer);
            yield return null;
        }
        else if (_tutorialManager.currentTutorialStep == TutorialStep.Level_2_WinScene)
        {
            _tutorialManager.StartLevel3_Phase1_ShowFrames(wordsView.transform, bonesContainer);
            yield return null;
        }
        else if (_tutorialManager.currentTutorialStep == TutorialStep.Level_3_WinScene)
        {
            _tutorialManager.StartLevel4_ShowShowFramesAndBones(wordsView.transform, bonesContainer, buttonsManager.homebookButton.transform);
            yield return null;
        }else if ((_tutorialManager.currentTutorialStep == TutorialStep.TutorialEnded) && 
            (_sp.CurrentLevelPack == 0) && (_sp.CurrentLevel == 3) && (!_sp.playingDailyPuzzle) && (!_sp.HintTutorialShowed))
        {
            // The hint tutorial on pack 0 level 3 is shown once, one second after the start.
            _sp.HintTutorialShowed = true;
            Invoke("ShowTutorialHint", 1f);
            yield return null;
        }
        else
        {
            yield return null;
        }
        FillGameFieldViewMultiBones();
        
    }

    /// <summary>
    /// Resizes the colliders of neighbours within 2 units of the touched tile by the angle between
    /// the pointer direction and the neighbour direction, so a neighbour the pointer moves toward
    /// gets a larger collider. Size is 1.2 at 0°, falls linearly to 0.2 at 45°, and is 0.3 beyond
    /// 45°; 22.5° gives 0.7. The touched tile stays at 1.
    /// </summary>
    void UpdateBonesColliders(BoneController touchedBoneController, Vector3 touchPosition)
    {
        Vector3 touched = touchedBoneController.gameFieldCoords;
        touchPosition.z = 0;
        for (int i = 0; i < _currentFloorBoneControllersCache.Count; i++)
        {
            if (_currentFloorBoneControllersCache[i] == touchedBoneController)
            {
                touchedBoneController.SetColliderNormalizedSize(1f);
                continue;
            }
            Vector3 current = _currentFloorBoneControllersCache[i].gameFieldCoords;
            if(Mathf.Abs(current.x - touched.x)> 2f)
            {
                continue;
            }
            if(Mathf.Abs(current.y - touched.y)>2f)
            {
                continue;
            }
            Vector3 touchCenter = touchedBoneController.centerObject.position;
            touchCenter.z = 0;
            Vector3 touchVector = touchPosition - touchCenter;
            Vector3 neighbourCenter = _currentFloorBoneControllersCache[i].centerObject.transform.position;
            neighbourCenter.z = 0;
            Vector3 centerVector = neighbourCenter - touchCenter;
            float angle = Vector3.Angle(centerVector, touchVector);
            float angleNormalized = angle/45f;
            angleNormalized = angleNormalized>1 ? 0.1f : 1 - angleNormalized;
            _currentFloorBoneControllersCache[i].SetColliderNormalizedSize(angleNormalized+0.2f);
        }
    }

    void ReturnBonesColliders()
    {
        for (int i = 0; i < _currentFloorBoneControllersCache.Count; i++)
        {
            _currentFloorBoneControllersCache[i].SetColliderNormalizedSize(1f);
        }
    }

    /// <summary>
    /// Ends the selection: stops the hand and hotspots, starts the check coroutine, and returns the
    /// mode to NoSelection.
    /// </summary>
    void SelectionFinished()
    {
        _tutorialManager.StopMovingHand();
        StopBoneHotspotsAnimating();
        StartCoroutine(WordSelectionFinishedCorutine());
        _selectionMode = SelectingMode.NoSelection;
    }

    /// <summary>
    /// Sends each selected tile, or its flying copy, to the frame position with the same index;
    /// positionsToMove needs one entry per tile.
    /// </summary>
    void AddSelectedWordToEmptyFrames(List<GameObject> wordBonesToAdd, Vector3[] positionsToMove)
    {
        for (int i = 0; i < wordBonesToAdd.Count; i++)
        {
            FlyingBoneController flyingBoneController = null;
            BoneController boneController = wordBonesToAdd[i].GetComponent<BoneController>();
            if (boneController == null)
            {
                flyingBoneController = wordBonesToAdd[i].GetComponent<FlyingBoneController>();
            }
            Vector3 move = positionsToMove[i];
            if (boneController != null)
            {
                boneController.PrepareOrderInLayerForFly();
                boneController.AnimateShadowDisappear();
                boneController.PlayFlySoundAndScaleDown();
            }
            else
            {
                flyingBoneController.PrepareOrderInLayerForFly();
                flyingBoneController.PlayFlySoundAndScaleDown();
            }


            // Only board tiles move here. Flying copies stay in place, and all of them are
            // destroyed when the last one finishes moving, or after the same time if it is a copy.
            if (boneController != null)
            {
                if (i != wordBonesToAdd.Count - 1)
                {
                    boneController.transform.DOMove(move, 0.15f);
                }
                else
                {
                    boneController.transform.DOMove(move, 0.15f).OnComplete(() =>
                    {
                        OnAddLastBoneComplete(wordBonesToAdd);
                    });
                }
            }
            else if (i == wordBonesToAdd.Count - 1)
            {
                DOVirtual.DelayedCall(0.15f, () => OnAddLastBoneComplete(wordBonesToAdd));
            }
        }
    }

    /// <summary>
    /// Destroys every object of the solved word, board tiles and flying copies alike; the board
    /// tiles were already taken out of the model.
    /// </summary>
    void OnAddLastBoneComplete(List<GameObject> addedWordBones)
    {
        foreach (GameObject bone in addedWordBones)
        {
            Destroy(bone);
        }
    }

    /// <summary>
    /// Runs once the reveal delay has passed. Characters on floors above a saved floor were scored
    /// earlier, so they are added to the shown score: floors of 10, 8 and 6 cells with saved floor
    /// 0 add 14. Then the current floor is set up, color frames are opened, and play begins.
    /// </summary>
    void SetAfterRevealGameState()
    {
        int preOpenedScore = 0;
        if (_loadedCurrentFloor > -1)
        {
            for (int i = _loadedCurrentFloor + 1; i < _posList.Count; i++)
            {
                for (int j = 0; j < _posList[i].Count; j++)
                {
                    preOpenedScore++;
                }
            }
        }
        UpdateScoreOnScreenForStart(preOpenedScore);
        UpdateCurrentFloorAndCheckTutorialConditions(true);
        if(openColorFramesAtLevelStart)
        {
            wordsView.OpenColorFramesIfNeeded();
        }
        _sp.gameState = GameState.WaitingTurn;
        ShowTutorialMessagesAndAnimation();
    }

    /// <summary>
    /// Checks the selection against the unsolved words on the floor and returns true on an exact
    /// match. canBeLeaf is set when colors and hinted letters fit a word but the letters differ,
    /// the level was not passed before, the word was not rewarded yet, and it is in the word
    /// database. canSitDown is set when neither holds and no unsolved word is longer, so more taps
    /// cannot help.
    /// </summary>
    bool IntermediateCheck(out bool canBeLeaf, out bool canSitDown)
    {
        canBeLeaf = false;
        int foundWordIndex;
        string word = string.Empty;
        for (int i = 0; i < _boneControllersStack.Count; i++)
        {
            word += _boneControllersStack[i].Symbol;
        }
        bool isWordFound = CheckFullWordOnTheFloor(word, out foundWordIndex);
        if(!isWordFound)
        {
            if ((foundWordIndex >= 0) && (!_levelWasPassedEarlier) && (!_rewardedWords.Contains(word)) && (Toolbox.Instance.wordsDBManager.IsWordInDB(word)))
            {
                canBeLeaf = true;
            }
        }
        canSitDown = false;
        if((!isWordFound) && (!canBeLeaf))
        {
            canSitDown = true;
            int currentLength = word.Length;
            for (int i = 0; i < _wordsOnFloor.Count; i++)
            {
                if (_solvedWordsOnTheFloorIndexes.Contains(i))
                {
                    continue;
                }
                int lenght = _wordsOnFloor[i].Length;
                if (lenght > currentLength)
                {
                    canSitDown = false;
                    break;
                }
            }
        }
        return isWordFound;
    }

    /// <summary>
    /// Checks a finished selection. A found word locks input, flies its letters to the frames,
    /// takes its tiles out of the model, moves word tiles when the player used tiles from other
    /// cells, and continues in OnWordOpenedAndBulbingFlyingCompleted. Anything else lowers the
    /// tiles, may reward an extra word, counts a wrong try and returns to WaitingTurn. Arrows and
    /// the selection are cleared in both cases.
    /// </summary>
    IEnumerator WordSelectionFinishedCorutine()
    {
        Toolbox.Instance.soundManager.ResetBonePitch();
        int matchedWordIndex = -1;
        bool foundWord = false;
        //уничтожение стрелок
        foreach (GameObject lightArrow in _lightArrowStack)
        {
            Destroy(lightArrow);
        }
        //проверка на наличие слова
        string w = string.Empty;
        for (int i = 0; i < _boneControllersStack.Count; i++)
        {
            w += _boneControllersStack[i].Symbol;
        }
        // A word already solved on this floor is never found again.
        if (!_solvedWordsOnTheFloor.Contains(w))
        {
            foundWord = CheckFullWordOnTheFloor(w, out matchedWordIndex);
        }
        if (foundWord)
        {
            if (Toolbox.Instance.statePersister.TapticEnabledByUser)
            {
                TapticManager.Notification(TapticNotification.Success);
            }
            // The last word of the level disables the pot and the level buttons.
            if (_wordsOnLevelLeft == 1)
            {
                _potCtrl.Enabled = false;
                buttonsManager.levelFinishedCantPress = true;
            }

            //тут включается не дающая игроку делать ничего блокировка
            _sp.gameState = GameState.AllBonesFlyingUp;

            Vector3[] positionsToMove;
            // Returns the floor index of the opened frame and where each letter should fly.
            int openedWord = wordsView.OpenWord(w, out positionsToMove, 0.15f);
            _solvedWordsOnTheFloorIndexes.Add(openedWord);
            _solvedWordsOnTheFloor.Add(w);
            _wordsOnFloorLeft--;
            _wordsOnLevelLeft--;
            _numberOfWrongTryes = 0;

            Dictionary<BoneController, BoneController> needToMoveBones;
            // Runs before the tiles leave the model, so Kolvo still holds each tile's count before
            // solving.
            if (!CheckRightSelectionOrder(w, out needToMoveBones))
            {
                MyDebug.LogBlue("MGM: Wrong chars order detected");
                if (needToMoveBones == null)
                {
                    MyDebug.LogBlue("MGM: Need to sit down all bones");
                }
            }
            //обработка заново выбранных букв
            foreach (BoneController boneController in _boneControllersStack)
            {
                _currentFloorBoneControllersCache.Remove(boneController);
                // Lowers the cell count and Kolvo by one; the tile leaves the lists only when its
                // count reaches 0.
                RemoveBoneFromGameFieldModel(boneController);
                if (boneController.GetComponent<ChangeSpriteController>().BoneColor == BoneColor.Black)
                {
                    boneController.StopTimer();
                }
            }
            //конец обработки заново выбранных букв
            List<GameObject> bonesToFly = new List<GameObject>();
            foreach (BoneController boneCtrl in _boneControllersStack)
            {
                // A tile still holding characters stays on the board with a cracked corner and a
                // flying copy goes instead: Kolvo 2 becomes 1 after removal, so a copy flies. At
                // Kolvo 0 the tile itself flies.
                if (boneCtrl.Kolvo > 0)
                {
                    GameObject flyingBone = MakeSpecialBone(boneCtrl.gameObject);
                    bonesToFly.Add(flyingBone);
                    boneCtrl.CrackCorner();
                    boneCtrl.GetDown(true);
                }
                else
                {
                    bonesToFly.Add(boneCtrl.gameObject);
                }
                
            }
            // The solved word needs no more tile lookups.
            _boneControllersToWords.Remove(w);
            AddSelectedWordToEmptyFrames(bonesToFly, positionsToMove);
            // Matches the 0.15 s move in AddSelectedWordToEmptyFrames.
            yield return new WaitForSeconds(0.15f);
            Toolbox.Instance.soundManager.PlayWordSolvedSound();
            // Moves word tiles into the cells the player's tiles left, then waits for the move
            // tween.
            if (needToMoveBones != null)
            {
                float moveTime = 0.5f;
                MoveRightBonesToNewPositions(needToMoveBones, moveTime);
                yield return new WaitForSeconds(moveTime);
                MyDebug.Log("MGM: Bons on gamefield after move: "+_bonesOnGameField.Count);
            }
            OnWordOpenedAndBulbingFlyingCompleted(w);
        }
        else
        {
            
            // An extra word: the tutorial is finished, the selection is not a floor word, the
            // level was not passed before, it was not rewarded yet, its colors fit an unsolved
            // floor word, and it is in the word database.
            if ((_sp.TutorialFinishedAll) && (!_wordsOnFloor.Contains(w)) && 
                (!_levelWasPassedEarlier) && (!_rewardedWords.Contains(w)) &&
                (matchedWordIndex >= 0) && (!_solvedWordsOnTheFloorIndexes.Contains(matchedWordIndex)) && (Toolbox.Instance.wordsDBManager.IsWordInDB(w)))
            {
                _rewardedWords.Add(w);
                // Saved at once so the same word cannot pay again on this level.
                _sp.SaveRewardedWords(_sp.CurrentLevel, _sp.CurrentLevelPack, _rewardedWords, _sp.currentLanguage, _sp.playingDailyPuzzle);
                // The first reward shows the pot tutorial and waits until the tutorial manager
                // lets it continue.
                if(!_sp.TutorialRewardPotPassed)
                {
                    ShowRewardPotPopup1();
                    yield return new WaitUntil(() => _tutorialManager.canContinueRewardPotTutorial);
                    buttonsManager.GetComponent<RewardPotButtonAppearVer1_1>().AppearButton();
                    Invoke("ShowRewardPotPopup2", 0.15f);
                    _sp.TutorialRewardPotPassed = true;
                }
                // The leaf starts at the last selected tile.
                Vector3 posFromFly = _boneControllersStack[_boneControllersStack.Count - 1].transform.position;
                yield return null;
                AnimateLeafForRewardedWord(posFromFly);
            }
            foreach (BoneController boneCtrl in _boneControllersStack)
            {
                boneCtrl.GetDown();
            }
            // On tutorial level 1 the hand traces the current word after any miss; on pack 0
            // levels from 1 up it does so after the fourth miss in a row.
            if (_tutorialManager.currentTutorialStep == TutorialStep.Level_1_RunShowAllFirstWord)
            {
                MoveTutorialHandOnCurrentWord();
            }
            else if ((_sp.CurrentLevelPack == 0) && (_sp.CurrentLevel >= 1) && (!_sp.playingDailyPuzzle))
            {
                _numberOfWrongTryes++;
                if (_numberOfWrongTryes > 3)
                {
                    MoveTutorialHandOnCurrentWord();
                }
            }
            _sp.gameState = GameState.WaitingTurn;
        }
        //уничтожение стрелок
        foreach (GameObject lightArrow in _lightArrowStack)
        {
            Destroy(lightArrow);
        }
        _boneControllersStack.Clear();
        _lightArrowStack.Clear();
        _charsStackViewController.Hide();
    }

    /// <summary>
    /// Each pair moves the word's own tile (key) into the cell of the tile the player used instead
    /// (value). A stacked key tile stays and gives one character to a new copy that moves; a single
    /// one moves itself. Every word reference to the used tile switches to the moved one, which
    /// takes its index and draw order and is drawn 1000 higher while moving.
    /// </summary>
    void MoveRightBonesToNewPositions(Dictionary<BoneController, BoneController> needToMoveBones, float moveTime)
    {
        foreach (KeyValuePair<BoneController, BoneController> movePair in needToMoveBones)
        {
            //создание в данной точке нового стэка с нужными настройками
            BoneController newBone;
            BoneController originalBone = movePair.Key;
            Vector3 newPosition = movePair.Value.gameFieldCoords;
            if (originalBone.Kolvo > 1)
            {
                originalBone.Kolvo--;
                Vector3 originalCoords = originalBone.gameFieldCoords;
                _gameField[(int)originalCoords.x, (int)originalCoords.y, (int)originalCoords.z].numberOf--;
                originalBone.CrackCorner();
                newBone = MakeMultiboneCopy(originalBone);
            }
            else
            {
                newBone = originalBone;
            }
            //для каждого слова, где есть этот куб, надо его поменять на созданный
            foreach (KeyValuePair<string, List<BoneController>> pair in _boneControllersToWords)
            {
                for (int i = 0; i < pair.Value.Count; i++)
                {
                    if (pair.Value[i] == movePair.Value)
                    {
                        pair.Value[i] = newBone;
                    }
                }
            }
            //перемещение и смена глубины
            int neBoneOrder = movePair.Value.defBoneOrderInLayer;
            newBone.GetComponent<SpriteRenderer>().sortingOrder = neBoneOrder + 1000;
            newBone.defBoneOrderInLayer = neBoneOrder;
            newBone.index = movePair.Value.index;
            newBone.UpdateChildrenSortingOrder();
            MoveBoneToTheNewGameFieldPlace(newBone, newPosition);
            newBone.MoveRotate();
            Vector3 pos = GetWorldLocalPositionForBoneLogicCoords(newPosition);
            Vector3 posLocal = new Vector3(pos.x, pos.y, -pos.z);
            // On arrival the tile's start position and normal draw order are restored.
            newBone.transform.DOLocalMove(posLocal, moveTime).SetEase(Ease.OutCubic).OnComplete(() =>
            {
                newBone.SetStartPos();
                newBone.GetComponent<SpriteRenderer>().sortingOrder = newBone.defBoneOrderInLayer;
                newBone.UpdateChildrenSortingOrder(true);

            });
        }
    }

    /// <summary>
    /// Places an arrow midway between two tiles, raised by 0.5 plus heightToGetUpBoneOnTouch,
    /// pointing by the signs of the x and y difference; equal positions keep Up.
    /// </summary>
    GameObject PlaceLightArrowBetweenBones(GameObject fromBone, GameObject toBone)
    {
        GameObject lightArrow = Instantiate(lightArrowPrefab, bonesContainer, true);
        Vector3 fromV = fromBone.GetComponent<BoneController>().StartLocalPos;
        Vector3 toV = toBone.GetComponent<BoneController>().StartLocalPos;
        LightArrowController.Direction arrowDirection = LightArrowController.Direction.Up;
        Vector3 dir = toV - fromV;
        if (dir.x == 0 && dir.y > 0)
        {
            arrowDirection = LightArrowController.Direction.Up;
        }else if(dir.x > 0 && dir.y > 0)
        {
            arrowDirection = LightArrowController.Direction.RightUp;
        }
        else if (dir.x > 0 && dir.y == 0)
        {
            arrowDirection = LightArrowController.Direction.Right;
        }
        else if (dir.x > 0 && dir.y < 0)
        {
            arrowDirection = LightArrowController.Direction.RightDown;
        }
        else if (dir.x == 0 && dir.y < 0)
        {
            arrowDirection = LightArrowController.Direction.Down;
        }
        else if (dir.x < 0 && dir.y < 0)
        {
            arrowDirection = LightArrowController.Direction.LeftDown;
        }
        else if (dir.x < 0 && dir.y == 0)
        {
            arrowDirection = LightArrowController.Direction.Left;
        }
        else if (dir.x < 0 && dir.y > 0)
        {
            arrowDirection = LightArrowController.Direction.LeftUp;
        }
        lightArrow.GetComponent<LightArrowController>().ArrowDirection = arrowDirection;
        Vector3 arrowPos = (toV - fromV) * 0.5f + fromV;
        arrowPos.y += 0.5f + heightToGetUpBoneOnTouch;
        lightArrow.transform.localPosition = arrowPos;
        return lightArrow;
    }

    void UpdateBonesContainerScale()
    {
        float minScale = GetScaleForBoneContainer();
        bonesContainer.localScale = new Vector3(minScale, minScale, 1f);
    }

    

    /// <summary>
    /// Counts the occupied model cells of that color on the given floor.
    /// </summary>
    int HowManyColorOnFloor(BoneColor color, int floor)
    {
        int count = 0;
        for (int i = 0; i < 14; i++)
        {
            for (int j = 0; j < 14; j++)
            {
                if ((_gameField[i, j, floor].color == color) && (_gameField[i, j, floor].occupied))
                {
                    count++;
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Takes one character out of the tile's cell: the count and Kolvo both drop by one. At zero
    /// the cell is freed and the tile leaves both lists; above zero the tile stays in play. Tiles
    /// not in the list are ignored.
    /// </summary>
    void RemoveBoneFromGameFieldModel(BoneController boneCtrl)
    {
        if (_bonesOnGameFieldControllers.Contains(boneCtrl))
        {
            Vector3 boneCoord = boneCtrl.gameFieldCoords;
            _gameField[(int) boneCoord.x, (int) boneCoord.y, (int) boneCoord.z].numberOf--;
            boneCtrl.Kolvo--;
            if (_gameField[(int) boneCoord.x, (int) boneCoord.y, (int) boneCoord.z].numberOf <= 0)
            {
                _gameField[(int) boneCoord.x, (int) boneCoord.y, (int) boneCoord.z].occupied = false;
                _bonesOnGameField.Remove(boneCtrl.gameObject);
                _bonesOnGameFieldControllers.Remove(boneCtrl);
            }
        }
    }

    /// <summary>
    /// Puts the tile's character into another cell, raising its count and marking it occupied; the
    /// tile's old cell is not changed here.
    /// </summary>
    void MoveBoneToTheNewGameFieldPlace(BoneController boneCtrl, Vector3 pos)
    {
        boneCtrl.gameFieldCoords = pos;
        _gameField[(int) pos.x, (int) pos.y, (int) pos.z].numberOf++;
        _gameField[(int) pos.x, (int) pos.y, (int) pos.z].occupied = true;
    }

    /// <summary>
    /// A negative stored hint count is reset to 0 before the button updates.
    /// </summary>
    void UpdateHintsNumberAndButton()
    {
        if (_sp.NumberOfHints < 0)
        {
            _sp.NumberOfHints = 0;
        }
        buttonsManager.UpdateHintsButtonNumber();
    }

    /// <summary>
    /// After the tutorial and with ads enabled, counts wins and shows an interstitial when the
    /// count reaches WhichGameOverShowInterstAD, then resets it: with 3, every third win shows one.
    /// Then the play UI is hidden and the win screen shown.
    /// </summary>
    void ShowWinLevelScene()
    {
        if ((_sp.TutorialFinishedAll) && (_sp.AdsEnabled))
        {
            if (_sp.InterstADShowd < _sp.WhichGameOverShowInterstAD)
            {
                _sp.InterstADShowd += 1;
            }
            if (_sp.InterstADShowd >= _sp.WhichGameOverShowInterstAD)
            {
                _sp.InterstADShowd = 0;
                AdsManager.Instance.StartAdAtPlace("p_game_over");
            }
        }
        _sp.gameState = GameState.WaitingRestart;
        buttonsManager.HideButtonsForWinScreen();
        scoreStar.SetActive(false);
        scoreText.gameObject.SetActive(false);
        wordsView.gameObject.SetActive(false);
        winLevelScreen.SetActive(true);
    }

    /// <summary>
    /// Double score doubles the amount before it is stored; the shown score is then refreshed.
    /// </summary>
    void IncrementScore(int addScore)
    {
        if (_sp.doubleScoreEnabled)
        {
            addScore *= 2;
        }
            _sp.AddScore(addScore);
        
        UpdateScoreOnScreenForStart();
    }

    /// <summary>
    /// Returns true only when the selection spells an unsolved, unfrozen floor word whose colors
    /// match tile by tile. matchedWordIndex ends as the last floor word whose color pattern and
    /// hinted letters fit, even when the letters differ. An exact floor word still under ice
    /// returns false at once with -1.
    /// </summary>
    bool CheckFullWordOnTheFloor(string wordToCheck, out int matchedWordIndex)
    {
        bool IfEqual = true;
        matchedWordIndex = -1; //Для определения наиболее близкого слова, то есть есть нужные буквы(цвет) но положение буквы отличается. 
        if (_wordsOnFloor.Contains(wordToCheck))
        {
            int wordIndex = wordsView.GetWordIndexByString(wordToCheck);
            if (wordsView.IfWordIsUnderIce(wordIndex))
            {
                return false;
            }
        }
        int numOfWords = _wordsOnFloor.Count;
        for (int i = 0; i < numOfWords; i++)
        {
            if (_solvedWordsOnTheFloorIndexes.Contains(i))
            {
                continue;
            }

            if (wordsView.IfWordIsUnderIce(i))
            {
                continue;
            }
            IfEqual = true;
            List<BoneColor> charColors = _colorsOnFloor[i];
            if (charColors.Count != _boneControllersStack.Count)
            {
                IfEqual = false;
            }
            else
            {
                for (int j = 0; j < _boneControllersStack.Count; j++)
                {
                    if (_boneControllersStack[j].GetComponent<ChangeSpriteController>().BoneColor != charColors[j])
                    {
                        IfEqual = false;
                        break;
                    }
                }
            }
            if (IfEqual)
            {
                // Letters opened by hints must also match at their indexes.
                List<int> charIndexesWithHints = wordsView.GetCharIndexesWithHintsOpened(i);
                for (int j = 0; j < charIndexesWithHints.Count; j++)
                {
                    int charIndexWithHint = charIndexesWithHints[j];
                    if (_boneControllersStack[charIndexWithHint].Symbol != _wordsOnFloor[i][charIndexWithHint])
                    {
                        IfEqual = false;
                        break;
                    }
                }
            }
            if (IfEqual)
            {
                matchedWordIndex = i;
                if (wordToCheck == _wordsOnFloor[i])
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Hotspots pulse every second, starting one second after the selection starts, until
    /// StopBoneHotspotsAnimating cancels them.
    /// </summary>
    void StartBoneHotspotsAnimating()
    {
        InvokeRepeating("AnimateFlyingBonesHotSpots", 1f, 1f);
    }

    void StopBoneHotspotsAnimating()
    {
        CancelInvoke("AnimateFlyingBonesHotSpots");
    }

    void AnimateFlyingBonesHotSpots()
    {
        foreach (BoneController boneCtrl in _boneControllersStack)
        {
            boneCtrl.AnimateHotspot();
        }
    }

    /// <summary>
    /// Sets the daily mission, clears the daily save and timer, and adds every character as score.
    /// Day numbers run upward from 0; solving day 6 or later completes the weekly challenge, starts
    /// double coins and wraps the day to 0.
    /// </summary>
    void DailyPuzzleSolved()
    {
        _sp.MissionCompleteDailyPuzzle = true;
        _sp.RemoveDailyPuzzleLevelData();
        TimeManager.Instance.ResetTimeStampForKey(_sp.LanguageStr + "DailyTimerTimer");
        IncrementScore(_numberOfAllChars);
        Toolbox.Instance.popupManager.dayForDaily = _sp.PlayingDailyPuzzleDayNumber;
        if(_sp.PlayingDailyPuzzleDayNumber >= 6)
        {
            _sp.MissionCompleteWeeklyChallenge = true;
            _sp.StartDoubleCoins();
            _sp.PlayingDailyPuzzleDayNumber = 0;
        }
        else
        {
            _sp.PlayingDailyPuzzleDayNumber+=1;
        }

        _sp.dailyLevelJustSolved = true;
    }

    /// <summary>
    /// Redraws the score for the current aspect without changing its value: landscape writes a "#"
    /// suffix with double score, portrait shows the star object instead. The text ends hidden.
    /// </summary>
    void UpdateScoreOnRotate()
    {
        if (_mainCamera.aspect > 1f)
        {
            scoreStar.SetActive(false);
            if(!_sp.doubleScoreEnabled)
            {
                scoreText.Text = "* "+_currentDisplayedScore;
            }
            else
            {
                scoreText.Text = "* "+ _currentDisplayedScore+ "    #";
            }
        }
        else if (!_sp.doubleScoreEnabled)
        {
            scoreStar.SetActive(false);
            scoreText.Text = "* " + _currentDisplayedScore;
        }
        else
        {
            scoreStar.SetActive(true);
            scoreText.Text = "* " + _currentDisplayedScore;
        }
        scoreText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sets the shown score to the stored total plus an addition that is doubled with double score:
    /// total 100, addition 14, double on gives 128. The text is repositioned, then hidden.
    /// </summary>
    void UpdateScoreOnScreenForStart(int addition = 0)
    {
        if (_mainCamera.aspect > 1f)
        {
            scoreStar.SetActive(false);
            if (!_sp.doubleScoreEnabled)
            {
                _currentDisplayedScore = _sp.AllScore + addition;
                scoreText.Text = "* " + _currentDisplayedScore;
            }
            else
            {
                _currentDisplayedScore = _sp.AllScore + addition*2;
                scoreText.Text = "* " + _currentDisplayedScore + "    #";
            }
        }
        else if(!_sp.doubleScoreEnabled)
        {
            scoreStar.SetActive(false);
            _currentDisplayedScore = _sp.AllScore + addition;
            scoreText.Text = "* " + _currentDisplayedScore;
        }
        else
        {
            scoreStar.SetActive(true);
            _currentDisplayedScore = _sp.AllScore + addition*2;
            scoreText.Text = "* " +_currentDisplayedScore;
        }
        scoreText.GetComponent<UIRectRotationChangerButton>().RepositionNow();
        scoreText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Level completion: missions, first-pass score, pass flag and save removal for regular levels,
    /// or the daily sequence; then the matching tutorial win scene, and either the win screen or,
    /// for a daily puzzle, a return to the levels scene.
    /// </summary>
    void LevelSolvedActions()
    {
        if((!_hintsUsed) && (_sp.CurrentLevelPack > 0))
        {
            _sp.MissionSolvedWOHints = true;
        }
        if (!_sp.playingDailyPuzzle)
        {
            _sp.CheckIfNeedToDisableBlackRestartScreen();
            // Score is added only the first time a level is passed.
            if (!_sp.IfLevelPassed(_sp.CurrentLevelPack, _sp.CurrentLevel))
            {
                IncrementScore(_numberOfAllChars);
                // Passing level 9 for the first time raises the count of fully passed packs.
                if((_sp.CurrentLevel  == 9) )
                {
                    _sp.FullyPassedPacks += 1;
                }
            }
            _sp.SetLevelAsPassed(_sp.CurrentLevelPack, _sp.CurrentLevel);
            _sp.RemoveLevelData(_sp.CurrentLevelPack, _sp.CurrentLevel, _sp.currentLanguage);
            Toolbox.Instance.facebookManager.RegisterEventLevelFinished(_sp.CurrentLevelPack, _sp.CurrentLevel);
        }
        else
        {
            Toolbox.Instance.facebookManager.RegisterEventLevelDailyFinished(_sp.PlayingDailyPuzzleDayNumber);
            DailyPuzzleSolved();
        }
        if (_tutorialManager.currentTutorialStep == TutorialStep.Level_1_RunShowAllFirstWord)
        {
            _tutorialManager.StartLevel1_WinScene();
        }
        else if (_tutorialManager.currentTutorialStep == TutorialStep.Level_2_RunShowAllOneColored)
        {
            _tutorialManager.StartLevel2_WinScene();
        }
        else if (_tutorialManager.currentTutorialStep == TutorialStep.Level_3_RunShowAllTwoFloors)
        {
            _tutorialManager.StartLevel3_WinScene();
        }

        if (!_sp.playingDailyPuzzle)
        {
            ShowWinLevelScene();
        }
        else
        {
            StopLevel();
        }
    }

    /// <summary>
    /// Looks for a dead end on the current floor. For each unsolved floor word with no frozen tile,
    /// a depth-first search tries every free unfrozen cell as the start; if any such word cannot be
    /// formed, LevelCannotBeSolvedActions runs. Words with a frozen tile are passed over as
    /// possibly solvable.
    /// </summary>
    void CheckLevelForSolving()
    {
        //Проверка на то, что все слова сложены, но при этом кости, на которые можно продолжить слово, засыпало льдом
        List<SerializableVector3> positionsToSet = new List<SerializableVector3>();
        for (int i = 0; i < 14; i++)
        {
            for (int j = 0; j < 14; j++)
            {
                if (_gameField[i, j, _currentFloor].occupied)
                {
                    for (int k = 0; k < _currentFloorBoneControllersCache.Count; k++)
                    {
                        BoneController boneController = _currentFloorBoneControllersCache[k];
                        if (((int)boneController.gameFieldCoords.x == i) && ((int)boneController.gameFieldCoords.y == j) && ((int)boneController.gameFieldCoords.z == _currentFloor) && (!boneController.underIce))
                        {
                            positionsToSet.Add(new SerializableVector3(i,j,_currentFloor));
                        }
                    }
                }
            }
        }
        bool success = true;
        for (int i = 0; i < _wordsOnFloor.Count; i++)
        {
            if (_solvedWordsOnTheFloorIndexes.Contains(i))
            {
                continue;
            }
            for (int j = 0; j < _wordsOnThisLevel.Count; j++)
            {
                if (_wordsOnFloor[i] != _wordsOnThisLevel[j])
                {
                    continue;
                }
                bool isFoundMatchWord = false;
                if(IfWordUnderIce(j))
                {
                    break;
                }
                string word = _wordsOnThisLevel[j];
                List<BoneColor> colors = _colorsOnThisLevel[j];
                for (int k = 0; k < positionsToSet.Count; k++)
                {
                    Stack pathStack = new Stack();
                    pathStack.Push(positionsToSet[k]);
                    // Each start cell gets its own path stack.
                    if (CanMakeWordFrom(positionsToSet[k], word, colors, positionsToSet, pathStack))
                    {
                        isFoundMatchWord = true;
                        break;
                    }
                }
                if(!isFoundMatchWord)
                {
                    success = false;
                }
                break;
            }
            if(!success)
            {
                break;
            }
        }
        if(!success)
        {
            LevelCannotBeSolvedActions();
        }
    }

    /// <summary>
    /// True when any frozen tile sits on any of the word's positions.
    /// </summary>
    bool IfWordUnderIce(int wordPosOnLevel)
    {
        bool res = false;
        List<SerializableVector3> wordPositions = _positionsOnThisLevel[wordPosOnLevel];
        for (int i = 0; i < _bonesOnGameField.Count; i++)
        {
            BoneController boneController = _bonesOnGameField[i].GetComponent<BoneController>();
            if(!boneController.underIce)
            {
                continue;
            }
            SerializableVector3 bcCoords = boneController.gameFieldCoords;
            for (int j = 0; j < wordPositions.Count; j++)
            {
                SerializableVector3 wP = wordPositions[j];
                if ((bcCoords.z == wP.z) && (bcCoords.x == wP.x) && (bcCoords.y == wP.y))
                {
                    res = true;
                    break;
                }
            }
        }
        return res;
    }

    /// <summary>
    /// Recursive search: startPos must hold the first character and color in the model, and the
    /// rest must follow through neighbours in posesToCheck that are not already on pathStack. The
    /// caller pushes startPos; this call pops it on failure and leaves the found path on the stack
    /// on success.
    /// </summary>
    bool CanMakeWordFrom(SerializableVector3 startPos, string stringPart, List<BoneColor> colorsPart, List<SerializableVector3> posesToCheck, Stack pathStack)
    {
        char charToCheck = stringPart[0];
        if ((stringPart.Length == 1) && (_gameField[(int)startPos.x, (int)startPos.y, (int)startPos.z].symbol == charToCheck) && (_gameField[(int)startPos.x, (int)startPos.y, (int)startPos.z].color == colorsPart[0]))
        {
            return true;
        }

        if((_gameField[(int) startPos.x, (int) startPos.y, (int) startPos.z].symbol != charToCheck) ||
           (_gameField[(int) startPos.x, (int) startPos.y, (int) startPos.z].color != colorsPart[0]))
        {
            pathStack.Pop();
            return false;
        }
        string newStringPart = stringPart.Remove(0, 1);
        List<BoneColor> newColorList = new List<BoneColor>(colorsPart);
        newColorList.RemoveAt(0);
        List<SerializableVector3> posesNear = GetNearPositionsExcludeOne(startPos,posesToCheck);
        // Neighbours already on the path are removed, so no cell is used twice in one word.
        for (int j = posesNear.Count - 1; j >= 0; j--)
        {
            if (pathStack.Contains(posesNear[j]))
            {
                posesNear.RemoveAt(j);
            }
        }
        for (int i = 0; i < posesNear.Count; i++)
        {
            pathStack.Push(posesNear[i]);
            if (CanMakeWordFrom(posesNear[i], newStringPart, newColorList, posesToCheck, pathStack))
                {
                    return true;
                }
        }

        pathStack.Pop();
        return false;
    }

    /// <summary>
    /// Inspector button that adds 10 leaves and refreshes the pot label.
    /// </summary>
    [Button]
    public void AddLeafs()
    {
        _sp.AllLeaves += 10;
        _potTr.GetComponent<PotButtonController>().UpdateKolvoText();
    }

    /// <summary>
    /// Ends play with a restart prompt; the black panel appears unless the persister suppresses it,
    /// and only then is the level counted as not solved.
    /// </summary>
    [Button]
    public void LevelCannotBeSolvedActions()
    {
        _sp.gameState = GameState.WaitingRestart;
        Toolbox.Instance.facebookManager.RegisterEventLevelCannonBeSolved(_sp.CurrentLevelPack, _sp.CurrentLevel);
        if (!_sp.NoNeedToShowBlackRestartScreen)
        {
            _sp.AddNonSolveCurrentLevel();
            _blackRestartPanel.SetActive(true);
            _blackScreenShowed = true;
        }
        Animator rButton = restartButtonContainer.GetComponent<Animator>();
        rButton.SetBool("Pulse", true);
        _tutorialManager.ShowComment(new Vector3(0, 140, 0) , new string[] {ScriptLocalization.Tutorial.TutorialRestart0.ToUpper()}, TutorialManager.CommentDirection.RightDown, TutorialManager.CommentParent.Screen, restartButton.GetComponent<RectTransform>(), true, false, false);
    }

    void LevelBoomedHintShow()
    {
        Animator rButton = restartButtonContainer.GetComponent<Animator>();
        _tutorialManager.ShowComment(new Vector3(0, 140, 0), new string[] { ScriptLocalization.Tutorial.TutorialBombed.ToUpper() }, TutorialManager.CommentDirection.RightDown, TutorialManager.CommentParent.Screen, restartButton.GetComponent<RectTransform>());
        rButton.SetBool("Pulse", true);
    }

    void ShowTutorialMessagesAndAnimation()
    {
        if (_tutorialManager.currentTutorialStep == TutorialStep.Level_1_RunShowAllFirstWord)
        {
            Invoke("MoveTutorialHandOnCurrentWord", 0.5f);
        }
    }

    /// <summary>
    /// Moves the tutorial hand through the cells of the first unsolved word, converted to
    /// container-local positions.
    /// </summary>
    void MoveTutorialHandOnCurrentWord()
    {
        List<SerializableVector3> tutorialPositionSequence = _positionsOnThisLevel[GetFirstNonSolvedWordOnCurrentFloorIndex()];
        Vector3[] points = new Vector3[tutorialPositionSequence.Count];
        for (int i = 0; i < tutorialPositionSequence.Count; i++)
        {
            points[i] = GetWorldLocalPositionForBoneLogicCoords(tutorialPositionSequence[i]);
        }
        _tutorialManager.PrepareAndStartMovingHandInWorldByPoints(points, 1.5f, bonesContainer);
    }

    /// <summary>
    /// The hint suggestion is shown only once all tutorials are finished.
    /// </summary>
    void TimeToShowHintComment()
    {
        if(!_sp.TutorialFinishedAll)
        {
            return;
        }
        _tutorialManager.ShowComment(new Vector3(0, 200, 0), new string[] { ScriptLocalization.Tutorial.Tutorial7hint.ToUpper() }, TutorialManager.CommentDirection.LeftDown, TutorialManager.CommentParent.Screen, hintButton.transform);
    }

    /// <summary>
    /// Flies a waterdrop on the main canvas from the hint button to the opened letter along a
    /// CatmullRom path: up 60 with a random side offset of −150 to 50, then to 100 above the
    /// target. The target is converted from world to screen coordinates first.
    /// </summary>
    void AnimateHintWaterdrop(Vector3 fromPos, Vector3 toPos)
    {
        GameObject wd = Instantiate(waterdropPrefab);
        RectTransform rt = wd.GetComponent<RectTransform>();
        toPos = _mainCamera.WorldToScreenPoint(toPos);
        rt.SetParent(buttonsManager.mainSceneMainCanvas.GetComponent<RectTransform>(), false);
        wd.transform.position = fromPos;
        float randOffset = Random.Range(-150f, 50f);
        Vector3[] path = new Vector3[]{fromPos, fromPos + new Vector3(randOffset, 60f), toPos + new Vector3(0f, 100f), toPos};
        wd.transform.DOPath(path, 1f, PathType.CatmullRom).OnComplete(()=> 
        {
            DestroyWaterdrop(wd);
        });
    }

    void DestroyWaterdrop(GameObject wd)
    {
        Destroy(wd);
    }

    /// <summary>
    /// Shows the stacked-tile tutorial once, at the first stacked cell on the current floor.
    /// Columns 5 to 7 point up from row 6 and down below it, left columns point right and right
    /// columns left; downward-pointing comments are shifted up 1 unit and the others down 1.
    /// </summary>
    void CheckIfNeedShowMultiboneTutorial()
    {
        bool hasMultiFound = false;
        if (!_sp.TutorialMultiboneShowed)
        {
            for (int x = 0; x < 14; x++)
            {
                for (int y = 0; y < 14; y++)
                {
                    if ((_gameField[x, y, _currentFloor].numberOf > 1) && (_gameField[x, y, _currentFloor].occupied))
                    {
                        if (!hasMultiFound)
                        {
                            TutorialManager.CommentDirection direction;
                            if ((x >= 5) && (x <= 7) && (y >= 6))
                            {
                                direction = TutorialManager.CommentDirection.Up;
                            }
                            else if ((x >= 5) && (x <= 7) && (y < 6))
                            {
                                direction = TutorialManager.CommentDirection.Down;
                            }
                            else if ((x >= 5) && (x <= 7) && (y < 6))
                            {
                                direction = TutorialManager.CommentDirection.Down;
                            }
                            else if ((x < 5) && (y >= 6))
                            {
                                direction = TutorialManager.CommentDirection.RightUp;
                            }
                            else if ((x > 7) && (y >= 6))
                            {
                                direction = TutorialManager.CommentDirection.LeftUp;
                            }
                            else if ((x < 5) && (y < 6))
                            {
                                direction = TutorialManager.CommentDirection.RightDown;
                            }
                            else
                            {
                                direction = TutorialManager.CommentDirection.LeftDown;
                            }
                            Vector3 posOffset;
                            if ((direction == TutorialManager.CommentDirection.Down) ||
                                (direction == TutorialManager.CommentDirection.RightDown) ||
                                (direction == TutorialManager.CommentDirection.LeftDown))
                            {
                                posOffset = new Vector3(0, 1f, 0);
                            }
                            else
                            {
                                posOffset = new Vector3(0, -1f, 0);
                            }
                            _tutorialManager.ShowComment(GetWorldLocalPositionForBoneLogicCoords(new Vector3(x, y, _currentFloor)) + posOffset, new string[] { ScriptLocalization.Tutorial.TutorialMultibone.ToUpper() }, direction, TutorialManager.CommentParent.World, bonesContainer);
                        }
                        _sp.TutorialMultiboneShowed = true;
                        hasMultiFound = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// On pack 0 level 5, shows the ice tutorial on each call while more than one word is left on
    /// the floor.
    /// </summary>
    void CheckIfNeedShowIceTutorial()
    {
        if ((_wordsOnFloorLeft != 1) && (_sp.CurrentLevelPack == 0) && (_sp.CurrentLevel == 5) && (!_sp.playingDailyPuzzle))
        {
            _tutorialManager.ShowTutorialForIceBones(bonesContainer.transform);
        }
    }

    /// <summary>
    /// Shows the bomb tutorial once, when the current floor has a Black tile.
    /// </summary>
    void CheckIfNeedShowBombTutorial()
    {
        bool hasBombsFound = false;
        if (!_sp.TutorialBombShowed)
        {
            for (int x = 0; x < 14; x++)
            {
                for (int y = 0; y < 14; y++)
                {
                    if (_gameField[x, y, _currentFloor].occupied)
                    {
                        for (int i = 0; i < _bonesOnGameField.Count; i++)
                        {
                            if(hasBombsFound)
                            {
                                break;
                            }
                            BoneController boneController = _bonesOnGameField[i].GetComponent<BoneController>();
                            ChangeSpriteController changeSpriteController = boneController.GetComponent<ChangeSpriteController>();
                            if ((changeSpriteController.BoneColor == BoneColor.Black) && ((int)boneController.gameFieldCoords.x == x) && ((int)boneController.gameFieldCoords.y == y) && ((int)boneController.gameFieldCoords.z == _currentFloor))
                            {
                                _tutorialManager.ShowComment(new Vector3(0, 5, 0), new string[] { ScriptLocalization.Tutorial.TutorialBombs.ToUpper() }, TutorialManager.CommentDirection.Down, TutorialManager.CommentParent.World, bonesContainer);
                                _sp.TutorialBombShowed = true;
                                hasBombsFound = true;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unlocks the next pack and shows its screen, but only while waiting for a move.
    /// </summary>
    [Button]
    public void UnlockNewLevelAndShowScreen()
    {
        if (_sp.gameState == GameState.WaitingTurn)
        {
            _needToShowUnlockScreenFlag = false;
            _sp.UnlockNewLevelPack();
            _sp.gameState = GameState.ShowingUnlockLevelScreen;
            scoreText.gameObject.SetActive(false);
            ShowUnlockScreenNow();
        }
        
    }

    void ShowUnlockScreenNow()
    {
        restartButtonContainer.SetActive(false);
        Toolbox.Instance.soundManager.PlayPopupSound();
        buttonsManager.UpdateUnlockLevelScreenSharingAwardStatus();
        unlockLevelScreen.SetActive(true);
        buttonsManager.ShowingUnlockLevelScreen = true;
        scoreLightingsController.HideAllLightings();
    }

    void StopAllBombsTimers()
    {
        for (int i = 0; i < _bonesOnGameField.Count; i++)
        {
            _bonesOnGameField[i].GetComponent<BoneController>().StopTimer();
        }
    }

    /// <summary>
    /// Expects a BoneController on every object passed in.
    /// </summary>
    public void BulbFlyingBonesAndHideThem(List<GameObject> wordBonesToAdd)
    {
        for (int i = 0; i < wordBonesToAdd.Count; i++)
        {
            GameObject bone = wordBonesToAdd[i];
            
            bone.GetComponent<BoneController>().CringeAndDestroy();
        }
    }

    /// <summary>
    /// Lightnings start at the solved word's frame letters and end at the first character of the
    /// score text.
    /// </summary>
    void PrepareAndAnimateLightings(string fromWord)
    {
        Vector3[] fromPositions = wordsView.GetPositionsOfWord(fromWord);
        scoreLightingsController.startPointObjects = fromPositions;
        scoreLightingsController.endPointObject = scoreText.GetCharPosition(0);
        scoreLightingsController.ShowLightings();
    }

    /// <summary>
    /// timeToBang restarts at int.MaxValue for every tick run and is passed to each tick.
    /// </summary>
    void StartBombTickSound()
    {
        _sp.timeToBang = int.MaxValue;
        float dailyMusicPassedTime = Toolbox.Instance.soundManager.TimePlayedDailyMusic;
        // Lines the first tick up with the next whole second of the music position. Example: 12.3
        // s played gives a 0.7 s delay.
        float delay = Mathf.Floor(dailyMusicPassedTime) + 1f - dailyMusicPassedTime;
        InvokeRepeating("PlayBombTickSound", delay, 1f);
    }

    /// <summary>
    /// Ticks keep repeating while settings are open but make no sound there.
    /// </summary>
    void PlayBombTickSound()
    {
        if(_sp.gameState == GameState.SettingsScreen)
        {
            return;
        }
        Toolbox.Instance.soundManager.PlayBoneBombTickSound(_sp.timeToBang);
    }

    void StopBombTickSound()
    {
        CancelInvoke("PlayBombTickSound");
    }

    /// <summary>
    /// Spawns a leaf at the given world position, aimed at the pot.
    /// </summary>
    void AnimateLeafForRewardedWord(Vector3 startPosition)
    {
        Toolbox.Instance.soundManager.PlayLeafStartSound();
        GameObject leaf = Instantiate(leafPrefab, startPosition, Quaternion.identity);
        LeafController lc = leaf.GetComponent<LeafController>();
        lc.pot = _potTr;
        lc.potPosToFly = buttonsManager.GetComponent<RewardPotButtonAppearVer1_1>().GetWorldPosToFlyLeaf();
    }

    /// <summary>
    /// Offsets the extra-word comment by aspect: portrait above 0.7 uses 70 and narrower 100;
    /// landscape below 1.4 uses 80 and wider 150. Resetting the flag makes the waiting coroutine
    /// hold until the player continues.
    /// </summary>
    void ShowRewardPotPopup1()
    {
        float commentYOffset;
        if (_mainCamera.aspect < 1)
        {
            if (_mainCamera.aspect > .7f)
            {
                commentYOffset = 70f;
            }
            else
            {
                commentYOffset = 100f;
            }
        }
        else
        {
            if (_mainCamera.aspect < 1.4f)
            {
                commentYOffset = 80f;
            }
            else
            {
                commentYOffset = 150f;
            }
        }
        _tutorialManager.canContinueRewardPotTutorial = false;
        CommentController commentController = _tutorialManager.ShowComment(new Vector3(0, -commentYOffset, 0), new string[] { ScriptLocalization.ExtraWord.ToUpper() }, TutorialManager.CommentDirection.Up, TutorialManager.CommentParent.Screen, wordsView.transform, true);
        commentController.Dots = CommentController.DotsState.Dots;
    }

    /// <summary>
    /// The second pot popup points down in portrait and left-down in landscape.
    /// </summary>
    void ShowRewardPotPopup2()
    {
        Toolbox.Instance.facebookManager.RegisterEventBonusPotEnabled();
        if (_mainCamera.aspect < 1f)
        {
            CommentController commentController2 = _tutorialManager.ShowComment(new Vector3(0, 250, 0), new string[] { ScriptLocalization.ExtraWordsKettle.ToUpper() }, TutorialManager.CommentDirection.Down, TutorialManager.CommentParent.Screen, _potTr);
            commentController2.Dots = CommentController.DotsState.Cross;
        }
        else
        {
            CommentController commentController2 = _tutorialManager.ShowComment(new Vector3(0, 250, 0), new string[] { ScriptLocalization.ExtraWordsKettle.ToUpper() }, TutorialManager.CommentDirection.LeftDown, TutorialManager.CommentParent.Screen, _potTr);
            commentController2.Dots = CommentController.DotsState.Cross;
        }
    }

    /// <summary>
    /// Rebuilds the floor word lists in level order for the current floor, or on the first call for
    /// the top floor of a new level or the saved floor, resets solved tracking, and sends the words
    /// to the view when there are any.
    /// </summary>
    void UpdateWordViewAfterFloorChanged(bool firstTime = false)
    {
        List<List<SerializableVector3>> wordsPositionsOnThisFloor = new List<List<SerializableVector3>>();
        int floorToCheck = _currentFloor;
        if (firstTime)
        {
            if (_loadedCurrentFloor == -1)
            {
                floorToCheck = _posList.Count - 1;
            }
            else
            {
                floorToCheck = _loadedCurrentFloor;
            }
        }
        _wordsOnFloor = new List<string>();
        _colorsOnFloor = new List<List<BoneColor>>();
        for (int i = 0; i < _positionsOnThisLevel.Count; i++)
        {
            if ((int)_positionsOnThisLevel[i][0].z == floorToCheck)
            {
                _wordsOnFloor.Add(_wordsOnThisLevel[i]);
                _colorsOnFloor.Add(_colorsOnThisLevel[i]);
                wordsPositionsOnThisFloor.Add(_positionsOnThisLevel[i]);
            }
        }
        _wordsOnFloorLeft = _wordsOnFloor.Count;
        if (_solvedWordsOnTheFloor != null)
        {
            _solvedWordsOnTheFloor.Clear();
        }
        else
        {
            _solvedWordsOnTheFloor = new List<string>();
        }
        if (_solvedWordsOnTheFloorIndexes != null)
        {
            _solvedWordsOnTheFloorIndexes.Clear();
        }
        else
        {
            _solvedWordsOnTheFloorIndexes = new List<int>();
        }
        if (_wordsOnFloorLeft > 0)
        {
            wordsView.InitWithWords(_wordsOnFloor, _colorsOnFloor, firstTime, wordsPositionsOnThisFloor);
        }
    }

    /// <summary>
    /// Hides the scene, resets the win UI, sets the ice factor to 0 and restarts;
    /// LoadCurrentGameLevelFromPack sets the factor again for non-tutorial levels.
    /// </summary>
    IEnumerator FullRestartAfterWinCoroutine()
    {
        Toolbox.Instance.sceneSwitcher.HideByLeaves();
        yield return new WaitForSeconds(0.5f);
        winLevelScreen.SetActive(false);
        wordsView.gameObject.SetActive(true);
        buttonsManager.ShowButtonsAfterWinScreen();
        buttonsManager.CheckTutorialState();
        _potCtrl.Enabled = true;
        buttonsManager.levelFinishedCantPress = false;
        _currDiffIceFactor = 0f;
        RestartLevel();
        yield return new WaitForSeconds(0.15f);
        Toolbox.Instance.sceneSwitcher.UnHideByLeaves();
    }

    void OnInterstStarted()
    {
        Toolbox.Instance.soundManager.PauseInGameMusic();
    }

    void OnInterstEnded()
    {
        Toolbox.Instance.soundManager.ResumeInGameMusic();
    }

    void ShowTutorialHint()
    {
        Toolbox.Instance.tutorialManager.ShowHintOnHintButton(hintButton.transform);
    }

    /// <summary>
    /// Decides whether the selected tiles can replace the word's own tiles. Where they differ, a
    /// stacked selected tile returns false with no map, and a pair is recorded when the word's tile
    /// is unfrozen and the same color. If every recorded word tile was itself selected elsewhere,
    /// the map is dropped and true returned. Example: word tiles T1 T2, selection S1 T2: T1 was not
    /// selected, so false with T1 to move into S1's cell.
    /// </summary>
    bool CheckRightSelectionOrder(string selectedWord, out Dictionary<BoneController, BoneController> needToMoveBones)
    {
        needToMoveBones = null;
        List<BoneController> boneWordCtrl = _boneControllersToWords[selectedWord];
        if (boneWordCtrl.Count != _boneControllersStack.Count)
        {
            return false;
        }
        for (int i = 0; i < boneWordCtrl.Count; i++)
        {
            if (boneWordCtrl[i] != _boneControllersStack[i])
            {
                if (_boneControllersStack[i].Kolvo > 1)
                {
                    needToMoveBones = null;
                    return false;
                }
                if ((!boneWordCtrl[i].underIce) && (boneWordCtrl[i].GetComponent<ChangeSpriteController>().BoneColor == _boneControllersStack[i].GetComponent<ChangeSpriteController>().BoneColor))
                {
                    if (needToMoveBones == null)
                    {
                        needToMoveBones = new Dictionary<BoneController, BoneController>();
                    }
                    needToMoveBones.Add(boneWordCtrl[i], _boneControllersStack[i]);
                }
            }
        }

        bool canBeChanged = true;
        if (needToMoveBones != null)
        {
            foreach (KeyValuePair<BoneController,BoneController> firstPair in needToMoveBones)
            {
                bool hasFoundMatch = false;
                foreach (KeyValuePair<BoneController, BoneController> secondPair in needToMoveBones)
                {
                    if (firstPair.Key == secondPair.Key)
                    {
                        continue;
                    }
                    if (firstPair.Key == secondPair.Value)
                    {
                        hasFoundMatch = true;
                        break;
                    }
                }
                if (!hasFoundMatch)
                {
                    canBeChanged = false;
                    break;
                }
            }
            if (canBeChanged)
            {
                needToMoveBones = null;
                return true;
            }
        }

        return needToMoveBones == null;
    }

    /// <summary>
    /// Loads shape and settings for the daily puzzle, a tutorial level (shape only, other settings
    /// keep their values), or the current pack level. The keyword is prepared only for non-daily
    /// levels.
    /// </summary>
    void LoadCurrentGameLevelFromPack()
    {
        if (_sp.playingDailyPuzzle)
        {
            _levelsDBManager.LoadNewDaylyPuzzlePack(_sp.PlayingDailyPuzzleDayNumber);
            _posList = _levelsDBManager.CurrentDPLevelPosList;
            _currDiffDirection = _levelsDBManager.CurrentDPLevelDifficultDirection;
            _currDiffLexxMin = _levelsDBManager.CurrentDPLevelMinLexx;
            _currDiffLexxMax = _levelsDBManager.CurrentDPLevelMaxLexx;
            _currDiffColorFactor = _levelsDBManager.CurrentDPLevelColorDifficultFactor;
            _currDiffIceFactor = _levelsDBManager.CurrentDPLevelIceDifficultFactor;
            _currDiffBombFactor = _levelsDBManager.CurrentDPLevelBombDifficultFactor;
            _currDiffBombTime = _levelsDBManager.CurrentDPLevelBombTime;
            _currMaxWordLength = _levelsDBManager.CurrentDPLevelMaxWordLength;
            _currMaxMultipleCharsPerLevel = _levelsDBManager.CurrentDPLevelMultiBonesPerLevel;
        }
        else
        {
            int tutorLevelIndex = _sp.TutorialLevelIndex();
            if (tutorLevelIndex >= 0)
            {
                LoadBasicPosListForTutorial(tutorLevelIndex);
            }
            else
            {
                _levelsDBManager.LoadCurrentPack();
                _posList = _levelsDBManager.CurrentLevelPosList;
                _currDiffDirection = _levelsDBManager.CurrentLevelDifficultDirection;
                _currDiffLexxMin = _levelsDBManager.CurrentLevelMinLexx;
                _currDiffLexxMax = _levelsDBManager.CurrentLevelMaxLexx;
                _currDiffIceFactor = _levelsDBManager.CurrentLevelIceDifficultFactor;
                _currDiffBombFactor = _levelsDBManager.CurrentLevelBombDifficultFactor;
                _currDiffBombTime = _levelsDBManager.CurrentLevelBombTime;
                _currDiffColorFactor = _levelsDBManager.CurrentLevelColorDifficultFactor;
                _currMaxWordLength = _levelsDBManager.CurrentLevelMaxWordLength;
                _currMaxMultipleCharsPerLevel = _levelsDBManager.CurrentLevelMultiBonesPerLevel;
            }
            PrepareKeyWord();
        }
    }

    void OnVipPopupOpened()
    {
        _vipPopupOpened = true;
    }

    void OnVipPopupClosed()
    {
        _vipPopupOpened = false;
    }
    #endregion
    #region PUBLIC_COMPLETION_METHODS
    /// <summary>
    /// Resets the explosion and restart UI; the level is rebuilt only from WaitingTurn or
    /// WaitingRestart.
    /// </summary>
    public void RestartLevel()
    {
        _banging = false;
        _blackRestartPanel.SetActive(false);
        restartButtonContainer.GetComponent<Animator>().SetBool("Pulse", false);
        wordsView.ClearAll();
        if ((_sp.gameState == GameState.WaitingTurn) || (_sp.gameState == GameState.WaitingRestart))
        {
            CleanBonesAndStartLevel();
        }
    }

    /// <summary>
    /// After a solved word's letters land, score lightnings fly and the hint countdown restarts.
    /// With no words left, LevelSolvedActions runs after the lightning flight time plus 0.2 s.
    /// Otherwise, solving the keyword in the newest pack arms the unlock screen, and when it is not
    /// armed CheckLevelForSolving runs after the floor update.
    /// </summary>
    void OnWordOpenedAndBulbingFlyingCompleted(string solvedWord)
    {
        bool canPlaySound = false;
        PrepareAndAnimateLightings(solvedWord);
        _currentTimeToShowHintComment = _maxTimeToShowHintComment;
        bool needToShowColorOpenTut = false;
        if (_wordsOnLevelLeft == 0)
        {
            canPlaySound = true;
            wordsView.HideNowLastWord();
            Invoke("LevelSolvedActions", scoreLightingsController.flyMediumTime + scoreLightingsController.flyTimeGap + 0.2f);
        }
        else
        {
            if ((solvedWord == _keyword.ToUpper()) && (_sp.CurrentLevelPack == _sp.LastOpenedLevelPack))
            {
                _needToShowUnlockScreenFlag = true;
            }
            if (!_needToShowUnlockScreenFlag)
            {
                needToShowColorOpenTut = true;
            }
            wordsView.OpenColorFramesIfNeeded();
        }
        // Floor, ice and bombs are updated before play resumes.
        UpdateCurrentFloorAndCheckTutorialConditions();
        _sp.gameState = GameState.WaitingTurn;
        if (needToShowColorOpenTut)
        {
            CheckLevelForSolving();
        }
    }

    /// <summary>
    /// Does nothing during the reveal; SetAfterRevealGameState does the same work there.
    /// </summary>
    public void OnWordsShowAnimationEnded()
    {
        if (_sp.gameState != GameState.RevealingBones)
        {
            if(openColorFramesAtLevelStart)
            {
                wordsView.OpenColorFramesIfNeeded();
            }
            _sp.gameState = GameState.WaitingTurn;
        }
    }

    /// <summary>
    /// Each landed lightning adds 1 to the shown score, or 2 with double score, but only on a first
    /// pass. Running tweens on the text are killed, it is shown over 0.1 s, and after the last
    /// lightning it hides after 2 s.
    /// </summary>
    public void OnScoreLightingFlyEnded(bool last = false)
    {
        GameObject scoreLightText = scoreText.gameObject;
        Toolbox.Instance.soundManager.PlayLightingSound();
        if (!_levelWasPassedEarlier)
        {
            if (_sp.doubleScoreEnabled)
            {
                scoreStar.SetActive(true);
                _currentDisplayedScore += 2;
                scoreText.Text = "* " + _currentDisplayedScore;  
            }
            else
            {
                scoreStar.SetActive(false);
                _currentDisplayedScore += 1;
                scoreText.Text = "* " + _currentDisplayedScore;
            }
        }
        TextField textField = scoreLightText.GetComponent<TextField>();
        scoreLightText.SetActive(true);
        DOTween.Kill(scoreLightText.GetComponent<TextField>().charsContainer.gameObject);
        textField.ShowWithTime(.1f);
        if (last)
        {
            textField.HideWithTime(2f, scoreLightText);
        }
    }
    #endregion
    #region HELPING_METHODS
    /// <summary>
    /// Level index of the last unsolved word on the current floor, or 0 when there is none.
    /// </summary>
    int GetLastNonSolvedWordOnCurrentFloorIndex()
    {
        for (int i = _positionsOnThisLevel.Count - 1; i >= 0; i--)
        {
            if (!_solvedWordsOnTheFloorIndexes.Contains(wordsView.GetFloorIndexOfWord(_wordsOnThisLevel[i])))
            {
                if ((int)_positionsOnThisLevel[i][0].z == _currentFloor)
                {
                    return i;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Level index of the first unsolved word on the current floor, or 0. Before any word is
    /// solved, pack 0 levels 6 and 5 return 1 and 0, the same numbers FillCurrentFloorWithIce keeps
    /// unfrozen there.
    /// </summary>
    int GetFirstNonSolvedWordOnCurrentFloorIndex()
    {
        if((_sp.CurrentLevelPack == 0) && (_sp.CurrentLevel == 6) && (!_sp.playingDailyPuzzle) && (_solvedWordsOnTheFloorIndexes.Count == 0))
        {
            return 1;
        }
        if((_sp.CurrentLevelPack == 0) && (_sp.CurrentLevel == 5) && (!_sp.playingDailyPuzzle) && (_solvedWordsOnTheFloorIndexes.Count == 0))
        {
            return 0;
        }
        for (int i = 0; i < _positionsOnThisLevel.Count; i++)
        {
            if (!_solvedWordsOnTheFloorIndexes.Contains(wordsView.GetFloorIndexOfWord(_wordsOnThisLevel[i])))
            {
                if ((int)_positionsOnThisLevel[i][0].z == _currentFloor)
                {
                    return i;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Reveal gap per tile: 0.1 s for 3 tiles or fewer, 0.05 s for 50 or more, linear between: 27
    /// tiles give 0.1 − 0.05×24/47 ≈ 0.074 s.
    /// </summary>
    void SetBoneAppearDelay(int bonesNumber)
    {
        float maxDelay = 0.05f;
        float minDelay = 0.1f;
        int maxBonesLimit = 50;
        int minBonesLimit = 3;
        if (bonesNumber >= maxBonesLimit)
        {
            _boneAppearDelay = maxDelay;
        }else if (bonesNumber <= minBonesLimit)
        {
            _boneAppearDelay = minDelay;
        }
        else
        {
            float normalized = (bonesNumber - (float)minBonesLimit)/(maxBonesLimit - minBonesLimit);
            _boneAppearDelay = (maxDelay - minDelay)*normalized + minDelay;
        }
    }

    /// <summary>
    /// Picks a container scale from the board's extent in two-cell units, and from screen
    /// orientation and aspect.
    /// </summary>
    float GetScaleForBoneContainer()
    {
        // Bounds start inverted so the first position sets them; with no positions the extents go
        // negative and no size matches.
        float maxX = 0;
        float minX = 14;
        float maxY = 0;
        float minY = 14;
        for (int i = 0; i < _posList.Count; i++)
        {
            for (int j = 0; j < _posList[i].Count; j++)
            {
                SerializableVector3 pos = _posList[i][j];
                if (pos.x > maxX)
                {
                    maxX = pos.x;
                }
                if (pos.x < minX)
                {
                    minX = pos.x;
                }
                if (pos.y < minY)
                {
                    minY = pos.y;
                }
                if (pos.y > maxY)
                {
                    maxY = pos.y;
                }
            }
        }
        // Extent in tiles, one tile spanning 2 units: x from 1 to 13 gives (13 − 1)/2 + 1 = 7.
        float lengthX = (maxX - minX) / 2 + 1;
        float lengthY = (maxY - minY) / 2 + 1;
        float resultScale = 1;
        // The portrait or landscape table sets the base; the very narrow (below 0.5) or very wide
        // (above 2) tables then override it only when one of their sizes matches. A shape matching
        // no size keeps 1 or the earlier value.
        if (_mainCamera.aspect < 1f)
        {
            if (lengthX == 7f)
            {
                resultScale = 0.65f;
            }
            else if ((lengthX == 6f) || (lengthY == 7f))
            {
                resultScale = 0.8f;
            }
            else if ((lengthX == 5f) || (lengthY == 6f))
            {
                resultScale = 0.85f;
            }
            else if ((lengthX == 4f) || (lengthY == 5f))
            {
                resultScale = 1f;
            }
        }
        else
        {
            if (lengthY == 7f)
            {
                resultScale = 0.55f;
            }
            else if ((lengthY == 6f) || (lengthX == 7f))
            {
                resultScale = 0.65f;
            }
            else if ((lengthY == 5f) || (lengthX == 6f))
            {
                resultScale = 0.8f;
            }
            else if ((lengthY == 4f) || (lengthX == 5f))
            {
                resultScale = 0.9f;
            }
        }
        if (_mainCamera.aspect < .5f)
        {
            if (lengthX == 7f)
            {
                resultScale = 0.59f;
            }
            else if ((lengthX == 6f) || (lengthY == 7f))
            {
                resultScale = 0.65f;
            }
            else if ((lengthX == 5f) || (lengthY == 6f))
            {
                resultScale = 0.8f;
            }
            else if ((lengthX == 4f) || (lengthY == 5f))
            {
                resultScale = 1f;
            }
        }
        else if(_mainCamera.aspect > 2f)
        {
            if (lengthY == 7f)
            {
                resultScale = 0.48f;
            }
            else if ((lengthY == 6f) || (lengthX == 7f))
            {
                resultScale = 0.55f;
            }
            else if ((lengthY == 5f) || (lengthX == 6f))
            {
                resultScale = 0.65f;
            }
            else if ((lengthY == 4f) || (lengthX == 5f))
            {
                resultScale = 0.9f;
            }
        }
        return resultScale;
    }

    /// <summary>
    /// A detached flying copy with the tile's letter and color at its world position; it has no
    /// board data and is not in the tile lists.
    /// </summary>
    GameObject MakeSpecialBone(GameObject boneToCopy)
    {
        GameObject go = Instantiate(flyingOnlyBonePrefab);
        go.transform.position = boneToCopy.transform.position;
        go.GetComponent<FlyingBoneController>().Symbol = boneToCopy.GetComponent<BoneController>().Symbol;
        go.GetComponent<ChangeSpriteController>().BoneColor=boneToCopy.GetComponent<ChangeSpriteController>().BoneColor;
        return go;
    }

    /// <summary>
    /// A new board tile at the original's local position and cell, holding one character and added
    /// to the tile lists; the caller moves it and sets its index.
    /// </summary>
    BoneController MakeMultiboneCopy(BoneController boneToCopy)
    {
        BoneColor originalColor = boneToCopy.GetComponent<ChangeSpriteController>().BoneColor;
        GameObject newBone = Instantiate(bonePrefab, bonesContainer, true);
        newBone.transform.localPosition = boneToCopy.transform.localPosition;
        BoneController boneCtrl = newBone.GetComponent<BoneController>();
        boneCtrl.mainGameManager = this;
        boneCtrl.Symbol = boneToCopy.Symbol;
        boneCtrl.Kolvo = 1;
        boneCtrl.GetComponent<ChangeSpriteController>().BoneColor = boneToCopy.GetComponent<ChangeSpriteController>().BoneColor;
        boneCtrl.shadow.GetComponent<ChangeSpriteController>().BoneColor = originalColor;
        boneCtrl.lightBox.GetComponent<ChangeSpriteController>().BoneColor = originalColor;
        Color shadowColor = boneCtrl.shadow.GetComponent<SpriteRenderer>().color;
        shadowColor.a = newBone.transform.localPosition.z == 0 ? 1f : 1f;
        boneCtrl.shadow.GetComponent<SpriteRenderer>().color = shadowColor;
        boneCtrl.name = "BoneCopied";
        boneCtrl.gameFieldCoords = boneToCopy.gameFieldCoords;
        _bonesOnGameField.Add(newBone);
        _bonesOnGameFieldControllers.Add(boneCtrl);
        return boneCtrl;
    }

    /// <summary>
    /// True when the free cells form one connected group under the within-2 neighbour rule. A flood
    /// fill from a random free cell marks what it reaches and compares the count with the list
    /// size. An empty list counts as connected.
    /// </summary>
    bool CheckFloorNotSplittingByFill(List<SerializableVector3> emptyPosList)
    {
        _markedObjects = 0;
        _marks.Clear();
        for (int i = 0; i < emptyPosList.Count; i++)
        {
            _marks.Add(0);
        }
        List<SerializableVector3> emptyPosListCopy = new List<SerializableVector3>(emptyPosList);
        if(emptyPosListCopy.Count == 0)
        {
            return true;
        }
        SerializableVector3 startPos = emptyPosListCopy[Random.Range(0, emptyPosListCopy.Count)];
        MarkObject(startPos, emptyPosListCopy);
        return (_markedObjects == emptyPosList.Count);
    }

    /// <summary>
    /// Recursive mark; _marks indexes follow the copy's order, which equals the original list's
    /// order. Recursion can go as deep as the number of free cells.
    /// </summary>
    void MarkObject(SerializableVector3 posToMark, List<SerializableVector3> otherPositions)
    {
        int posId = otherPositions.IndexOf(posToMark);
        if (_marks[posId] == 0)
        {
            _marks[posId] = 1;
            _markedObjects++;
            List<SerializableVector3> nearPoses = GetNearPositionsExcludeOne(posToMark, otherPositions);
            foreach (SerializableVector3 pos in nearPoses)
            {
                MarkObject(pos, otherPositions);
            }
        }
    }

    /// <summary>
    /// True when another tile on the current floor within 2 units holds the same character.
    /// </summary>
    bool IsSameCharNear(char ch, SerializableVector3 pos)
    {
        for (int i = 0; i < _currentFloorBoneControllersCache.Count; i++)
        {
            BoneController bc = _currentFloorBoneControllersCache[i];
            if (bc.Symbol == ch && IfVectorsNear(bc.gameFieldCoords, pos) && (bc.gameFieldCoords != pos))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The neighbour rule used throughout: at most 2 units apart in x and in y, on the same floor.
    /// (3,4,0) and (5,2,0) are near; (3,4,0) and (6,4,0) are not.
    /// </summary>
    bool IfVectorsNear(SerializableVector3 v1, SerializableVector3 v2)
    {
        SerializableVector3 vd = (Vector3) v2 - (Vector3) v1;
        if ((Mathf.Abs(vd.x) <= 2f) && (Mathf.Abs(vd.y) <= 2f) && (vd.z == 0))
        {
            return true;
        }
        return false;
    }


    /// <summary>
    /// Free cells near the given one; the given cell itself is included if it is in the list.
    /// </summary>
    List<SerializableVector3> GetNearPositions(SerializableVector3 posToWhichNear, List<SerializableVector3> freePosList)
    {
        List<SerializableVector3> resultPoses = new List<SerializableVector3>();
        for (int i = 0; i < freePosList.Count; i++)
        {
            SerializableVector3 tempPos = freePosList[i];
            if (IfVectorsNear(posToWhichNear, tempPos))
            {
                resultPoses.Add(tempPos);
            }
        }
        return resultPoses;
    }

    /// <summary>
    /// Same as GetNearPositions, but the given cell is never returned.
    /// </summary>
    List<SerializableVector3> GetNearPositionsExcludeOne(SerializableVector3 posToWhichNear, List<SerializableVector3> freePosList)
    {
        List<SerializableVector3> filteredPosToWhichNear = new List<SerializableVector3>(freePosList);
        if (filteredPosToWhichNear.Contains(posToWhichNear))
        {
            filteredPosToWhichNear.Remove(posToWhichNear);
        }
        List<SerializableVector3> resultPoses = new List<SerializableVector3>();
        for (int i = 0; i < filteredPosToWhichNear.Count; i++)
        {
            SerializableVector3 tempPos = filteredPosToWhichNear[i];
            if (IfVectorsNear(posToWhichNear, tempPos))
            {
                resultPoses.Add(tempPos);
            }
        }
        return resultPoses;
    }

    /// <summary>
    /// Free neighbours plus used neighbours whose model symbol equals the character, the cells that
    /// may be shared. Cells the current word already uses can appear; the caller skips them.
    /// </summary>
    List<SerializableVector3> GetNearPositionsWithMultiple(char charToCompare, SerializableVector3 posToWhichNear, List<SerializableVector3> freePosList, List<SerializableVector3> usedPosList)
    {
        List<SerializableVector3> resultPoses = new List<SerializableVector3>();
        for (int i = 0; i < freePosList.Count; i++)
        {
            SerializableVector3 tempPos = freePosList[i];
            if (IfVectorsNear(posToWhichNear, tempPos))
            {
                resultPoses.Add(tempPos);
            }
        }
        for (int i = 0; i < usedPosList.Count; i++)
        {
            SerializableVector3 tempPos = usedPosList[i];
            if (charToCompare == _gameField[(int)tempPos.x, (int)tempPos.y, (int)tempPos.z].symbol)
            {
                if (IfVectorsNear(posToWhichNear, tempPos))
                {
                    resultPoses.Add(tempPos);
                }
            }
        }
        return resultPoses;
    }

    /// <summary>
    /// Returns the first current-floor tile whose IsTouching accepts the pointer in world space,
    /// resizing colliders around it. With no hit, colliders are still resized around the last
    /// touched tile.
    /// </summary>
    BoneController GetTouchingBone()
    {
        Vector3 tempPos = _mainCamera.ScreenToWorldPoint(Input.mousePosition);
        for (int i = 0; i < _currentFloorBoneControllersCache.Count; i++)
        {
            var bc = _currentFloorBoneControllersCache[i];
            if (bc.IsTouching(tempPos))
            {
                UpdateBonesColliders(bc, tempPos);
                return bc;
            }
        }
        if (_lastTouchedBC != null)
        {
            UpdateBonesColliders(_lastTouchedBC, tempPos);
        }
        return null;
    }

    /// <summary>
    /// Picks a color template index from 1 to maxPointsToSpendOnWord. The color factor selects a
    /// weight row: round(factor/0.18) clamped to 1–6, then inverted, so 0.36 gives 2 and row 4, and
    /// 0 gives row 5. The draw walks down from the highest index: if the first three weights were
    /// 5, 3, 2 (sum 10), rand 8–9 gives 3, 5–7 gives 2 and 0–4 gives 1. With no points the loops do
    /// not run and 1 is returned.
    /// </summary>
    int GetColorRuleIndex(int maxPointsToSpendOnWord)
    {
        float colorFactorStep = 0.18f;
        int phaseFactorInt = Mathf.Clamp(Mathf.RoundToInt(_currDiffColorFactor / colorFactorStep), 1, 6);
        phaseFactorInt = 6 - phaseFactorInt;
        int[] templateRuleSet = DifficaltTemplates.ColorChanceTemplates[phaseFactorInt];
        int weightSum = 0;
        for (int i = 0; i < maxPointsToSpendOnWord; i++)
        {
            weightSum += templateRuleSet[i];
        }
        int rand = Random.Range(0, weightSum);
        for (int i = maxPointsToSpendOnWord - 1; i >= 0; i--)
        {
            if ((weightSum - templateRuleSet[i]) <= rand)
            {
                return i + 1;
            }
            else
            {
                weightSum -= templateRuleSet[i];
            }
        }
        return 1;
    }

    /// <summary>
    /// Builds a per-letter color array for the chosen template; pointsUsed is the template's enum
    /// value. Randomly placed colors go to letters from index 1 to the last, never the first, since
    /// the int Random.Range starts at 1 and leaves out its upper bound, and colors are enum values
    /// 1 to 3. Two templates color the first letter; an unknown index gives all Stone.
    /// </summary>
    BoneColor[] GetArrayOfColorsForWord(string word, int colorPointsLeft, out int pointsUsed)
    {
        int maxPointsToSpendOnWord = Mathf.Min(colorPointsLeft, 6);
        int ruleIndex = GetColorRuleIndex(maxPointsToSpendOnWord);
        DifficaltTemplates.DiffColorTemplates colorPart = (DifficaltTemplates.DiffColorTemplates)ruleIndex;
        int wordLength = word.Length;
        BoneColor[] res = new BoneColor[wordLength];
        if (colorPart == DifficaltTemplates.DiffColorTemplates.oneChar)//Одна буква любого цвета
        {
            int charIndex = Random.Range(1, wordLength);
            for (int i = 0; i < wordLength; i++)
            {
                if (i == charIndex)
                {
                    res[i] = (BoneColor)Random.Range(1, 4);
                }
                else
                {
                    res[i] = BoneColor.Stone;
                }
            }
        }
        else if (colorPart == DifficaltTemplates.DiffColorTemplates.oneFirstChar)//Окрашивается первая буква
        {
            BoneColor colorChar = (BoneColor)Random.Range(1, 4);
            res[0] = colorChar;
            for (int i = 1; i < wordLength; i++)
            {
                res[i] = BoneColor.Stone;
            }
        }
        else if (colorPart == DifficaltTemplates.DiffColorTemplates.twoCharsOneColor)//Выбираются две буквы, окрашиваются одним и тем же цветом
        {
            //color
            BoneColor colorChar = (BoneColor)Random.Range(1, 4);
            //char indexes
            int charIndex1 = Random.Range(1, wordLength);
            int charIndex2;
            do
            {
                charIndex2 = Random.Range(1, wordLength);
            } while (charIndex2 == charIndex1);
            for (int i = 0; i < wordLength; i++)
            {
                if ((i == charIndex1) || (i == charIndex2))
                {
                    res[i] = colorChar;
                }
                else
                {
                    res[i] = BoneColor.Stone;
                }
            }
        }
        else if (colorPart == DifficaltTemplates.DiffColorTemplates.twoCharsDiffColors)//Выбираются две буквы, окрашиваются различными цветами
        {
            //color
            BoneColor firstColorChar = (BoneColor)Random.Range(1, 4);
            BoneColor secondColorChar;
            do
            {
                secondColorChar = (BoneColor)Random.Range(1, 4);
            } while (secondColorChar == firstColorChar);
            //char index
            int charIndex1 = Random.Range(1, wordLength);
            int charIndex2;
            do
            {
                charIndex2 = Random.Range(1, wordLength);
            } while (charIndex2 == charIndex1);
            for (int i = 0; i < wordLength; i++)
            {
                if (i == charIndex1)
                {
                    res[i] = firstColorChar;
                }
                else if (i == charIndex2)
                {
                    res[i] = secondColorChar;
                }
                else
                {
                    res[i] = BoneColor.Stone;
                }
            }
        }
        else if (colorPart == DifficaltTemplates.DiffColorTemplates.threeCharsDiffColors)//Зелёная первая буква, и ещё две окрашиваются разными цветами.
        {
            res[0] = BoneColor.Green;
            int charIndex1 = Random.Range(1, wordLength);
            int charIndex2;
            do
            {
                charIndex2 = Random.Range(1, wordLength);
            } while (charIndex2 == charIndex1);
            res[charIndex1] = BoneColor.Pink;
            res[charIndex2] = BoneColor.Blue;
            for (int i = 1; i < wordLength; i++)
            {
                if ((i != charIndex1) && (i != charIndex2))
                {
                    res[i] = BoneColor.Stone;
                }
            }
        }
        else
        {
            for (int i = 0; i < wordLength; i++)
            {
                res[i] = BoneColor.Stone;
            }
        }
        pointsUsed = (int)colorPart;
        return res;
    }

    /// <summary>
    /// Maps board coordinates to container-local positions: x = a×(x/2 − 3) with a = 0.84 tile
    /// widths, y the same with 0.69 tile heights plus upperLayersOffset per floor, and z = floor.
    /// So (6, 6, 0) is the centre and 2 units are one tile step.
    /// </summary>
    Vector3 GetWorldLocalPositionForBoneLogicCoords(Vector3 coords)
    {
        float boneWidthMultiplyer = 0.84f;
        float boneHeightMultiplyer = 0.69f;
        return new Vector3
        (-7 * _boneSpriteSize.x * boneWidthMultiplyer * 0.5f + _boneSpriteSize.x * boneWidthMultiplyer * 0.5f + _boneSpriteSize.x * boneWidthMultiplyer / 2 * coords.x,
        -7 * _boneSpriteSize.y* boneHeightMultiplyer * 0.5f + _boneSpriteSize.y * boneHeightMultiplyer * 0.5f + _boneSpriteSize.y * boneHeightMultiplyer / 2 * coords.y + upperLayersOffset * coords.z,
            coords.z);
    }

    /// <summary>
    /// Exact, case-sensitive test for a word among the level words.
    /// </summary>
    bool IfWordIsInWords(string word)
    {
        for (int i = 0; i < _wordsOnThisLevel.Count; i++)
        {
            string textInWorldsList = _wordsOnThisLevel[i];
            if (textInWorldsList == word)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// First tile object with the index, or null.
    /// </summary>
    GameObject GetBoneWithIndex(int boneIndex)
    {
        for (int i = 0; i < _bonesOnGameField.Count; i++)
        {
            if (_bonesOnGameField[i].GetComponent<BoneController>().index == boneIndex)
            {
                return _bonesOnGameField[i];
            }
        }
        return null;
    }

    /// <summary>
    /// New list holding the same strings.
    /// </summary>
    List<string> CopyStringList(List<string> listToCopy)
    {
        List<string> resultList = new List<string>();
        foreach (string str in listToCopy)
        {
            resultList.Add(str);
        }
        return resultList;
    }

    /// <summary>
    /// Copies each value list, so the result shares no lists with the source.
    /// </summary>
    Dictionary<string, List<string>> CopyStringDictionary(Dictionary<string, List<string>> dicToCopy)
    {
        Dictionary<string, List<string>> resultDictionary= new Dictionary<string, List<string>>();
        foreach(string key in dicToCopy.Keys)
        {
            resultDictionary.Add(key, CopyStringList(dicToCopy[key]));
        }
        return resultDictionary;
    }

    /// <summary>
    /// Walks n from the end down to 1 and swaps position n with a random position anywhere in the
    /// list.
    /// </summary>
    void Shuffle(List<SerializableVector3> list)
    {
        int n = list.Count;
        while (n > 1)
        {
            n--;
            int k = Random.Range(0, (list.Count));
            SerializableVector3 temp = list[k];
            list[k] = list[n];
            list[n] = temp;
        }
    }

    /// <summary>
    /// Same walk for integer lists.
    /// </summary>
    void Shuffle(List<int> list)
    {
        int n = list.Count;
        while (n > 1)
        {
            n--;
            int k = Random.Range(0, (list.Count));
            int temp = list[k];
            list[k] = list[n];
            list[n] = temp;
        }
    }

    //Метод, который перемещает занятые позиции в начало списка
    void MoveOccupaedToStart(List<SerializableVector3> list)
    {
        // Scanning starts at index 1; occupied cells are swapped forward in the order they are
        // met.
        int moveIndex = 0;
        for (int i = 1; i < list.Count; i++)
        {
            SerializableVector3 pos = list[i];
            if (_gameField[(int)pos.x, (int)pos.y, (int)pos.z].occupied)
            {
                SerializableVector3 tempPos = list[i];
                list[i] = list[moveIndex];
                list[moveIndex] = tempPos;
                moveIndex++;
            }
        }
    }

    /// <summary>
    /// Orders free cells for start picking. Direction 0 sorts by y descending, then stably by x
    /// ascending, giving columns left to right with the highest cell first, so the start is the top
    /// of the leftmost column. Any other direction shuffles.
    /// </summary>
    void MoveFreePositionsAsDifficalt(List<SerializableVector3> list)
    {
        if (_currDiffDirection == 0)
        {
            for (int i = 0; i < list.Count - 1; i++)
            {
                bool hasSorted = false;
                for (int j = 0; j < list.Count - i - 1; j++)
                {
                    if (list[j].y < list[j + 1].y)
                    {
                        SerializableVector3 tempPos = list[j + 1];
                        list[j + 1] = list[j];
                        list[j] = tempPos;
                        hasSorted = true;
                    }
                }
                if (!hasSorted)
                {
                    break;
                }
            }

            for (int i = 0; i < list.Count - 1; i++)
            {
                bool hasSorted = false;
                for (int j = 0; j < list.Count - i - 1; j++)
                {
                    if (list[j].x > list[j + 1].x)
                    {
                        SerializableVector3 tempPos = list[j + 1];
                        list[j + 1] = list[j];
                        list[j] = tempPos;
                        hasSorted = true;
                    }
                }
                if (!hasSorted)
                {
                    break;
                }
            }
        }
        else
        {
            Shuffle(list);
        }
    }

    /// <summary>
    /// True if any floor word, solved or not, has this length.
    /// </summary>
    bool IsWordWithLength(int lenToCheck)
    {
        for (int i = 0; i < _wordsOnFloor.Count; i++)
        {
            if (_wordsOnFloor[i].Length == lenToCheck)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Longest unsolved floor word; 0 when all are solved.
    /// </summary>
    int GetMaxWordLengthOnTheFloor()
    {
        int maxLength = 0;
        for (int i = 0; i < _wordsOnFloor.Count; i++)
        {
            if (_solvedWordsOnTheFloorIndexes.Contains(i))
            {
                continue;
            }
            int wordLenth = _wordsOnFloor[i].Length;
            if ((maxLength < wordLenth))
            {
                maxLength = wordLenth;
            }
        }
        return maxLength;
    }

    /// <summary>
    /// Shortest unsolved floor word; int.MaxValue when all are solved, which keeps a OneByOne
    /// selection waiting on release.
    /// </summary>
    int GetMinWordLengthOnTheFloor()
    {
        int minLength = int.MaxValue;
        for (int i = 0; i < _wordsOnFloor.Count; i++)
        {
            if (_solvedWordsOnTheFloorIndexes.Contains(i))
            {
                continue;
            }
            int wordLenth = _wordsOnFloor[i].Length;
            if ((minLength > wordLenth))
            {
                minLength = wordLenth;
            }
        }
        return minLength;
    }

    /// <summary>
    /// First tile controller at the coordinates, or null; for a cell with several tile objects the
    /// earliest added one wins.
    /// </summary>
    BoneController GetBoneCtrlAtCoords(SerializableVector3 coords)
    {
        for (int i = 0; i < _bonesOnGameFieldControllers.Count; i++)
        {
            if (_bonesOnGameFieldControllers[i].gameFieldCoords == coords)
            {
                return _bonesOnGameFieldControllers[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Moves preferred neighbours to the front. Direction 0: cells to the right on the same row,
    /// then cells below in the same column. Direction 1: no change. Other directions: diagonal
    /// cells, where both x and y differ.
    /// </summary>
    void MoveToStartAsDifficalt(List<SerializableVector3> list, SerializableVector3 fromPos)
    {
        int moveIndex = 0;
        if (_currDiffDirection == 0) 
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].x > fromPos.x)
                {
                    if (list[i].y == fromPos.y)
                    {
                        SerializableVector3 tempPos = list[i];
                        list[i] = list[moveIndex];
                        list[moveIndex] = tempPos;
                        moveIndex++;
                    }
                }
            }
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].x == fromPos.x)
                {
                    if (list[i].y < fromPos.y)
                    {
                        SerializableVector3 tempPos = list[i];
                        list[i] = list[moveIndex];
                        list[moveIndex] = tempPos;
                        moveIndex++;
                    }
                }
            }
        }else if (_currDiffDirection != 1)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].x != fromPos.x)
                {
                    if (list[i].y != fromPos.y)
                    {
                        SerializableVector3 tempPos = list[i];
                        list[i] = list[moveIndex];
                        list[moveIndex] = tempPos;
                        moveIndex++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets the keyword only on the newest unlocked pack, levels 6 to 9, from the localization key
    /// for pack + 2; a missing translation gives "-". Otherwise _keyword keeps its value, which
    /// PrepareAllLists sets to "-".
    /// </summary>
    void PrepareKeyWord()
    {
        if (_sp.CurrentLevelPack != _sp.LastOpenedLevelPack)
        {
            return;
        }
        if ((_sp.CurrentLevel >= 6) && (_sp.CurrentLevel <= 9))
        {
            string keyIDString = "Keywords/KeywordFor" + (_sp.CurrentLevelPack + 2);
            string potentialKeyword = LocalizationManager.GetTranslation(keyIDString);
            if (!string.IsNullOrEmpty(potentialKeyword))
            {
                _keyword = potentialKeyword;
            }
            else
            {
                _keyword = "-";
            }
        }
    }

    /// <summary>
    /// Resets every cell of one floor to empty.
    /// </summary>
    void PrepareFloorOnGameFieldWithBones(int floor)
    {
        for (int x = 0; x < 14; x++)
        {
            for (int y = 0; y < 14; y++)
            {
                _gameField[x, y, floor] = new GFCell(' ', false, 0, BoneColor.Stone);
            }
        }
    }

    /// <summary>
    /// Resets all 10 floors of the model.
    /// </summary>
    void PrepareGameFieldWithBones()
    {
        for (int floor = 0; floor < 10; floor++)
        {
            PrepareFloorOnGameFieldWithBones(floor);
        }
    }

    /// <summary>
    /// Fresh containers and defaults for a new start: new lists and board model, state
    /// RevealingBones, no saved floor, no keyword, and the hint interval back to 120 s. The running
    /// hint countdown itself is not reset here.
    /// </summary>
    void PrepareAllLists()
    {            
        _currentFloorBoneControllersCache = new List<BoneController>();
        _sp.gameState = GameState.RevealingBones;
        _loadedCurrentFloor = -1;
        _wordsOnThisLevel = new List<string>();
        _positionsOnThisLevel = new List<List<SerializableVector3>>();
        _colorsOnThisLevel = new List<List<BoneColor>>();
        _boneControllersToWords = new Dictionary<string, List<BoneController>>();
        _gameField = new GFCell[14, 14, 10];
        _bonesOnGameField = new List<GameObject>();            
        _bonesOnGameFieldControllers = new List<BoneController>();
        _wordsOnThisLevel.Clear();
        _keyword = "-";
        _numberOfAllChars = 0;
        _maxTimeToShowHintComment = 120f;
        posesToIce = new List<Vector3>();
        PrepareGameFieldWithBones();
    }
    #endregion
}
