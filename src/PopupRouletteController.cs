/*
 * Runs a horizontal roulette strip in which each slot carries an ElementController whose hints
 * value is the prize: positive for hints, zero for nothing, negative for extra spins.
 * SpinButtonPressed spends a spin and sets a speed. Update then slides every slot left, decays the
 * speed, wraps slots that cross the left edge to the right end and, once slow, springs slots
 * passing the centre. Below the stop threshold Justify aligns the strip. SpinEnded then reads the
 * centred slot, pays the prize through the state persister and popup manager, and either
 * re-enables the button or starts a countdown to new spins.
 */
using DG.Tweening;
using HM;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One roulette slot: it holds its prize in hints and springs its picture sideways when the
/// roulette controller kicks it.
/// </summary>
public class ElementController : MonoBehaviour
{
    [SerializeField]
    private Color _goodDropColor;
    [SerializeField]
    private Color _goodTextColor;
    [SerializeField]
    private Image _drop;
    [SerializeField]
    private Text _dropText;

    public Transform elementPic;
    public int hints;
    /// <summary>
    /// Guards SpringWithTime so a slot runs at most one spring tween at a time. It is cleared only
    /// when that tween completes.
    /// </summary>
    bool _tweening;

    /// <summary>
    /// Overwrites whatever hints the slot held with a fixed prize of two and recolours its label.
    /// SwitchToTutorialState uses it to seed winning slots.
    /// </summary>
    public void SwitchToGood()
    {
        hints = 2;

        _drop.color = _goodDropColor;
        _dropText.text = hints.ToString();
        _dropText.color = _goodTextColor;
    }

    /// <summary>
    /// Moves the picture to offset * side on local X over duration, then snaps it back and plays a
    /// tick. Calls made while a tween runs are dropped, so a slot kicked by Update on several
    /// frames springs once. Example: offset 40, side -1 moves it to x = -40.
    /// </summary>
    public void SpringWithTime(float duration, float offset, float side = 1)
    {
        if (!_tweening)
        { 
            _tweening = true;
            elementPic.DOLocalMoveX(offset * side, duration).OnComplete(ReturnToPosition);
        }
    }

    #region Private
    /// <summary>
    /// The return is an instant jump, not a tween, so each spring is a one-way move followed by a
    /// reset to rest.
    /// </summary>
    private void ReturnToPosition()
    {
        elementPic.localPosition = Vector3.zero;
        TweenEnd();
    }

    private void TweenEnd()
    {
        _tweening = false;
        HMSingleton<Toolbox>.Instance.soundManager.PlayRouletteTickSound();
    }
    #endregion
}

public class PopupRouletteController : MonoBehaviour
{
    public event System.Action onSpinEnded;
    public event System.Action onSpinStarted;
    public event System.Action onAppear;

    #region Private serialized fields
    /// <summary>
    /// Speeds are in UI units per second. Spinning stops below speedToStop, or twice that when a
    /// win is forced. Slots are kicked only below speedToStartKick. Drag sets how fast the speed
    /// decays.
    /// </summary>
    [Header("Roulette settings")]
    public float speedToStop = 1f;
    public float drag = 1f;
    /// <summary>
    /// Slot spacing. The centre point used for results is (count * elementWidth - elementWidth) /
    /// 2, so 5 slots of 380 put it at 760.
    /// </summary>
    public float elementWidth = 380;

    public float startSpeed = 10;
    public float timeToJustify = 0.5f;

    [Space]
    public float speedToStartKick = 1000f;
    public float maxRangeToKickElement = 50;
    public float maxRangeToMoveElement = 100f;
    public float kickSpeedFactor = 10;


    /// <summary>
    /// Slots are tracked only by anchoredPosition.x. After shuffling and wrapping, array order says
    /// nothing about on-screen order.
    /// </summary>
    public RectTransform[] rouletteElements;
    [Space]
    public Button spinButton;
    public GameObject spinText;
    public GameObject sandClock;
    public Text timerText;
    public GameObject closeButton;

    public Transform rouletteButton;
    public Transform container;
    public GameObject chipPrefab;

    [Space]
    public Text coin1text;
    public Text coin2text;
    public ElementController coin1controller;
    public ElementController coin2controller;

