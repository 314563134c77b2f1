/*
 * Drives the pot button that fills with leaves toward a hint. Each caught leaf raises the
 * persisted leaf count and refreshes the "count/threshold" label. The Spine animation plays once
 * per leaf below the threshold and loops at or above it. ConvertHints turns every full batch of
 * leaves into hints, then launches one potion per hint that flies up, then down onto the hints
 * button, raising its shown count on arrival. The threshold is read once in Awake and reused by
 * every comparison and by the label, which stays current through a static leaf-count event
 * subscribed in OnEnable and removed in OnDisable.
 */
using Spine.Unity;
using UnityEngine;
using TMPro;
using HM;
using DG.Tweening;
using I2.Loc;
using UnityEngine.UI;

public class PotButtonController : MonoBehaviour 
{
    [SerializeField]
    private SkeletonGraphic _spineAnim;
    [SerializeField]
    private TextMeshProUGUI _kolvoText;
    [SerializeField]
    private Transform _hintsButtonSpr;
    [SerializeField]
    private Transform _hintsButtonContainer;
    [Space]
    [SerializeField]
    private GameObject _potionPrefab;
    [Space]    
    [SerializeField]
    private MainSceneButtonsManager _btnManager;    
    [SerializeField]
    private float _potionFlyHeight = 600f;
    [SerializeField]
    private float _potionFlyUpTime = 0.7f;
    [SerializeField]
    private float _potionFlyDownTime = 0.5f;
    #region public properties
    public bool Enabled 
    {
        get { return gameObject.GetComponent<Button>().interactable; }
        set { gameObject.GetComponent<Button>().interactable = value; }
    }    
    #endregion

    #region private fields
    private Camera _mainCamera;
    private StatePersister _sp;
    /// <summary>
    /// Leaves needed per hint, cached once in Awake, so later changes to LeavesToHint in
    /// StatePersister are not seen here.
    /// </summary>
    private int _wordPointsToHint;
    /// <summary>
    /// Handle to the bonus-ready comment bubble, assigned only by ShowPopupBonusReady.
    /// </summary>
    private CommentController _cc;
    #endregion

    #region methods

    #region unity lifecycle
    private void Awake()
    {
        _mainCamera = Camera.main;
        // Awake runs before OnEnable, so _sp and the threshold are ready when the first OnEnable
        // reads them.
        _sp = Toolbox.Instance.statePersister;
        _wordPointsToHint = _sp.LeavesToHint;
    }

    private void Start()
    {
        // StartAnimating does nothing while AnimationState is null, so repeating the OnEnable
        // check here gives the loop a second chance once the object has started.
        if (_sp.AllLeaves >= _sp.LeavesToHint)
        {
            StartAnimating();
        }
    }

    void OnEnable()
    {
        // Refreshing before subscribing keeps the label right even if the count changed while
        // disabled, when no event was received.
        UpdateKolvoText();
        StatePersister.onLeavesNumberUpdated += UpdateKolvoText;

        if (_sp.AllLeaves >= _wordPointsToHint)
        {
            StartAnimating();
        }
    }
    void OnDisable()
    {
        // The event is static, so without this the delegate would keep calling into this object
        // after it is disabled.
        StatePersister.onLeavesNumberUpdated -= UpdateKolvoText;
    }
    #endregion

    public void AnimateOneTime()
    {
        _spineAnim.AnimationState.SetAnimation(0, "animation", false);
    }

    public void StartAnimating()
    {
        if (_spineAnim != null && _spineAnim.AnimationState != null)
        {
            _spineAnim.AnimationState.SetAnimation(0, "animation", true);
        }
    }

    public void StopAnimating() 
    {
        if (_spineAnim != null && _spineAnim.AnimationState != null)
        {
            // An empty animation with zero mix duration clears track 0 at once.
            _spineAnim.AnimationState.SetEmptyAnimation(0, 0);
        }
    }

    public void CatchLeaf()
    {
        Toolbox.Instance.facebookManager.RegisterEventBonusPotGotBonus();
        Toolbox.Instance.soundManager.PlayLeafStopSound();
        _sp.AllLeaves++;
        UpdateKolvoText();
        if (_sp.AllLeaves >= _wordPointsToHint)
        {
            StartAnimating();
            // Equality shows the popup only on the exact leaf that fills the pot, and the
            // persisted tutorial flag limits it to the first time ever. Example: threshold 10, a
            // count going 9 to 10 shows it; 10 to 11 does not.
            if (_sp.AllLeaves == _wordPointsToHint && !_sp.TutorialFirstRewardPotFull)
            {
                _sp.TutorialFirstRewardPotFull = true;
                ShowPopupBonusReady();
            }
        }
        else
        {
            // Below the threshold each leaf gives a single play instead of a loop.
            AnimateOneTime();
        }
    }

    public void UpdateKolvoText()
    {
        // Example: 7 leaves with threshold 10 shows "7/10"; the count can pass the threshold, such
        // as "23/10".
        _kolvoText.text = _sp.AllLeaves + "/" + _wordPointsToHint;
    }

    public void PotButtonPressed()
    {
        // Presses outside the Level game state are ignored.
        if (_sp.gameState != (WWConstants.GameState.Level)) return;

        ShowPopupBonusNotReady();
    }

