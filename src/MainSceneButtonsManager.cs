using System.Collections;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using EasyButtons;
using HM;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;


public class MainSceneButtonsManager : MonoBehaviour 
{
    [Header("Options")]
    public bool sendAppearMessage = true;

    [HideInInspector]
    public bool levelFinishedCantPress;

    public MainGameManager mainGameManager;

    [Header("Buttons")]
    public GameObject restartButton;
    public GameObject restartButtonContainer;
    public GameObject hintsButton;
    public GameObject hintsButtonContainer;
    public GameObject unlockSceneBackButton;
    public GameObject homebookButton;
        
    [Header("Unlock")]
    public GameObject regularButtonsBlock;
    public GameObject captionBlock;
    public Text subCaptionText;
    public TextMeshProUGUI sharingHintsOnDrop;
    public GameObject drop; // обёртка капли, показываемой, когда проходится сцена без подсказок
    public GameObject shareTextObject;

    public Texture2D imageToShare;
    
    [Space] 
    public LocalizationParamsManager shareTextLocManager;

    [Header("Canvases")]
    public Canvas mainSceneMainCanvas;
    [SerializeField] private GameObject _portraitMainCanvas;
    [SerializeField] private GameObject _landscapeMainCanvas;

	
    private bool _showingUnlockLevelScreen;
    public bool ShowingUnlockLevelScreen {
        get { return _showingUnlockLevelScreen; }
        set { _showingUnlockLevelScreen = value; UpdateBackButtonState(); }
    }

    [Header("Shop")] 
    [SerializeField] private GameObject _shopPrefab;

    [Header("Inbox swap")] 
    [SerializeField] private GameObject _inboxSwapPrefab;

    [Space] 
    public GameObject solveButton;
    public Text solveButtonText;
    
    private bool _bonusForSharing;
    private Animator _anim;
    private GameObject _shopCanvas;
    private GameObject _inboxCanvas;
    private StatePersister _sp;

    void Awake()
    {
        _anim = mainSceneMainCanvas.GetComponent<Animator>();
        _sp = Toolbox.Instance.statePersister;
    }

    void Start()
    {

        if (sendAppearMessage && restartButton != null)
        {
            restartButton.transform.parent.GetComponent<ObjectAppear>().AnimateAppearNow();
        }
        if (sendAppearMessage && hintsButton != null && hintsButton.activeSelf)
        {
            hintsButton.GetComponent<ObjectAppear>().AnimateAppearNow();
        }

        UpdateHintsButtonNumber();

        Toolbox.Instance.popupManager.mainCanvas = mainSceneMainCanvas.GetComponent<RectTransform>();
        Toolbox.Instance.popupManager.portraitCanvas = _portraitMainCanvas.GetComponent<RectTransform>();
        Toolbox.Instance.popupManager.landscapeCanvas = _landscapeMainCanvas.GetComponent<RectTransform>();

        if(Debug.isDebugBuild)
        {
            solveButtonText.text = (_sp.CurrentLevel + 1).ToString();
        }

        if (!Debug.isDebugBuild)
        {
            solveButton.SetActive(false);
        }
    }

    void OnEnable()
    {
        _bonusForSharing = true;

        StatePersister.onUpdateHintsButtonNumber += UpdateHintsButtonNumber;
        StatePersister.onSpecialScreenClosed += SpecialScreenClosed;

        CheckTutorialState();
    }

    void OnDisable()
    {
        StatePersister.onSpecialScreenClosed -= SpecialScreenClosed;
        StatePersister.onUpdateHintsButtonNumber -= UpdateHintsButtonNumber;
    }

    //  пользователь нажал на кнопку "домой"
    //  останавливаем экран загадки и переходим на экран со списком загадок с текущей листалки
    public void HomeBookButtonPressed()
    {
        if (levelFinishedCantPress) return;
       
        if (!_showingUnlockLevelScreen)
        {
            if (_sp.gameState == WWConstants.GameState.RevealingBones) return;

            Toolbox.Instance.soundManager.PlayButtonSound();

            if(Toolbox.Instance.tutorialManager.currentTutorialStep == WWConstants.TutorialStep.Level_4_LightLevelsButton)
            {
                Toolbox.Instance.tutorialManager.HideTutorialLight();
                Toolbox.Instance.tutorialManager.HideIndefiniteHand();
            }
            else if (_sp.TutorialFinishedAll)
            {
                Toolbox.Instance.tutorialManager.currentTutorialStep = WWConstants.TutorialStep.TutorialEnded;
                _sp.exitToLevelsFromMain = true;
            }
            
            mainSceneMainCanvas.gameObject.SetActive(false);

            mainGameManager.StopLevel();
        }
    }