    [Space]
    public GameObject youHaveText;
    public GameObject youDontHaveText;
    #endregion
    /// <summary>
    /// _spining drives Update. _cantClose blocks the close button from the start of a spin until
    /// SpinEnded. _spinCurrentStep is the current speed.
    /// </summary>
    private bool _spining;
    private bool _cantClose;
    private float _spinCurrentStep;
    private float _borderOffset;

    /// <summary>
    /// Parallel to rouletteElements and filled in Start, so index i in Update kicks the controller
    /// of slot i.
    /// </summary>
    ElementController[] rouletteElementControllers;

    SoundManagerController _soundManager;
    int _spinResult;
    StatePersister _sp;

    /// <summary>
    /// Caches the state persister before Start, which reads it through several of its helpers.
    /// </summary>
    void Awake()
    {
        _sp = HMSingleton<Toolbox>.Instance.statePersister;
    }

    void Start()
    {
        HMSingleton<Toolbox>.Instance.facebookManager.RegisterEventButtonRouletteOpened();

        _borderOffset = rouletteElements.Length * elementWidth / 2 - elementWidth / 2;
        rouletteElementControllers = new ElementController[rouletteElements.Length];

        
        for (int i = 0; i < rouletteElements.Length; i++)
        {
            rouletteElementControllers[i] = rouletteElements[i].GetComponent<ElementController>();
        }

        _soundManager = HMSingleton<Toolbox>.Instance.soundManager;

        // In this tutorial step two empty slots become two-hint prizes. This runs before
        // PrepareCoinsSpinsNumbers gives the coin slots their negative values.
        if (Toolbox.Instance.tutorialManager.currentTutorialStep == WWConstants.TutorialStep.ShowRouletteTutorial_Phase2_PerformRoulette)
        {
            SwitchToTutorialState();
        }

        UpdateSpinsLeftText();
        RandomizeElementsPositions();
        PrepareCoinsSpinsNumbers();
        // The button is disabled first so that, with no spins left,
        // StartTimerIfNeededOrEnableButton sees a non-interactable button and starts the
        // countdown. With spins it re-enables the button.
        DisableSpinButton();
        StartTimerIfNeededOrEnableButton();
    }

    void OnEnable()
    {
        // The static event is removed again in OnDisable, so a disabled popup does not run the
        // chip animation.
        PopupManager.OnNewSpinsForRouletteScreenClosed += AnimateFlyingChips;
    }

    void OnDisable()
    {
        PopupManager.OnNewSpinsForRouletteScreenClosed -= AnimateFlyingChips;
    }

    void OnDestroy()
    {
        // Stops the repeating timer and any pending SpinEnded so they do not run on a destroyed
        // object.
        CancelInvoke();
    }

    void Update()
    {
        if (_spining)
        {
            // Distance moved this frame. For example, a speed of 600 at 0.02 s per frame shifts
            // every slot 12 units left.
            float stepFactor = _spinCurrentStep * Time.deltaTime;
            for (int i = 0; i < rouletteElements.Length; i++)
            {
                var el = rouletteElements[i];
                el.anchoredPosition -= new Vector2(stepFactor, 0);
                rouletteElements[i] = el;

                // Integer division on the count. With 5 slots of 380 this is 2 * 380 = 760, the
                // same centre point Justify aligns to.
                float offsetToDissapear = rouletteElements.Length / 2 * elementWidth;

                //kick elements starting from middle score
                if (_spinCurrentStep < speedToStartKick)
                {
                    // The kick window runs from maxRangeToKickElement / 2 left of that point to
                    // maxRangeToKickElement / 4 right of it. With 50 and 760 that is 735 to 772.5.
                    if (el.anchoredPosition.x > -maxRangeToKickElement / 2 + offsetToDissapear)
                    {
                        if (el.anchoredPosition.x < maxRangeToKickElement / 4 + offsetToDissapear)
                        {
                            // Spring distance grows linearly as the speed falls: the full
                            // maxRangeToMoveElement at speedToStop, zero at speedToStartKick.
                            // Example: stop 100, kick 1000, move 100, speed 550 gives 100 -
                            // 450/900*100 = 50. The duration 50/550 is about 0.09 s, so springs
                            // also slow down.
                            float sprongValue = maxRangeToMoveElement - (_spinCurrentStep - speedToStop) / (speedToStartKick - speedToStop) * maxRangeToMoveElement;
                            rouletteElementControllers[i].SpringWithTime(50f / _spinCurrentStep, sprongValue);
                        }
                    }
                }
            }

            // Forcing a win doubles the threshold, so the centred slot is checked while the strip
            // still moves.
            if (_spinCurrentStep < (_needToWin ? speedToStop * 2 : speedToStop))
            {
                if (_needToWin == false)
                {
                    _spining = false;

                    Justify();
                }
                else
                {
                    var element = GetClosestToCenterElement();
                    int resultValue = element.GetComponent<ElementController>().hints;

                    // Speed is held at speedToStop, which stays under the doubled threshold, so
                    // this check repeats every frame. The spin ends only when a slot with positive
                    // hints is nearest the centre; spin slots and empty slots never end a forced
                    // spin.
                    if (resultValue > 0)
                    {
                        _spining = false;
                        Justify();
                    }
                    else //to low speed increase it to cross
                    {
                        _spinCurrentStep = speedToStop;
                    }
                }
            }

            else
            {
                // Exponential decay: each frame keeps (1 - drag * deltaTime) of the speed, so drag
                // 1 at 0.02 s keeps 98%. The speed never reaches zero this way; the threshold
                // above ends the spin.
                _spinCurrentStep = Mathf.Lerp(_spinCurrentStep, 0, drag * Time.deltaTime);
            }
            // Runs after this frame's move, so any slot pushed below x = 0 is wrapped within the
            // same Update.
            CheckAndTransferElement();
        }
    }

