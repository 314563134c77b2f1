/*
 * Drives the win screen. Each time it is enabled, it replays the appear animations, advances the
 * level pack when a pack's last level is finished, shows progress out of ten with a random
 * localized cheer word and plays the win sound. NextLevelButtonPressed accepts one press per
 * enable. It then either moves to the next level and restarts the game or, after the tenth level,
 * opens the levels scene.
 */
using HM;
using DG.Tweening;
using I2.Loc;
using UnityEngine;

public class WinSceneButtonsManager : MonoBehaviour
{
    private StatePersister _sp;
    public MainGameManager mainGameManager;
    public GameObject royallyObject;
    public TextMesh textLevelsInPack;
    /// <summary>
    /// Blocks repeated Next presses until the screen is enabled again.
    /// </summary>
    bool _buttonPressed;
    
    [Header("Options")] 
    [SerializeField] private bool _sendAppearAndDisappearMessage = true;
    
    [SerializeField] private GameObject _levelPackFlashes;
    [SerializeField] public ObjectAppear[] _objectsToAppear;

    void Awake () {
        _sp = HMSingleton<Toolbox>.Instance.statePersister;
    }

    void OnEnable () {
        _buttonPressed = false;
        if (_sendAppearAndDisappearMessage)
        {
            for (int i = 0; i < _objectsToAppear.Length; i++)
            {
                _objectsToAppear[i].AnimateAppearNow();
            }
        }
        int curLev = HMSingleton<Toolbox>.Instance.statePersister.CurrentLevel;
        
        UpdatePacksState ();
        // CurrentLevel is zero-based, so index 4 shows "5/10" followed by the upper-cased
        // localized caption.
        textLevelsInPack.text = (curLev + 1) + "/" + 10 + " " + ScriptLocalization.LevelsOfPackCompleted.ToUpper();
        UpdateRoyallyWord (12);

        HMSingleton<Toolbox>.Instance.soundManager.PlayWinScreenSound ();
    }

    void UpdateRoyallyWord (int cheerUpWordsNumber) {

        // Random.Range with integers excludes the upper bound, so with 12 the key suffix runs from
        // 1 to 12.
        string cheerUpWord = LocalizationManager.GetTranslation("CheerUp/Ch" + Random.Range (1, (cheerUpWordsNumber + 1)));
        royallyObject.GetComponent <TextMesh> ().text = cheerUpWord;
        royallyObject.GetComponent <WinScreenCheerWordController> ().UpdateBulletOffset ();
    }

    void UpdatePacksState () {
        if (_sp.playingDailyPuzzle == false) {
            // Index 9 is the last of ten levels. Finishing it in the newest opened pack also
            // unlocks a new pack and flags the levels scene to select it, while finishing it in an
            // older pack only advances the pack index. Daily puzzles never change pack state.
            if (_sp.CurrentLevelPack == _sp.LastOpenedLevelPack && _sp.CurrentLevel == 9) {
                _sp.needToSelectNextLevelPackOnLevelsScene = true;
                
                _sp.UnlockNewLevelPack ();
                _sp.CurrentLevelPack += 1;
            } else if (_sp.CurrentLevel == 9) {
                _sp.CurrentLevelPack += 1;
            }
        }
    }

    public void NextLevelButtonPressed () {
        if (_buttonPressed)
        {
            return;
        }
            
        // The flashes are hidden half a second after the press, independently of the level change
        // below.
        DOVirtual.DelayedCall(0.5f, () =>
        {
            _levelPackFlashes.SetActive(false);
        });
        
        
        HMSingleton<Toolbox>.Instance.facebookManager.RegisterEventButtonWinNext();
        
        _buttonPressed = true;
        // In a daily puzzle the press is only recorded; no level change or restart happens here.
        if (_sp.playingDailyPuzzle == false) {
            if (_sp.CurrentLevel < 9) {
                _sp.CurrentLevel++;
            } else {
                // The pack was already advanced in OnEnable, so after the last level control goes
                // to the levels scene instead of restarting.
                if (HMSingleton<Toolbox>.Instance.statePersister.TutorialFinishedAll) {
                    HMSingleton<Toolbox>.Instance.tutorialManager.currentTutorialStep = WWConstants.TutorialStep.TutorialEnded;
                }
                HMSingleton<Toolbox>.Instance.sceneSwitcher.SwitchToLevelsScene (true);
                return;
            }
            mainGameManager.FullRestartAfterWin (); 
        }
    }
}