    // пользователь нажал на кнопку "линейку"
    public void RestartButtonPressed()
    {
        if (levelFinishedCantPress) return;

        if (_sp.gameState != WWConstants.GameState.WaitingTurn &&
            _sp.gameState != WWConstants.GameState.WaitingRestart)
            return;

        if (Toolbox.Instance.tutorialManager.currentTutorialStep == WWConstants.TutorialStep.Level_4_LightLevelsButton)
        {
            return;
        } 

        if (!_sp.playingDailyPuzzle)
        {
            Toolbox.Instance.facebookManager.RegisterRestartLevelPressed(_sp.CurrentLevelPack,_sp.CurrentLevel);
        }
        else
        {
            Toolbox.Instance.facebookManager.RegisterRestartDailyLevelPressed(_sp.PlayingDailyPuzzleDayNumber);
        }

        Toolbox.Instance.soundManager.PlayButtonSound();

        Toolbox.Instance.tutorialManager.HideMovingHand();

        mainGameManager.RestartLevel();
    }
  
    // пользователь нажал на кнопку с подсказками
    public void HintsButtonPressed()
    {
        if (levelFinishedCantPress) return;

        if (Toolbox.Instance.tutorialManager.currentTutorialStep == WWConstants.TutorialStep.Level_4_LightLevelsButton)
        {
            return;
        } 
        Toolbox.Instance.soundManager.PlayButtonSound();

        if (_sp.NumberOfHints > 0)
        {
            mainGameManager.HintButtonPressed();
        }
        else
        {
            Toolbox.Instance.facebookManager.RegisterEventButtonInGameShopPressed();
            _sp.gameState = WWConstants.GameState.SettingsScreen;
            ShowShopScreen();
        }
    }

    [Button]
    public void SolveButtonPressed()
    {
        if (levelFinishedCantPress) return;

        mainGameManager.SolveLevelNow();
    }

    public void UnlockSceneBackButtonPressed()
    {
        Toolbox.Instance.soundManager.PlayButtonSound();
        CloseShareButtonPressedFromUnlock();
    }

    public void LevelsButtonPressedFromUnlock()
    {
        Toolbox.Instance.soundManager.PlayButtonSound();
        _sp.needToSelectNextLevelPackOnLevelsScene = true;
        mainGameManager.StopLevel(); // переходим на экран со списком загадок
    }

    public void ShareButtonPressedFromUnlock()
    {
        Toolbox.Instance.soundManager.PlayButtonSound();

        ShowShareDialog();
    }

    public void ContinueButtonPressedFromUnlock()
    {
        Toolbox.Instance.soundManager.PlayButtonSound();
        mainGameManager.HideUnlockLevelScreen();
    }

    void CloseShareButtonPressedFromUnlock()
    {

    }

    public void ShareEveryplayButtonPressed()
    {
       
    }

    void EnableButtonsAfterWinScreen()
    {
        unlockSceneBackButton.SetActive(true);
        restartButton.SetActive(true);
        hintsButton.SetActive(true);
        homebookButton.SetActive(true);
    }

    void ShowShopScreen()
    {
        StartCoroutine(ShowShopScreenCorutine());
    }

    IEnumerator ShowShopScreenCorutine()
    {
        Toolbox.Instance.inAppManager.CheckSubscriptionValidity();

        yield return null;

        Toolbox.Instance.specialOfferManager.CheckAndSwitchDiscountState();

        _shopCanvas = Instantiate(_shopPrefab);
        _shopCanvas.GetComponent<RectTransform>().SetParent(mainSceneMainCanvas.transform, false);

        _shopCanvas.GetComponent<Animator>().SetTrigger("Appear");

        Toolbox.Instance.soundManager.PlayPopupSound();
    }

    void FinishedSharing(eShareResult _result)
    {
       
    }

    void UpdateBackButtonState()
    {
        if (!_showingUnlockLevelScreen)
        {
            unlockSceneBackButton.SetActive(true);
        }
        else
        {
            unlockSceneBackButton.SetActive(false);
        }
    }