    public void JustAppeared()
    {
        if (onAppear != null)
            onAppear();
    }

    #region Private
    /// <summary>
    /// Feeds the spin count and its word form into the localized text. It then shows the "have"
    /// variant, or the "don't have" variant for zero or fewer spins.
    /// </summary>
    private void UpdateSpinsLeftText()
    {
        int spins = _sp.NumberOfSpins;

        youHaveText.GetComponent<I2.Loc.LocalizationParamsManager>().SetParameterValue("FREESPINS", spins.ToString(), true);
        youHaveText.GetComponent<I2.Loc.LocalizationParamsManager>().SetParameterValue("SPIN", WWConstants.SpinsStringForNumber(spins), true);

        if (spins <= 0)
        {
            youDontHaveText.SetActive(true);
            youHaveText.SetActive(false);
        }
        else
        {
            youHaveText.SetActive(true);
            youDontHaveText.SetActive(false);
        }
    }

    private bool _needToWin;
    /// <summary>
    /// Ignored while a spin runs, so a second call cannot reset the speed. It sets _cantClose,
    /// which only SpinEnded clears.
    /// </summary>
    private void SpinNow(float speed, bool needToWin = false)
    {
        if (!_spining)
        {
            _spinCurrentStep = speed;
            _spining = true;
            _needToWin = needToWin;

            _cantClose = true;
        }
    }

    /// <summary>
    /// Makes the strip endless: a slot whose x dropped below 0 moves one elementWidth past the
    /// current rightmost slot. With slots at -5, 375, 755, 1135 and 1515 and a width of 380, the
    /// first goes to 1895. The tick plays at most once per call and only above speedToStartKick;
    /// below that, the springs play ticks.
    /// </summary>
    private void CheckAndTransferElement()
    {
        var snapped = false;

        for (int i = 0; i < rouletteElements.Length; i++)
        {
            if (rouletteElements[i].anchoredPosition.x < 0)
            {
                var el = rouletteElements[i];

                float max = rouletteElements[i].anchoredPosition.x;
                for (int j = 0; j < rouletteElements.Length; j++)
                {
                    if (rouletteElements[j].anchoredPosition.x > max)
                        max = rouletteElements[j].anchoredPosition.x;
                }

                var vpos = el.anchoredPosition;
                vpos.x = max + elementWidth;
                el.anchoredPosition = vpos;

                if (!snapped && _spinCurrentStep > speedToStartKick)
                {
                    _soundManager.PlayRouletteTickSound();
                    snapped = true;
                }
            }
        }
    }

    /// <summary>
    /// Shows the sand clock in place of the label. The countdown text stays hidden until
    /// StartTimerIfNeededOrEnableButton reveals it.
    /// </summary>
    private void DisableSpinButton()
    {
        spinButton.interactable = false;
        spinText.SetActive(false);
        sandClock.SetActive(true);
        timerText.gameObject.SetActive(false);
        
    }

    private void EnableSpinButton()
    {
        spinButton.interactable = true;
        spinText.SetActive(true);
        sandClock.SetActive(false);
        timerText.gameObject.SetActive(false);
    }