    public void ConvertHints()
    {
        // Integer division counts whole hints only. Example: 23 leaves with threshold 10 gives 2
        // hints, removes 20 leaves and leaves 3.
        int numberOfItems = _sp.AllLeaves / _wordPointsToHint; 
        
        Toolbox.Instance.facebookManager.RegisterEventBonusPotGotHints(numberOfItems);

        _sp.AllLeaves -= _wordPointsToHint * numberOfItems;       
        _sp.AddHint(numberOfItems);
        UpdateKolvoText();
        AnimateOneTime();
        // The hints are added to state at once; the hints button's shown count catches up one by
        // one as each potion lands in PotionCatchedByHintsButton.
        FlyPotionToHints(transform.position, numberOfItems);
    }

    private void FlyPotionToHints(Vector3 startPoint, int numberOfPotions = 1)
    {
        for (int i = 0; i < numberOfPotions; i++)
        {
            // Staggers launches by 0.2 s per potion: 0, 0.2, 0.4 s and so on.
            float waitTime = (i / 10f)*2f;
            GameObject potion = Instantiate(_potionPrefab, Camera.main.ScreenToWorldPoint(startPoint), Quaternion.identity);
            potion.transform.SetParent(transform, false);
            // Sideways offset falls in -100 to 100; with the default height 600 the vertical
            // offset falls in 540 to 660, both used as a move relative to the spawn point.
            float waveX = Random.Range(0f,200f) - 100f;
            float heighY = _potionFlyHeight + Random.Range(0f, _potionFlyHeight*0.2f) - _potionFlyHeight * 0.1f;
            Vector3 targetPoint = new Vector3 (waveX, heighY, 0);
            // The integer Range with an exclusive top returns 0 or 1, so each color is equally
            // likely.
            if (Random.Range(0, 2) == 0)
            {
                potion.GetComponent<Animator>().SetTrigger("ColorBlue");
            } else
            {
                potion.GetComponent<Animator>().SetTrigger("ColorGreen");
            }
            // Lifetime covers delay, both flight phases and 0.1 s more, so the potion is removed
            // just after landing. Example with defaults: the third potion gets 0.7 + 0.5 + 0.1 +
            // 0.4 = 1.7 s.
            potion.GetComponent<RemoveObject>().removeTime = _potionFlyUpTime + _potionFlyDownTime + 0.1f + waitTime;
            potion.GetComponent<RemoveObject>().StartRemoveTimer();
            // SetRelative turns targetPoint into an offset, and OnStart fires after the delay so
            // each launch sound matches its potion.
            potion.transform.DOMove(targetPoint, _potionFlyUpTime).SetRelative(true).SetDelay(waitTime).SetEase(Ease.InOutExpo)
                .OnStart(PlayPotionStartSound).OnComplete(() => FlyPotionToHintsPhase2(potion));
        }
    }

    private void FlyPotionToHintsPhase2(GameObject potion)
    {
        // The second phase aims at the hints container's position as read when the first phase
        // ends.
        potion.transform.DOMove(_hintsButtonContainer.position, _potionFlyDownTime).SetEase(Ease.OutQuad).OnComplete(PotionCatchedByHintsButton);
    }

    private void PlayPotionStartSound()
    {
        Toolbox.Instance.soundManager.PlayPotionDropStartSound();

    }

    private void PotionCatchedByHintsButton()
    {
        AnimateHintsButtonBulb();
        // Each landing adds one, so n potions add n to the shown count.
        _hintsButtonContainer.GetComponent<HintsButtonManagerUI>().CurrentKolvo++;
    }

    private void AnimateHintsButtonBulb()
    {
        Toolbox.Instance.soundManager.PlayPotionDropSound();
        if (_hintsButtonSpr != null)
        {
            // Killing a running pulse first keeps quick successive landings from stacking scale
            // tweens; each landing restarts the 0.1 s pulse to 1.1x.
            if (DOTween.IsTweening("BulbButton"))
            {
                DOTween.Kill("BulbButton");
            }

            DOTween.Sequence()
                                    .SetId("BulbButton") // Sets an id which can be used with DOTween.Complete/Pause/Play/etc
                                    .Append(_hintsButtonSpr.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.05f))
                                    .Append(_hintsButtonSpr.DOScale(Vector3.one, 0.05f));
        }        
    }

    private void ShowPopupBonusNotReady()
    {
        Toolbox.Instance.popupManager.ShowPotPopup(this, _btnManager);
    }

    private void ShowPopupBonusReady()
    {
        // Portrait screens (aspect below 1) point the bubble down and wider ones point it
        // left-down; both place it 2 units above this transform with a cross in place of dots.
        if (_mainCamera.aspect < 1f)
        {
            _cc = Toolbox.Instance.tutorialManager.ShowComment(new Vector3(0f, 2f, 0f), new string[] { ScriptLocalization.BonusReady.ToUpper() }, TutorialManager.CommentDirection.Down, TutorialManager.CommentParent.World, transform);
            _cc.Dots = CommentController.DotsState.Cross;
        } else
        {
            _cc = Toolbox.Instance.tutorialManager.ShowComment(new Vector3(0f, 2f, 0f), new string[] { ScriptLocalization.BonusReady.ToUpper() }, TutorialManager.CommentDirection.LeftDown, TutorialManager.CommentParent.World, transform);
            _cc.Dots = CommentController.DotsState.Cross;
        }
    }

    #endregion
}