    void ShowShareDialog()
    {
        var path = Application.persistentDataPath + "/icon.jpg";

        if (!File.Exists(path))
        {
            MyDebug.Log("UIM: Image file not found, writing new one");
			#if !UNITY_WEBGL
            var datas = imageToShare.EncodeToJPG();
            MyDebug.Log("UIM: Encoded to " + datas.Length + " bytes");
            File.WriteAllBytes(path, datas);
            MyDebug.Log("UIM: file closed");
			#endif
        }

        MyDebug.Log("UIM: image path " + path);

        var shareSheet = new ShareSheet();
        shareSheet.Text = string.Format(ScriptLocalization.Sharing.TwiSharePack, _sp.LastOpenedLevelPack+1);
        shareSheet.AttachImageAtPath(path);
        shareSheet.URL = _sp.ShareAndroidURL;

#if UNITY_ANDROID && !UNITY_EDITOR
        NPBinding.UI.SetPopoverPointAtLastTouchPosition();
#endif

        Toolbox.Instance.statePersister.dontShowPopupsNoFocus = true;

        NPBinding.Sharing.ShowView(shareSheet, FinishedSharing);
    }

    public void SpecialScreenClosed()
    {
        _sp.gameState = WWConstants.GameState.WaitingTurn;
        Toolbox.Instance.soundManager.PlayPopupSound();
    }

    public void UpdateUnlockLevelScreenSharingAwardStatus()
    {

    }

    public void UpdateHintsButtonNumber()
    {
        hintsButton.GetComponent<HintsButtonManagerUI>().CurrentKolvo = _sp.NumberOfHints;
    }

    // выключение всех кнопок, используем в закрывающей анимации экрана
    public void HideButtons(bool withBackButton = true)
    {
        if (withBackButton)
        {
            _anim.SetBool("Hide", true);
        }
    }

    public void HideButtonsForWinScreen()
    {
        hintsButtonContainer.SetActive(false);
        restartButtonContainer.SetActive(false);
    }

    public void ShowButtonsAfterWinScreen()
    {
        hintsButtonContainer.SetActive(true);
        restartButtonContainer.SetActive(true);

        EnableButtonsAfterWinScreen();
    }

	public void ShowButtons(bool withBackButton = true)
    {
        if (withBackButton)
        {
            _anim.SetBool("Hide", false);
        }
        
        hintsButton.GetComponent<ObjectAppear>().AnimateAppearNow();
        restartButtonContainer.GetComponent<ObjectAppear>().AnimateAppearNow();
    }

    public void ShowInboxCanvasScreen()
    {

        _sp.gameState = WWConstants.GameState.SettingsScreen;
        _inboxCanvas = Instantiate(_inboxSwapPrefab);
        _inboxCanvas.GetComponent<RectTransform>().SetParent(mainSceneMainCanvas.transform, false);

        _inboxCanvas.GetComponent<Animator>().SetTrigger("Appear");

        Toolbox.Instance.soundManager.PlayPopupSound();
    }
    
    public void CheckTutorialState() //  выключаем кнопки в обучающих уровнях до прохождения этапов обучения
    {
        if (Toolbox.Instance.tutorialManager.currentTutorialStep == WWConstants.TutorialStep.Level_1_RunShowAllFirstWord ||
            Toolbox.Instance.tutorialManager.currentTutorialStep == WWConstants.TutorialStep.Level_1_MovingHand ||
            Toolbox.Instance.tutorialManager.currentTutorialStep == WWConstants.TutorialStep.Level_2_RunShowAllOneColored ||
            Toolbox.Instance.tutorialManager.currentTutorialStep == WWConstants.TutorialStep.Level_1_WinScene ||
            Toolbox.Instance.tutorialManager.currentTutorialStep == WWConstants.TutorialStep.Level_2_WinScene)
        {
            if (!_sp.TutorialFinishedAll)
            {
                unlockSceneBackButton.SetActive(false);
                restartButton.SetActive(false);
                hintsButton.SetActive(false);
                homebookButton.SetActive(false);
            }
        }
        else if (Toolbox.Instance.tutorialManager.currentTutorialStep == WWConstants.TutorialStep.ShowLevelsSceneFirstPackOnlyAfterRoulette)
        {
            Toolbox.Instance.tutorialManager.LevelsSceneEndFirstPartOfTutorial();
        }
    }
}