    /// <summary>
    /// With no spins, the countdown starts only if the button is already disabled, so callers
    /// disable it first. UpdateTimerString runs immediately and then once a second.
    /// </summary>
    private void StartTimerIfNeededOrEnableButton()
    {
        if (_sp.NumberOfSpins > 0)
        { 
            EnableSpinButton();
        }
        else if (!spinButton.interactable)
        {
            sandClock.SetActive(false);
            timerText.gameObject.SetActive(true);
            InvokeRepeating("UpdateTimerString", 0f, 1f);
        }
    }

    /// <summary>
    /// Scheduled by Justify. Counts the spin for missions, reads the centred slot and pays out.
    /// Negative hints add that many spins and open the tokens popup; zero or positive values open
    /// the hints popup with that value.
    /// </summary>
    private void SpinEnded()
    {
        _soundManager.PlayRouletteStopSound();

        _sp.MissionSpinsPerformedNumber++;
        Toolbox.Instance.missionsManager.CheckMissionsForCompletition(true);
        RectTransform element = GetClosestToCenterElement();

        _spinResult = element.GetComponent<ElementController>().hints;
        if (_spinResult < 0)
        {
            //show total number of new spins at popup
            int numberOfSpins = Mathf.Abs(_spinResult);
            // Kept for AnimateFlyingChips, which runs later, when the new-spins popup closes.
            _lastSpinsWon = numberOfSpins;
            MyDebug.Log("Roulette: " + numberOfSpins + " new spins");

            _sp.NumberOfSpins += numberOfSpins;
            UpdateSpinsLeftText();

            HMSingleton<Toolbox>.Instance.popupManager.ShowRouletteTokensPopup(numberOfSpins);
        }
        else if (_spinResult == 0)
        {
            //show good luck next time popup
            MyDebug.Log("Roulette: No win");
            HMSingleton<Toolbox>.Instance.popupManager.ShowRouletteHintsPopup(_spinResult);
        }
        else
        {
            MyDebug.Log("Roulette: Won " + _spinResult + " hints!");
            HMSingleton<Toolbox>.Instance.popupManager.ShowRouletteHintsPopup(_spinResult);
        }

        if (_sp.NumberOfSpins > 0)
        {
            EnableSpinButton();
        }
        else
        {
            //if there's no more spins, start timer
            StartTimerIfNeededOrEnableButton();
        }

        // Closing becomes possible only here, after the prize popup has been requested.
        _cantClose = false;
        if (onSpinEnded != null)
            onSpinEnded();
    }

    /// <summary>
    /// Does nothing while spinning. Otherwise every slot moves by the same relative offset so the
    /// nearest slot lands on the centre: with centre 760 and the nearest slot at 742, all shift by
    /// +18. The tween waits 0.2 s, and SpinEnded is scheduled timeToJustify after this call in both
    /// modes.
    /// </summary>
    private void Justify(bool quick = false)
    {
        if (_spining == false)
        {
            float closestPointToCenter;
            RectTransform element = GetCenterElement(out closestPointToCenter);

            MyDebug.Log("CenterElement: " + element.name);
            float offset = closestPointToCenter - element.anchoredPosition.x;

            for (int i = 0; i < rouletteElements.Length; i++)
            {
                if (quick == false)
                {
                    rouletteElements[i].DOLocalMoveX(offset, timeToJustify)
                        .SetRelative(true)
                        .SetEase(Ease.InOutCirc)
                        .SetDelay(0.2f);
                }

                else
                {
                    rouletteElements[i].DOLocalMoveX(offset, 0)
                        .SetRelative(true)
                        .SetEase(Ease.InOutCirc);
                }
            }
            Invoke("SpinEnded", timeToJustify);
        }
    }

    /// <summary>
    /// Finds the slot nearest the centre point and also returns that point. The strict less-than
    /// keeps the first slot found when two are equally near.
    /// </summary>
    private RectTransform GetCenterElement(out float closestPointToCenter)
    {
        var centerElement = rouletteElements[0];
        closestPointToCenter = rouletteElements.Length * elementWidth / 2 - elementWidth / 2;

        for (int i = 0; i < rouletteElements.Length; i++)
        {
            if (Mathf.Abs(rouletteElements[i].anchoredPosition.x - closestPointToCenter) < Mathf.Abs(centerElement.anchoredPosition.x - closestPointToCenter))
            {
                centerElement = rouletteElements[i];
            }
        }

        return centerElement;
    }

