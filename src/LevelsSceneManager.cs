/*
 * Drives the level-pack selection book: it builds six reusable pack views, maps them onto the
 * current page's packs, sets each view's state and stars from the StatePersister, and places them
 * along the paths drawn by PathsController. Start must run before any refresh, because it creates
 * the view list, reads the camera and computes the page count that the page-turning and refresh
 * code relies on. Page turns hide the views and move the page index first; the later MoveComplete
 * callbacks redraw. Static StatePersister and PopupManager events and Toolbox manager events
 * trigger refreshes, score updates, helper hints or a full reset.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using ELBELIA;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;


/// <summary>
/// MonoBehaviour class for management objects in LevelsScene scene.
/// </summary>
public class LevelsSceneManager : MonoBehaviour
{
    #region LevelPackViewFormater
    /// <summary>
    /// The trailing space gives view names such as "LevelPackView 0" once the slot index is
    /// appended in GenerateAllLevelPackViews.
    /// </summary>
    private const string kLevelPackViewObjectName = "LevelPackView ";
    /// <summary>
    /// Prefix of the child transforms searched under each path, e.g. "PackPos0"; those children
    /// must exist on the path objects, or the placement step gets a null point.
    /// </summary>
    private const string kLevelPackPointPosName = "PackPos";
    #endregion


    #region Links
    public PagesIndicatorController pagesIndicatorController;
    public PeopleIndicatorController peopleIndicatorController;
    public LevelsSceneButtonsManager sceneButtonsManager;
    public PageListAnimator pageListAnimator;
    public LevelsBookRebuilder bookRebuilder;
    public PathsController pathsController;
    public Canvas mainCanvas;
    public Canvas landscapeCanvas;
    public Canvas portraitCanvas;
    #endregion


    #region States
    public string mainSceneName = "MainScene";
    #endregion


    #region Common
    /// <summary>
    /// Zero-based page index; each page holds six packs, so page p shows packs p*6 to p*6+5.
    /// </summary>
    public int currentPage;
    public GameObject[] swipeDetecters;
    #endregion


    #region Objects
    [Header("Objects")]
    public TextField scoreText;
    public GameObject bookmark;
    #endregion


    #region Page borders
    [Header("Page borders")]
    public Transform cpUpRightRPIpad;
    public Transform cpUpLeftRPIpad;
    public Transform cpUpRightRPIphone;
    public Transform cpUpLeftRPIphone;
    public Transform cpDownRightRP;
    public Transform cpDownLeftRP;
    public Transform cpUpRightLPIpad;
    public Transform cpUpLeftLPIpad;
    public Transform cpUpRightLPIpone;
    public Transform cpUpLeftLPIphone;
    public Transform cpDownRightLP;
    public Transform cpDownLeftLP;
    #endregion


    #region LPViewObject controls
    [Header("LPViewObject controls")]
    public GameObject lpViewPrefab;
    #endregion


    #region Test
    [Header("Test")]
    [SerializeField]
    bool openAllPacks;
    #endregion
    
    /// <summary>
    /// Lets the first refresh ignore the afterRotate flag; it is cleared inside
    /// UpdateLevelPackViewsOnPages.
    /// </summary>
    private bool _firstTimeUpdatingLPV = true;
    
    /// <summary>
    /// Keeps StartPopups from showing the sign-in and queued popups more than once per scene load.
    /// </summary>
    private bool _sceneJustStarted = true;

    private StatePersister _sp;

    private Camera _mainCamera;

    private Vector2 _pageTextBlockSize;
    private List<GameObject> _allLevelPackViewsArray;
    private GameObject _container;
    private int _numberOfPages;
    [HideInInspector] public bool startingLevel;
    private bool _startingLevel;
    /// <summary>
    /// Scale returned by PathsController.UpdatePaths, applied to every view so that it matches the
    /// drawn path size.
    /// </summary>
    private float _pathsScale;
    private GameObject _tutorialHand;
    private PopupManager _popupManager;

    private void Awake()
    {
        _sp = Toolbox.Instance.statePersister;
        _popupManager = Toolbox.Instance.popupManager;
    }

    /// <summary>
    /// Method called by the engine.
    /// Setting up nessesary info, references and dynamic UI.
    /// </summary>
    private void Start()
    {
        _mainCamera = Camera.main;

        // Runs as a coroutine, so the completion percentage may still be computing while the rest
        // of Start continues.
        StartCoroutine(Toolbox.Instance.statePersister.CalcProcentOfLevelsCompleted());

        // Opens the book on the page holding the current pack, e.g. pack 13 gives page 13/6 = 2.
        currentPage = GetCurrentLPPageNumber();
        UpdateScoreText();
        // The views must exist before any refresh, because UpdateLevelPackViewsOnPages and
        // HideAllLPViews iterate this list; Start does not place them itself, so they stay
        // inactive until a refresh runs.
        GenerateAllLevelPackViews();
        UpdatePageTextBlockSize();
        
        // Rounds up to whole pages of six: 14 downloaded packs give ceil(2.33) = 3 pages, the last
        // holding packs 12 and 13.
        _numberOfPages = Mathf.CeilToInt(_sp.NumberOfAllDownloadedLevelPacks / (float) 6);
        pagesIndicatorController.SetPagesNumber(_numberOfPages);

        // Passes the scene's canvases and roulette button to the shared PopupManager so that
        // popups it shows later attach to this scene's UI.
        _popupManager.mainCanvas = mainCanvas.GetComponent<RectTransform>();
        _popupManager.landscapeCanvas = landscapeCanvas.GetComponent<RectTransform>();
        _popupManager.portraitCanvas = portraitCanvas.GetComponent<RectTransform>();
        _popupManager.currentRouletteButton = sceneButtonsManager.rouletteButton.GetComponent<RectTransform>();
        CheckIfNeedToShowSecondPackHelpingHand();
    }

    private void OnEnable()
    {
        // Every subscription here has a matching removal in OnDisable; the static events would
        // otherwise keep calling a destroyed manager after the scene unloads.
        Toolbox.Instance.parseManager.onFriendsDataUpdated.AddListener(FriendsDataUpdated);
        Toolbox.Instance.parseManager.onScoreUpdated.AddListener(UpdateScoreText);
        StatePersister.onLanguageChanged += LanguageChanged;
        StatePersister.onSyncCompleted += UpdateLevelPackViewsOnPages;
        StatePersister.onDeleteAllProgress += ProgressReset;
        Toolbox.Instance.facebookManager.onLogout += FriendsDataUpdated;
        PopupManager.OnNewHintsScreenClosed += CheckIfNeedToShowSecondPackHelpingHand;
    }

    private void OnDisable()
    {
        // Toolbox can already be gone when the scene is torn down, so its members are only touched
        // when it still exists; the static StatePersister events are removed either way.
        if (Toolbox.Instance != null)
        {
            Toolbox.Instance.parseManager.onFriendsDataUpdated.RemoveListener(FriendsDataUpdated);
            Toolbox.Instance.parseManager.onScoreUpdated.RemoveListener(UpdateScoreText);
            Toolbox.Instance.facebookManager.onLogout -= FriendsDataUpdated;
            PopupManager.OnNewHintsScreenClosed -= CheckIfNeedToShowSecondPackHelpingHand;
        }
        
        StatePersister.onLanguageChanged -= LanguageChanged;
        StatePersister.onDeleteAllProgress -= ProgressReset;
        StatePersister.onSyncCompleted -= UpdateLevelPackViewsOnPages;
    }

    /// <summary>
    /// HELPER METHOD, DON'T USE.
    /// </summary>
    /// <param name="pageNumber"></param>
    public void SwitchToPage(int pageNumber)
    {
        // Out-of-range indexes are ignored and leave the page unchanged.
        if(pageNumber < _numberOfPages && pageNumber >= 0)
        {
            currentPage = pageNumber;
            UpdateLevelPackViewsOnPages();
        }
    }

    /// <summary>
    /// Method that move page to right and change state.
    /// </summary>
    public void MoveRightPage()
    {
        // On the last page the index stays put, but the turn animation and hiding below still run.
        if(currentPage < _numberOfPages-1)
        {
            currentPage++;
        }
        // The animator needs the current control-point height before it starts the turn.
        pageListAnimator.Height = bookRebuilder.GetControlPointsHeight();
        pageListAnimator.MoveRightToLeftNow();
        bookRebuilder.ChangeEdgesRightLeftNow();
        pathsController.DisableAllPAths();
        // Views are only hidden here; they are shown again when RightPageMoveComplete or
        // LeftPageMoveComplete triggers a refresh.
        HideAllLPViews();
    }

    /// <summary>
    /// Method that move page to left and change state.
    /// </summary>
    public void MoveLeftPage()
    {
        // On the first page the index stays at 0, but the animation and hiding still run.
        if(currentPage > 0)
        {
            currentPage--;
        }
        pageListAnimator.Height = bookRebuilder.GetControlPointsHeight();
        pageListAnimator.MoveLeftToRightNow();
        bookRebuilder.ChangeEdgesLeftRightNow();
        pathsController.DisableAllPAths();
        HideAllLPViews();
    }

    /// <summary>
    /// Method many times called in this class.
    /// Updating all levelPackViews.
    /// </summary>
    public void UpdateLevelPackViewsOnPages()
    {
        UpdateLevelPackViewsOnPages(false);
    }
    
    /// <summary>
    /// Indicators and side buttons are always updated; the expensive redraw and view placement are
    /// skipped while a side button is held, so a held button can chain page turns without redrawing
    /// in between.
    /// </summary>
    public void UpdateLevelPackViewsOnPages(bool afterRotate)
    {
        UpdatePagesNumberIndicator();
        UpdatePageButtonsState();
        
        if (sceneButtonsManager.IfLeftOrRightButtonPressed()) return;
        UpdatePageTextBlockSize();
        // Must precede the placement loop: it builds the current paths whose PackPos children are
        // searched, and it sets _pathsScale.
        DrawLevelPacksPath();
        UpdateSwipeDetecters();
        
        Toolbox.Instance.parseManager.UpdatePlayerInfoAndSort();
        
        // On the first call the assignment yields false, so the first refresh behaves as if no
        // rotation happened and clears the flag; later calls use the argument.
        var afterRotateTemp = _firstTimeUpdatingLPV 
            ? _firstTimeUpdatingLPV = false 
            : afterRotate;

        var isNewPack = false;
        var onePackIsNewThisUpdate = false;
        // Slot i stands for pack currentPage*6+i; on page 2 with 14 packs only slots 0 and 1
        // (packs 12 and 13) are handled, and the other slots are skipped and not changed here.
        for (int i = 0; i < _allLevelPackViewsArray.Count; i++)
        {
            if (currentPage * 6 + i >= _sp.NumberOfAllDownloadedLevelPacks) continue;
            var tempObject = _allLevelPackViewsArray[i];
            var tempLPVController = tempObject.GetComponent<LevelPackViewController>();

            tempObject.SetActive(true);
            tempLPVController.LevelPackNumber = currentPage * 6 + i;

            // A pack past the last opened one is shown as Passive with no stars unless
            // openAllPacks is set.
            if (tempLPVController.LevelPackNumber > _sp.LastOpenedLevelPack && !openAllPacks)
            {
                tempLPVController.LevelPackState = LevelPackViewController.LPState.Passive;
                tempLPVController.SetStars(0);
            }
            else
            {
                // A pack above the last one already announced is treated as newly unlocked: the
                // sound plays once, the persisted marker moves up so the next refresh will not
                // repeat it, and the pack becomes Selected.
                if (tempLPVController.LevelPackNumber > _sp.LastSelectedAsNewLevelPack)
                {
                    Toolbox.Instance.soundManager.PlayNewLevelUnlockedSound();
                    
                    _sp.LastSelectedAsNewLevelPack = tempLPVController.LevelPackNumber;
                    if(tempLPVController.LevelPackNumber == _sp.LastOpenedLevelPack)
                    {
                        tempLPVController.lastPackTrigger = true;
                    }
                    tempLPVController.LevelPackState = LevelPackViewController.LPState.Selected;
                    
                    // Once a new pack is seen, later slots in this loop cannot also become
                    // Selected as the current pack; they fall back to Active.
                    isNewPack = true;
                    onePackIsNewThisUpdate = true;
                }
                else
                {
                    // Skipped after a rotation, so the last-pack trigger is not set again just
                    // because the layout changed.
                    if (tempLPVController.LevelPackNumber == _sp.LastOpenedLevelPack && !afterRotateTemp)
                    {
                        tempLPVController.lastPackTrigger = true;
                    }

                    // The current pack is highlighted only when no next-pack selection is pending
                    // in the StatePersister.
                    if (tempLPVController.LevelPackNumber == _sp.CurrentLevelPack && !_sp.needToSelectNextLevelPackOnLevelsScene)
                    {
                        if (!isNewPack)
                        {
                            tempLPVController.LevelPackState = LevelPackViewController.LPState.Selected;
                        }
                        else
                        {
                            tempLPVController.LevelPackState = LevelPackViewController.LPState.Active;
                        }
                    }
                    else
                    {
                        tempLPVController.LevelPackState = LevelPackViewController.LPState.Active;
                    }

                }

                if (_sp.IfLevelPackPassed(tempLPVController.LevelPackNumber))
                {
                    // Ten stars for a passed pack; otherwise the star count is taken from the
                    // pack's last non-passed level.
                    tempLPVController.SetStars(10);
                }
                else
                {
                    tempLPVController.SetStars(_sp.GetLastNonPassedLevel(tempLPVController.LevelPackNumber));
                }
            }

            tempLPVController.SetScale(_pathsScale);
            Transform pointToPlace = null;
            // Portrait places all six views on the right path at PackPos0 to PackPos5.
            if (_mainCamera.aspect < 1)
            {
                var rightPathTransform = pathsController.CurrentRightPath.transform;
                pointToPlace = rightPathTransform.Find(kLevelPackPointPosName + i);
            }
            else
            {
                var rightPathTransform = pathsController.CurrentRightPath.transform;
                var leftPathTransform = pathsController.CurrentLeftPath.transform;

                // Landscape splits the six slots in half: slots 0 to 2 go to the left path at
                // PackPos0 to PackPos2, slots 3 to 5 to the right path also at PackPos0 to
                // PackPos2.
                if (i < _allLevelPackViewsArray.Count / 2)
                {
                    pointToPlace = leftPathTransform.Find(kLevelPackPointPosName + i);
                }
                else
                {
                    pointToPlace = rightPathTransform.Find(kLevelPackPointPosName + (i - _allLevelPackViewsArray.Count / 2));
                }
            }
            
            tempObject.transform.position = pointToPlace.position;
        }

        // Repeats every ten packs from the start pack: with PackToStartShowingRateUs at 5, packs
        // 5, 15 and 25 give a remainder of 0.
        var isRateUsRepeatPack = ((_sp.LastSelectedAsNewLevelPack - _sp.PackToStartShowingRateUs) % 10 == 0);
        
        // The popup is only requested when this refresh actually unlocked a pack, so revisiting
        // the same page does not show it again.
        if (onePackIsNewThisUpdate && (_sp.LastSelectedAsNewLevelPack == (_sp.PackToStartShowingRateUs) || isRateUsRepeatPack))
        {
            _popupManager.ShowRateUsPopupWhenPossible();
        }
    }

    /// <summary>
    /// Method for starting Level, display corresponding popups if level is not unlock.
    /// </summary>
    /// <param name="lpIndex"></param>
    public void StartLevelPack(int lpIndex)
    {
        startingLevel = true;
        Toolbox.Instance.tutorialManager.HideTutorialLight();
        Toolbox.Instance.tutorialManager.HideIndefiniteHand();

        // Reaching this tutorial step enables the roulette even if the chosen pack turns out to be
        // locked.
        if (Toolbox.Instance.tutorialManager.currentTutorialStep == WWConstants.TutorialStep.ShowLevelsSceneFirstPackOnlyAfterRoulette)
        {
            _sp.RouletteEnabled = true;
        }
        
        Toolbox.Instance.soundManager.PlayMainGameMusic();
        Toolbox.Instance.statePersister.playingDailyPuzzle = false;

        // A locked pack leaves the current pack and the scene unchanged; only the tutorial hiding,
        // music and daily-puzzle flag above take effect.
        if (lpIndex <= _sp.LastOpenedLevelPack || openAllPacks)
        {
            _sp.CurrentLevelPack = lpIndex;
            _sp.SetLastNonPassedLevel();
            MyDebug.Log($"Switching to level {_sp.CurrentLevel} in pack {_sp.CurrentLevelPack}");

            _startingLevel = true;
            sceneButtonsManager.HideUI();
            // Invoke finds the target by name, so renaming SwitchToMainScene would silently stop
            // the scene switch; the 0.4 s delay follows the UI hide.
            Invoke("SwitchToMainScene", 0.4f);
        }
    }

    /// <summary>
    /// Method called on language change.
    /// </summary>
    public void LanguageChanged()
    {
        Toolbox.Instance.parseManager.UpdateProgressToFBFriends();
        // The page is recomputed from the current pack so that the refreshed views land on that
        // pack's page.
        currentPage = GetCurrentLPPageNumber();
        HideAllLPViews();
        UpdateLevelPackViewsOnPages();
    }

    public void StartPopups()
    {
        // Popups are held back until the bag tutorial is passed, and then shown at most once per
        // scene load.
        if (_sceneJustStarted && Toolbox.Instance.statePersister.TutorialBagPassed)
        {
            _popupManager.ShowFacebookSignInPopupIfNeededWhenPossible();
            _popupManager.ShowNextPopupFromQueue();
            _sceneJustStarted = false;
        }
    }

    public Transform GetFirstPackForTutorial()
    {
        // Returns slot 0, which is pack 0 only while the first page is shown.
        return _allLevelPackViewsArray[0].transform;
    }

    public void LeftPageMoveComplete()
    {
        UpdateLevelPackViewsOnPages();
        // If the side button is still held, another page turn starts right after this one
        // finishes.
        if (sceneButtonsManager.LeftPageButtonPressedState()) sceneButtonsManager.LeftPageButtonPressed(null);
    }

    public void RightPageMoveComplete()
    {
        UpdateLevelPackViewsOnPages();
        if (sceneButtonsManager.RightPageButtonPressedState()) sceneButtonsManager.RightPageButtonPressed(null);
    }
 
    private void CheckIfNeedToShowSecondPackHelpingHand()
    {
        var sp = Toolbox.Instance.statePersister;
        // Shows the hint only once, after all tutorials, when pack 1 is the last opened pack.
        if (sp.TutorialFinishedAll && 
            sp.TutorialBagPassed && 
            sp.LastOpenedLevelPack == 1 && 
            !sp.HelpStartSecondPackHandShowed)
        {
            // The flag is saved before the delay, so repeated hints-screen closes cannot schedule
            // a second hand.
            sp.HelpStartSecondPackHandShowed = true;
            // Waits half a second via DOTween, then points at slot 1, which is pack 1 only on the
            // first page.
            DOVirtual.DelayedCall(0.5f, () =>
            {
                if (_allLevelPackViewsArray != null && _allLevelPackViewsArray[1] != null)
                {
                    Toolbox.Instance.tutorialManager.ShowHelpingHandForSecondPack(_allLevelPackViewsArray[1].transform);
                }
            });
        }
    }

    private void SwitchToMainScene()
    {
        Toolbox.Instance.sceneSwitcher.SwitchToMainScene();
    }

    private int GetCurrentLPPageNumber()
    {
        return _sp.CurrentLevelPack/6;
    }

    private void UpdateSwipeDetecters()
    {
        if (swipeDetecters != null && swipeDetecters.Length > 0)
        {
            foreach (var swipeDetecter in swipeDetecters)
            {
                // SendMessage calls RepositionNow by name on each detector; a detector without
                // that method gets an error from Unity's default message options.
                swipeDetecter.SendMessage("RepositionNow");
            }
        }
    }

    private void DrawLevelPacksPath()
    {
        // Path area width comes from the iPhone right-page control points in every layout; height
        // comes from the text block.
        var wSize = new Vector2(cpUpRightRPIphone.position.x - cpUpLeftRPIphone.position.x, _pageTextBlockSize.y);
        if (_mainCamera.aspect < 1)
        {
            // Each start point is the top-left control point shifted by half the text block, to
            // the right and down.
            var startPos = new Vector3(cpUpLeftRPIphone.position.x + _pageTextBlockSize.x / 2,
                cpUpLeftRPIphone.position.y - _pageTextBlockSize.y / 2);
            _pathsScale = pathsController.UpdatePaths(1, currentPage, startPos, Vector3.zero, wSize);
        }
        else
        {
            Vector3 startPosRight, startPosLeft;
            // Wide landscape (aspect above 1.5) uses the iPhone control points; narrower landscape
            // uses the iPad ones.
            if (_mainCamera.aspect > 1.5f)
            {
                startPosRight =
                    new Vector3(cpUpLeftRPIphone.position.x + _pageTextBlockSize.x / 2,
                        cpUpLeftRPIphone.position.y - _pageTextBlockSize.y / 2);
                startPosLeft =
                    new Vector3(cpUpLeftLPIphone.position.x + _pageTextBlockSize.x / 2,
                        cpUpLeftLPIphone.position.y - _pageTextBlockSize.y / 2);
            }
            else
            {
                startPosRight =
                    new Vector3(cpUpLeftRPIpad.position.x + _pageTextBlockSize.x / 2,
                        cpUpLeftRPIpad.position.y - _pageTextBlockSize.y / 2);
                startPosLeft =
                    new Vector3(cpUpLeftLPIpad.position.x + _pageTextBlockSize.x / 2,
                        cpUpLeftLPIpad.position.y - _pageTextBlockSize.y / 2);
            }
            _pathsScale = pathsController.UpdatePaths(2, currentPage, startPosRight, startPosLeft, wSize);
        }
    }

    private void HideAllLPViews()
    {
        if (_allLevelPackViewsArray == null || _allLevelPackViewsArray.Count <= 0) return;
        for (int i = 0; i < _allLevelPackViewsArray.Count; i++)
        {
            _allLevelPackViewsArray[i].SetActive(false);
        }
    }

    private void GenerateAllLevelPackViews()
    {
        _allLevelPackViewsArray = new List<GameObject>();
        _container = new GameObject();
        _container.name = "LevelPackViews Container";
        for (int i = 0; i < 6; i++)
        {
            // Views are created off to the side at (100, 100) and inactive; the placement loop
            // later moves them onto path points.
            var tempObject = Instantiate(lpViewPrefab, new Vector3(100, 100, 0), Quaternion.identity);
            
            _allLevelPackViewsArray.Add(tempObject);
            tempObject.transform.parent = _container.transform;
            tempObject.name = kLevelPackViewObjectName + i;
            tempObject.SetActive(false);
            // Gives each view a back-reference to this manager.
            tempObject.GetComponent<LevelPackViewController>().levelsSceneManager = this;
        }
    }

    private void UpdatePageTextBlockSize()
    {
        // Aspect above 1.5 and aspect up to 1 both use the iPhone control points; only the range
        // between 1 and 1.5 uses the iPad points. The height is always measured down to
        // cpDownLeftRP.
        if (_mainCamera.aspect > 1.5)
        {
            _pageTextBlockSize = new Vector2(cpUpRightRPIphone.position.x - cpUpLeftRPIphone.position.x,
                cpUpLeftRPIphone.position.y - cpDownLeftRP.position.y);
        }
        else if (_mainCamera.aspect > 1 && _mainCamera.aspect <= 1.5)
        {
            _pageTextBlockSize = new Vector2(cpUpRightRPIpad.position.x - cpUpLeftRPIpad.position.x,
                cpUpLeftRPIpad.position.y - cpDownLeftRP.position.y);
        }
        else if (_mainCamera.aspect <= 1)
        {
            _pageTextBlockSize = new Vector2(cpUpRightRPIphone.position.x - cpUpLeftRPIphone.position.x,
                cpUpLeftRPIphone.position.y - cpDownLeftRP.position.y);
        }
    }

    private void UpdatePagesNumberIndicator()
    {
        pagesIndicatorController.SetCurrentPage(currentPage);
        peopleIndicatorController.SetCurrentPage(currentPage);
    }

    private void UpdatePageButtonsState()
    {
        sceneButtonsManager.UpdateSideButtonsViaPageNumber(currentPage, _numberOfPages);
    }

    private void FriendsDataUpdated()
    {
        UpdateLevelPackViewsOnPages();
    }

    private void UpdateScoreText()
    {
        if(scoreText == null) return;
        // The prefix is three characters, so a score of 0 gives length 4 and full scale, 10 gives
        // 5 and 0.9, 100 gives 6 and 0.8, and 1000 or more gives 0.7.
        scoreText.Text = "*  " + _sp.AllScore.ToString();

        if(scoreText.Text.Length == 5)
        {
            scoreText.transform.localScale = new Vector3(0.9f, 0.9f, 1);
        }
        else if(scoreText.Text.Length == 6)
        {
            scoreText.transform.localScale = new Vector3(0.8f, 0.8f, 1);
        }
        else if (scoreText.Text.Length >= 7)
        {
            scoreText.transform.localScale = new Vector3(0.7f, 0.7f, 1);
        }
        else if(scoreText.Text.Length <= 4)
        {
            scoreText.transform.localScale = new Vector3(1, 1, 1);
        }
    }

    private void ProgressReset()
    {
        // After all progress is deleted, ads are cancelled and the game returns to the start scene
        // rather than refreshing this one.
        HMSingleton<AdsManager>.Instance.CancelAllAds();
        Toolbox.Instance.sceneSwitcher.SwitchToStartScene();
    }
}