    /// <summary>
    /// The same search as GetCenterElement without the out value. It is used during a forced spin
    /// and again in SpinEnded.
    /// </summary>
    private RectTransform GetClosestToCenterElement()
    {
        //return element in the middle of the screen;
        var closestPointToCenter = rouletteElements.Length * elementWidth / 2 - elementWidth / 2;
        var closesetElement = rouletteElements[0];

        for (int i = 0; i < rouletteElements.Length; i++)
        {
            if (Mathf.Abs(rouletteElements[i].anchoredPosition.x - closestPointToCenter) < Mathf.Abs(closesetElement.anchoredPosition.x - closestPointToCenter))
            {
                closesetElement = rouletteElements[i];
            }
        }

        return closesetElement;
    }

    /// <summary>
    /// Polls the shared spins timer once a second. Under one second left, it stops polling, lets
    /// the state persister add any due spins, refreshes the text and enables the button.
    /// </summary>
    private void UpdateTimerString()
    {
        var secondsLeft = HMSingleton<TimeManager>.Instance.FireTimeWithTimeInterval(Toolbox.Instance.statePersister.RouletteTimeToAddSpins, "RouletteCanAddSpinsTimer");
        if (secondsLeft >= 1)
        {
            timerText.text = ConvertSecondsToString(secondsLeft);
        }
        else
        {
            this.CancelInvoke("UpdateTimerString");
            Toolbox.Instance.statePersister.CheckIfNeedToAddNewSpins();
            UpdateSpinsLeftText();
            EnableSpinButton();
        }
    }

    #region Animations
    public void DisappearAnimationComplete()
    {
        Toolbox.Instance.popupManager.PopupClosePressed();
    }

    private void ShowDisappearAnimation()
    {
        var anim = GetComponent<Animator>();
        if (anim != null)
            anim.SetTrigger("Disappear");
    }

    private int _lastSpinsWon;

    /// <summary>
    /// Handler for PopupManager's new-spins-screen-closed event. It uses the count from the last
    /// spin-winning SpinEnded; before any such win that count is 0 and no chip is launched.
    /// </summary>
    private void AnimateFlyingChips()
    {
        FlyChipToChips(container.position, _lastSpinsWon);
    }

    /// <summary>
    /// Creates one chip per spin, released 0.2 s apart (chip i waits i * 0.2 s). Each chip flies
    /// 0.5 s to a random nearby point, then 0.5 s to the roulette button. Its removal time is 0.5 +
    /// 0.5 + 0.1 + delay, so it outlives both flights by 0.1 s.
    /// </summary>
    private void FlyChipToChips(Vector3 startPoint, int numberOfSpins = 1)
    {
        var flightDuration = 0.5f;
        for (int i = 0; i < numberOfSpins; i++)
        {
            var delay = i / 10.0f * 2;

            var chip = Instantiate(chipPrefab, startPoint, Quaternion.identity);
            chip.transform.SetParent(GetComponent<RectTransform>(), false);
            // Parenting with worldPositionStays false can move the chip, so its world position is
            // set again here.
            chip.transform.position = startPoint;
            chip.GetComponent<RemoveObject>().removeTime = flightDuration + 0.5f + 0.1f + (delay);
            chip.GetComponent<RemoveObject>().StartRemoveTimer();

            chip.transform.DOMove(new Vector3(Random.Range(-200f, 100f), Random.Range(-100f, 100f)), flightDuration)
                .SetRelative()
                .SetDelay(delay)
                .SetEase(Ease.OutCirc)
                .OnStart(PlayPotionStartSound)
                .OnComplete(() => FlyChipToChipsPhase2(chip));
        }
    }

    private void PlayPotionStartSound()
    {
        Toolbox.Instance.soundManager.PlayPotionDropStartSound();
    }

    private void FlyChipToChipsPhase2(GameObject chip)
    {
        // The target sits 138 units left of and below the button, each axis scaled by this popup's
        // local scale.
        chip.transform.DOMove(rouletteButton.position + new Vector3(-138 * GetComponent<RectTransform>().localScale.x, -138 * GetComponent<RectTransform>().localScale.y), 0.5f)
                    .SetEase(Ease.InSine)
                    .OnComplete(ChipCatchedByRouletteButton);
    }

    private void ChipCatchedByRouletteButton()
    {
        Toolbox.Instance.soundManager.PlayPotionDropSound();
    }
    #endregion

    /// <summary>
    /// Turns the first two zero-hint slots, in array order, into two-hint prizes. With fewer empty
    /// slots, only those change.
    /// </summary>
    private void SwitchToTutorialState()
    {
        int changeToGood = 2;
        for (int i = 0; i < rouletteElementControllers.Length; i++)
        {
            if (rouletteElementControllers[i].hints == 0)
            {
                rouletteElementControllers[i].SwitchToGood();
                changeToGood -= 1;
                if (changeToGood <= 0)
                    break;
            }
        }
    }

    /// <summary>
    /// Makes ten random position swaps, skipping any pick of the same slot twice, so fewer swaps
    /// may happen. The positions stay a permutation of the original set, so spacing is kept.
    /// </summary>
    private void RandomizeElementsPositions()
    {
        for (int i = 0; i < 10; i++)
        {
            var el1 = rouletteElements[Random.Range(0, rouletteElements.Length)];
            var el2 = rouletteElements[Random.Range(0, rouletteElements.Length)];
            if (el1 != el2)
            {
                var pos = el1.anchoredPosition;
                el1.anchoredPosition = el2.anchoredPosition;
                el2.anchoredPosition = pos;
            }
        }
    }

    /// <summary>
    /// Coin slots store their spin reward as negative hints, which SpinEnded reads as spins won. A
    /// RouletteTokenSpins1 of 3 shows "+3" and stores -3.
    /// </summary>
    private void PrepareCoinsSpinsNumbers()
    {
        coin1text.text = "+" + _sp.RouletteTokenSpins1;
        coin2text.text = "+" + _sp.RouletteTokenSpins2;
        coin1controller.hints = -_sp.RouletteTokenSpins1;
        coin2controller.hints = -_sp.RouletteTokenSpins2;
    }

    //00:00:00
    private string ConvertSecondsToString(int seconds)
    {
        // Example: 3725 seconds is 1 hour, 1 minute and 5 seconds, shown as "1:01:05". Hours are
        // not padded.
        float totalSeconds = seconds;

        int hours = Mathf.FloorToInt(totalSeconds / 60.0f / 60.0f);

        int minutes = Mathf.FloorToInt((totalSeconds - hours * 60 * 60) / 60.0f);
        string minutesStr = minutes.ToString();
        if (minutesStr.Length < 2)
            minutesStr = "0" + minutesStr;

        int secs = Mathf.FloorToInt(totalSeconds - hours * 60 * 60 - minutes * 60);
        string secsStr = secs.ToString();
        if (secsStr.Length < 2)
            secsStr = "0" + secsStr;


        return hours.ToString() + ":" + minutesStr + ":" + secsStr;
    }
    #endregion

    #region OnClick
    /// <summary>
    /// Spends a spin before spinning. Until all tutorials are finished, each press resets the spins
    /// timer key. The very first spin forces a win. The start speed is startSpeed plus or minus
    /// 30%, so 10 gives 7 to 13.
    /// </summary>
    public void SpinButtonPressed()
    {
        HMSingleton<Toolbox>.Instance.facebookManager.RegisterEventButtonRouletteStartSpin();

        if (_sp.TutorialFinishedAll == false)
            HMSingleton<TimeManager>.Instance.ResetTimeStampForKey("RouletteCanAddSpinsTimer", 0);

        if (onSpinStarted != null)
            onSpinStarted();

        HMSingleton<Toolbox>.Instance.soundManager.PlayButtonSound();
        DisableSpinButton();

        _sp.NumberOfSpins -= 1;
        UpdateSpinsLeftText();

        bool newBonus = !_sp.FirstTimeRouletteShowed;
        if (newBonus == true)
            _sp.FirstTimeRouletteShowed = true;

        SpinNow(Random.Range(startSpeed - startSpeed * 0.3f,
            startSpeed + startSpeed * 0.3f),
            newBonus);
        HMSingleton<Toolbox>.Instance.soundManager.PlayRouletteStartSound();
    }

    /// <summary>
    /// Ignored during a spin. Otherwise the popup leaves through its disappear animation, whose
    /// completion tells the popup manager it closed.
    /// </summary>
    public void CloseButtonPressed()
    {
        if (_cantClose)
            return;

        HMSingleton<Toolbox>.Instance.soundManager.PlayButtonSound();
        ShowDisappearAnimation();
    }
    #endregion
}
