/*
 * Runs the bottom row of four buttons. It lays the buttons and dividers out across the camera
 * width and keeps the daily puzzle, bag and video ad countdowns in step with TimeManager. It also
 * animates hint potions flying into the hints button. OnEnable subscribes to time, hints,
 * language, popup and fullscreen ad events and registers this instance with the popup manager, and
 * OnDisable undoes each of these. Cooldowns live under TimeManager keys, and UpdateButtonsTimers
 * reads them back into the ButtonTimerController children.
 */
using UnityEngine;
using HM;
using EasyButtons;
using DG.Tweening;
using Spine.Unity;
using UnityEngine.SceneManagement;

public class DownUIBlockController : MonoBehaviour
{
    [Header("Options")]
    public string mainSceneName = "MainScene";

    [Header("Positioning")]
    public float koefWidthPortarit = 0.95f;
    public float koefWidthLandscaape = 0.95f;

    public Canvas mainCanvas;
    public RotationManager rotationManager;

    [Header("Children")]
    public GameObject bonusPuzzleButton;
    public GameObject bagButton;
    public GameObject videoADButton;
    public GameObject videoAdButtonSign;
    public SkeletonAnimation videoSAnim;
    public GameObject buyHintsButton;

    public GameObject leftDevider;
    public GameObject middleDevider;
    public GameObject rightDevider;

    public ButtonTimerController bonusPuzzleButtonTimer;
    public ButtonTimerController bagButtonTimer;
    public ButtonTimerController videoADButtonTimer;


    [Header("Potion")]
    public float potionFlyUpTime = 0.5f;
    public float potionFlyDownTime = 0.5f;
    public float potionFlyHeight = 5;
    public Ease potionEaseTypeUp = Ease.OutSine;
    public Ease potionEaseTypeDown = Ease.InSine;

    public GameObject potionPrefab;

    public GameObject potionPrefabUI;

    public GameObject sprToScale;

    /// <summary>
    /// Distance between the bonus and bag buttons as placed in the scene. It is read in Awake,
    /// before any repositioning moves them, and landscape layout spaces every button by it.
    /// </summary>
    private float standartGap;
    /// <summary>
    /// Set when the bag is opened before notification permission was asked.
    /// AskForNotificationsIfNeeded consumes it after a potion flight.
    /// </summary>
    bool _needToShowAskNotifyPopup;

    StatePersister _sp;

    /// <summary>
    /// Press debounce checked by all three timed buttons. The daily and bag handlers set it;
    /// UpdateButtonsTimers and the ad result callback clear it.
    /// </summary>
    bool _buttonJustPressed;

    private void Awake()
    {
        standartGap = Mathf.Abs(bonusPuzzleButton.transform.localPosition.x - bagButton.transform.localPosition.x);
    }

    void Start()
    {
        // UpdateButtonsTimers also assigns _sp when needed, because OnEnable subscribes to events
        // before Start runs.
        _sp = Toolbox.Instance.statePersister;

        UpdateButtonsTimers();
        UpdateHintsButtonNumber();

        RepositionNow();

        CheckIfReturnedFromSolvedDailyPuzzle();
    }

    void OnEnable()
    {
        // The guard keeps a second repeat from stacking while one is scheduled. OnDisable cancels
        // it by name.
        if (!IsInvoking("UpdateVideoADButtonSign"))
        {
            InvokeRepeating("UpdateVideoADButtonSign", 0.5f, 0.5f);
        }

        TimeManager.OnTimeManagerUpdated += TimeManagerUpdated;
        StatePersister.onUpdateHintsButtonNumber += UpdateHintsButtonNumber;
        StatePersister.onLanguageChanged += UpdateButtonsTimers;
        StatePersister.onSpecialScreenClosed += UpdateButtonsTimers;
        PopupManager.OnNewHintsScreenClosed += UpdateButtonsTimers;
        PopupManager.OnDailyQuestRewardScreenClosed += UpdateButtonsTimers;

        // OnDisable clears this reference only while Toolbox still exists.
        Toolbox.Instance.popupManager.downUIBlockController = this;

        AdsManager.OnFullscreenStarted += OnADPlaceStarted;
        AdsManager.OnFullscreenFinished += OnAdPlaceFinished;

        // Runs last. It may deactivate this object on the start scene, which calls OnDisable and
        // reverses the subscriptions above.
        CheckTutorialState();
    }

    void OnDisable()
    {
        CancelInvoke("UpdateVideoADButtonSign");
        TimeManager.OnTimeManagerUpdated -= TimeManagerUpdated;
        StatePersister.onUpdateHintsButtonNumber -= UpdateHintsButtonNumber;
        StatePersister.onLanguageChanged -= UpdateButtonsTimers;
        StatePersister.onSpecialScreenClosed -= UpdateButtonsTimers;
        PopupManager.OnNewHintsScreenClosed -= UpdateButtonsTimers;
        PopupManager.OnDailyQuestRewardScreenClosed -= UpdateButtonsTimers;

        if (Toolbox.Instance != null)
        {
            Toolbox.Instance.popupManager.downUIBlockController = null;
        }

        AdsManager.OnFullscreenStarted -= OnADPlaceStarted;
        AdsManager.OnFullscreenFinished -= OnAdPlaceFinished;
    }

    public void RepositionNow()
    {
        // Checks activeSelf, so a row hidden by CheckTutorialState is not laid out.
        if (!gameObject.activeSelf)
        {
            return;
        }
        if (Camera.main.aspect <= 1f)
        {
            PositionForPortrait();
        }
        else
        {
            PositionForLandscape();
        }
        
    }

    public void StartDailyPuzzle()
    {
        Toolbox.Instance.soundManager.PlayDailyGameMusic();
        _sp.playingDailyPuzzle = true; 
        Toolbox.Instance.sceneSwitcher.SwitchToMainScene(true);
    }

    public void UpdateHintsButtonNumber()
    {
        // Sets the displayed count to the stored total. Potion catches add to the displayed value
        // separately.
        buyHintsButton.GetComponent<ShopHintsButtonController>().CurrentKolvo = _sp.NumberOfHints;
        
    }

    public void TimeManagerUpdated(MonoBehaviour tm)
    {
        UpdateButtonsTimers();
    }

    public void FlyPotionToHints(Vector3 startPoint, int numberOfPotions = 3, bool useCanvas = false, int multiplier = 1)
    {
        // Each potion rises by a random offset, then flies to the hints button and adds multiplier
        // to the displayed count on arrival.
        for (int i = 0; i < numberOfPotions; i++)
        {
            // Starts are staggered by 0.2 s per potion: potion 0 at 0 s, potion 3 at 0.6 s.
            float delay = (i / 10f) * 2f;

            GameObject potion;

            Vector3 flyHeight;

            if (useCanvas)
            {
                potion = Instantiate(potionPrefabUI, startPoint, Quaternion.identity);
                potion.transform.SetParent(mainCanvas.transform, false);
                // Canvas potions use UI units: X within ±150 and a rise of potionFlyHeight × 20 ±
                // potionFlyHeight × 10. With height 5, that is 100 ± 50.
                flyHeight = new Vector3(Random.Range(-150f, 150f), potionFlyHeight * 20 + Random.Range(-potionFlyHeight * 100f * 0.1f, potionFlyHeight * 100f * 0.1f), 0f);
            } else
            {
                potion = Instantiate(potionPrefab, startPoint, Quaternion.identity);
                // World potions drift X within ±1.5 and rise potionFlyHeight ± 10 percent, so
                // height 5 gives 4.5 to 5.5.
                flyHeight = new Vector3(Random.Range(-1.5f, 1.5f), potionFlyHeight + Random.Range(-potionFlyHeight * 0.1f, potionFlyHeight * 0.1f), 0f);
            }

            // The integer Range excludes its upper bound, so this yields 0 or 1 with even odds.
            if (Random.Range(0, 2) == 0)
            {
                potion.GetComponent<Animator>().SetTrigger("ColorBlue");
            }
            else
            {
                potion.GetComponent<Animator>().SetTrigger("ColorGreen");
            }

            // Lifetime covers the delay, both legs and 0.1 s more. With delay 0.4 and legs of 0.5
            // each, it is 1.5 s.
            potion.GetComponent<RemoveObject>().removeTime = potionFlyUpTime + potionFlyDownTime + 0.1f + delay;
            potion.GetComponent<RemoveObject>().StartRemoveTimer();

            // SetRelative makes flyHeight an offset from the start point, and OnComplete starts
            // the second leg toward the hints button.
            potion.transform.DOMove(flyHeight, potionFlyUpTime).SetRelative().SetDelay(delay).SetEase(Ease.OutCirc).OnStart(PlayPotionStartSound).OnComplete(() => { FlyPotionToHintsPhase2(potion, useCanvas, multiplier); });


            // Scheduled once per potion, each after both leg times with no stagger. Only the first
            // run finds the flag set, because it clears it.
            Invoke("AskForNotificationsIfNeeded", potionFlyUpTime + potionFlyDownTime);
        }
    }

    public void DisableButtons()
    {
        // Only the ButtonReaction components are toggled; the buttons stay visible.
        bonusPuzzleButton.GetComponent<ButtonReaction>().enabled = false;
        bagButton.GetComponent<ButtonReaction>().enabled = false;
        buyHintsButton.GetComponent<ButtonReaction>().enabled = false;
        videoADButton.GetComponent<ButtonReaction>().enabled = false;
    }

    public void EnableButtons()
    {
        bonusPuzzleButton.GetComponent<ButtonReaction>().enabled = true;
        bagButton.GetComponent<ButtonReaction>().enabled = true;
        buyHintsButton.GetComponent<ButtonReaction>().enabled = true;
        videoADButton.GetComponent<ButtonReaction>().enabled = true;
    }

    public void CheckVideosTimer()
    {
        // The number of videos allowed per period equals the length of VideoADHints.
        int numberOfPeriods = _sp.VideoADHints.Length;

        // With the allowance used up, the remaining time on the VideoADTimer key decides the
        // outcome. More than 1 s starts the countdown; otherwise the count resets so videos are
        // allowed again. For example, allowance 3, count 3 and 120 s left start a 120 s timer.
        if (_sp.VideoAdsDailyNumber >= numberOfPeriods)
        {
            int time = HMSingleton<TimeManager>.Instance.FireTimeWithTimeInterval(_sp.VideoAdsPeriodTime, "VideoADTimer");

            if (time > 1)
            {
                videoADButtonTimer.StartTimerWithTime(time);
            }
            else
            {
                if (_sp.VideoAdsDailyNumber >= numberOfPeriods)
                {
                    _sp.VideoAdsDailyNumber = 0;
                }
            }
        }
        else
        {
            // Videos are still allowed, so no countdown is shown.
            videoADButtonTimer.StopTimerWithNotify(false, true);
        }
        
    }

    /// <summary>
    /// These helpers start potions at a button's world position, or at the origin in the center
    /// variant. Only the center variant can use the canvas prefab and a multiplier.
    /// </summary>
    public void FlyPotionsFromVideo(int numberOfHints)
    {
        FlyPotionToHints(videoADButton.transform.position, numberOfHints, false, 1);
    }

    public void FlyPotionsFromDaily(int numberOfHints)
    {
        FlyPotionToHints(bonusPuzzleButton.transform.position, numberOfHints, false, 1);
    }

    public void FlyPotionsFromCenter(int numberOfHints, bool useCanvas = false, int multiplier = 1)
    {
        FlyPotionToHints(Vector3.zero, numberOfHints, useCanvas, multiplier);
    }

    public void FlyPotionsFromBag(int numberOfHints)
    {
        FlyPotionToHints(bagButton.transform.position, numberOfHints, false, 1);
    }

    void OnADPlaceStarted()
    {
        // Paired with OnAdPlaceFinished to pause and resume the start music around fullscreen ads.
        Toolbox.Instance.soundManager.PauseStartMusic();
        MyDebug.Log("Down: VIDEO STARTED");
    }

    void OnAdPlaceFinished()
    {
        Toolbox.Instance.soundManager.ResumeStartMusic();
        MyDebug.Log("Down: VIDEO ENDED");
    }

    private void OnAdVideoFinished(string id, bool videoViewed)
    {
        // Cleared before the viewed check, so an unwatched video also leaves the debounce clear.
        _buttonJustPressed = false;

        if (!videoViewed)
        {
            return;
        }
        int timeElapsed = HMSingleton<TimeManager>.Instance.ElapsedTimeForKey("VideoADTimer");

        MyDebug.Log("DOWN: Video # " + _sp.VideoAdsDailyNumber + " time from first " + timeElapsed);

        // A view made more than one period after the stamp starts a new period at count 1;
        // otherwise the count grows. For example, a 3600 s period with 4000 s elapsed resets both
        // the stamp and the count.
        if (timeElapsed > _sp.VideoAdsPeriodTime)
        {
            HMSingleton<TimeManager>.Instance.ResetTimeStampForKey("VideoADTimer");
            _sp.VideoAdsDailyNumber = 1;
        }
        else
        {
            _sp.VideoAdsDailyNumber++;
        }

        // Rechecking after counting starts the cooldown as soon as the allowance is reached.
        CheckVideosTimer();

        MyDebug.Log("DOWN: Video # " + _sp.VideoAdsDailyNumber + " time from first " + timeElapsed);

        Toolbox.Instance.facebookManager.RegisterEventVideoAD();

        // Passes false here; VideoADButtonPressed passes true and the remaining seconds when the
        // allowance is already used.
        Toolbox.Instance.popupManager.ShowAfterVideoHintsPopup(false);
    }

    void CheckIfReturnedFromSolvedDailyPuzzle()
    {
        if(_sp.dailyLevelJustSolved)
        {
            // Cleared before the popup so it shows once per solved daily puzzle.
            _sp.dailyLevelJustSolved = false;
            
            Toolbox.Instance.popupManager.ShowDailyPuzzlePopup(false);
        }
    }

    #region Positioning
    void PositionForPortrait()
    {
        middleDevider.SetActive(true);

        // An orthographic camera shows 2 × size × aspect world units across. For example, size 5,
        // aspect 0.5 and koef 0.95 give 4.75.
        float width = Camera.main.orthographicSize * 2f * Camera.main.aspect * koefWidthPortarit;
        
        // Four equal slots: buttons at ±0.125 and ±0.375 of the width, dividers at ±0.25, and the
        // middle divider left where it is. With width 4.75 the outer buttons sit at ±1.78.
        bonusPuzzleButton.transform.localPosition = new Vector3(-0.375f * width, bonusPuzzleButton.transform.localPosition.y, bonusPuzzleButton.transform.localPosition.z);
        bagButton.transform.localPosition = new Vector3(-0.125f * width, bagButton.transform.localPosition.y, bagButton.transform.localPosition.z);
        videoADButton.transform.localPosition = new Vector3(0.125f * width, videoADButton.transform.localPosition.y, videoADButton.transform.localPosition.z);
        buyHintsButton.transform.localPosition = new Vector3(0.375f * width, buyHintsButton.transform.localPosition.y, buyHintsButton.transform.localPosition.z);

        leftDevider.transform.localPosition = new Vector3(-0.25f * width, leftDevider.transform.localPosition.y, leftDevider.transform.localPosition.z);
        rightDevider.transform.localPosition = new Vector3(0.25f * width, rightDevider.transform.localPosition.y, rightDevider.transform.localPosition.z);
    }

    void PositionForLandscape()
    {
        // Landscape hides the middle divider and spaces the buttons from each edge by standartGap
        // instead of spreading them over the width.
        middleDevider.SetActive(false);

        float width = Camera.main.orthographicSize * 2f * Camera.main.aspect * koefWidthLandscaape;

        // Outer buttons sit half a gap in from each edge, and inner ones one gap further in. For
        // width 16 and gap 2: bonus -7, bag -5, video 5, hints 7.
        bonusPuzzleButton.transform.localPosition = new Vector3(-width / 2f + standartGap / 2f, 
                                                                bonusPuzzleButton.transform.localPosition.y, 
                                                                bonusPuzzleButton.transform.localPosition.z);

        bagButton.transform.localPosition = new Vector3(bonusPuzzleButton.transform.localPosition.x + standartGap, 
                                                        bagButton.transform.localPosition.y, 
                                                        bagButton.transform.localPosition.z);

        // Placed before the video button, whose X is derived from this one; the bag button
        // likewise follows the bonus button.
        buyHintsButton.transform.localPosition = new Vector3(width / 2f - standartGap / 2f, 
                                                            buyHintsButton.transform.localPosition.y, 
                                                            buyHintsButton.transform.localPosition.z);

        videoADButton.transform.localPosition = new Vector3(buyHintsButton.transform.localPosition.x - standartGap, 
                                                            videoADButton.transform.localPosition.y, 
                                                            videoADButton.transform.localPosition.z);

        // Dividers fall halfway between each outer and inner pair, at -6 and 6 in the same
        // example.
        leftDevider.transform.localPosition = new Vector3(bonusPuzzleButton.transform.localPosition.x + standartGap / 2f, 
                                                            leftDevider.transform.localPosition.y, 
                                                            leftDevider.transform.localPosition.z);
        rightDevider.transform.localPosition = new Vector3(buyHintsButton.transform.localPosition.x - standartGap / 2f, rightDevider.transform.localPosition.y, rightDevider.transform.localPosition.z);
    }
    #endregion

    void UpdateVideoADButtonSign()
    {
        if (videoAdButtonSign == null)
        {
            return;
        }

        

        // Polled every 0.5 s from OnEnable. The sign shows while no rewarded ad is available.
        bool videoLoaded = HMSingleton<AdsManager>.Instance.IsRewardedAdAvailable();

        

        videoAdButtonSign.SetActive(!videoLoaded);

        if(videoSAnim != null)
        { 
            if (!videoLoaded)
            {
                // With no ad the track is cleared. With an ad and no countdown, the timer's
                // animation starts only if it is not already playing, so the loop is not restarted
                // on every poll.
                videoSAnim.state.SetEmptyAnimation(0, 0f);
            } else 
                if (videoADButtonTimer.TimeLeft <= 0 && videoSAnim.AnimationName != videoADButtonTimer.animName)
                {
                    videoSAnim.state.SetAnimation(0, videoADButtonTimer.animName, true);
                }
        }
    }

    public void UpdateButtonsTimers()
    {
       

        // Returns early while inactive and leaves the debounce unchanged.
        if (!gameObject.activeSelf)
        {
            return;
        }
        // Each refresh makes the timed buttons pressable again.
        _buttonJustPressed = false;

        if (_sp == null)
        {
            _sp = Toolbox.Instance.statePersister;    
        }
        
        TimeManager tm = HMSingleton<TimeManager>.Instance;

        if (tm != null)
        {
            // The result is used as seconds remaining: zero or less stops the countdown, and any
            // positive value restarts it with that value.
            int time = tm.FireTimeWithTimeInterval(_sp.BagAvailTime, "BagTimerTimer");

            if (time <= 0)
            {
                bagButtonTimer.StopTimerWithNotify(false, true); 
            }
            else
            {
                bagButtonTimer.StartTimerWithTime(time);
            }
            
            // The key is prefixed with the language string, so each language keeps its own daily
            // cooldown.
            int timeDaily = HMSingleton<TimeManager>.Instance.FireTimeWithTimeInterval(_sp.DailyPuzzlePeriodTime, _sp.LanguageStr + "DailyTimerTimer");

            if (timeDaily <= 0)
            {
                bonusPuzzleButtonTimer.StopTimerWithNotify(false, true); 
            }
            else
            {
                bonusPuzzleButtonTimer.StartTimerWithTime(timeDaily);
            }
            
            CheckVideosTimer();
        }
    }

    void OnApplicationFocus(bool hasFocus)
    {
        // This refreshes on gaining focus.
        // OnApplicationPause covers resuming.
        if (hasFocus)
        {
            UpdateButtonsTimers();
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Also refreshes when resuming from pause, so the countdowns reflect the time spent
        // paused.
        if (!pauseStatus)
        {
            UpdateButtonsTimers();
        }
    }

    void FlyPotionToHintsPhase2(GameObject potion, bool useCanvas = false, int multiplier = 1)
    {
        if (useCanvas)
        {
            // The canvas-parented potion is moved in screen coordinates, so the button's world
            // position is converted first.
            potion.transform.DOMove(Camera.main.WorldToScreenPoint(buyHintsButton.transform.position), potionFlyDownTime).SetEase(potionEaseTypeDown).OnComplete(() =>
            {
                PotionCatchedByHintsButton(multiplier);
            });
        } else
        {
            potion.transform.DOMove(buyHintsButton.transform.position, potionFlyDownTime).SetEase(potionEaseTypeDown).OnComplete(() =>
            {
                PotionCatchedByHintsButton(multiplier);
            });
        }
        
        
    }

    void PlayPotionStartSound()
    {
        Toolbox.Instance.soundManager.PlayPotionDropStartSound();
    }

    void PotionCatchedByHintsButton(int multiplier = 1)
    {
        AnimateHintsButtonBulb();
        // Three potions with multiplier 2 add 6 to the displayed count.
        buyHintsButton.GetComponent<ShopHintsButtonController>().CurrentKolvo += multiplier;
    }

    void AnimateHintsButtonBulb()
    {
        Toolbox.Instance.soundManager.PlayPotionDropSound();

        if (sprToScale != null)
        {
            // Killing the previous tween by id lets rapid catches restart the pulse instead of
            // stacking scales. Each pulse goes to 1.1 and back to 1 over 0.1 s.
            if (DOTween.IsTweening("BulbButton"))
            {
                DOTween.Kill("BulbButton");
            }

            Sequence seq = DOTween.Sequence().SetId("BulbButton");
            seq.Append(sprToScale.transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.05f));
            seq.Append(sprToScale.transform.DOScale(Vector3.one, 0.05f));
        }
    }

    void AskForNotificationsIfNeeded()
    {
        if (_needToShowAskNotifyPopup)
        {
            _needToShowAskNotifyPopup = false;
            // Queues the permission popup, then asks the queue to show its next item.
            Toolbox.Instance.popupManager.ShowAskNotificationPermissionPopupWhenPossible();
            Toolbox.Instance.popupManager.ShowNextPopupFromQueue();
        }
    }

    void CheckTutorialState()
    {
        // Before the whole tutorial is finished, the row is hidden on the start scene only.
        if (!Toolbox.Instance.statePersister.TutorialFinishedAll)
        {
            if (SceneManager.GetActiveScene().name == "StartScene")
            {
                gameObject.SetActive(false);
            }
        }
    }

    #region Listeners

    public void BonusPuzzleButtonPressed()
    {
        // Ignored while settings are open, while a press is already pending, or during the bag or
        // roulette tutorial. It is also ignored until the tutorial is finished.
        if (_sp.gameState == WWConstants.GameState.SettingsScreen 
            || _buttonJustPressed 
            || Toolbox.Instance.tutorialManager.ShowingBagTutorial 
            || Toolbox.Instance.tutorialManager.ShowingRouletteTutorial)
        {
            return;
        }
        if(!_sp.TutorialFinishedAll)
        {
            return;
        }

        Toolbox.Instance.facebookManager.RegisterEventButtonDailyPressed();

        // Set only after every guard passes, so rejected presses leave it clear.
        _buttonJustPressed = true;

        // A running cooldown opens the popup in its waiting form; otherwise the daily puzzle
        // starts at once.
        if (bonusPuzzleButtonTimer.TimeLeft > 0)
        {
            Toolbox.Instance.popupManager.ShowDailyPuzzlePopup(true);
        } else
        {
            this.StartDailyPuzzle();
        }
    }

    public void BagButtonPressed()
    {
        // Unlike the other buttons, the bag still responds during the bag tutorial, which this
        // press completes.
        if (_sp.gameState == WWConstants.GameState.SettingsScreen || _buttonJustPressed || Toolbox.Instance.tutorialManager.ShowingRouletteTutorial)
        {
            return;
        }

        if (!_sp.TutorialFinishedAll)
        {
            return;
        }

        Toolbox.Instance.facebookManager.RegisterEventButtonBagPressed();

        _buttonJustPressed = true;

        if (bagButtonTimer.TimeLeft <= 0)
        {
            // Starting the local countdown and resetting the BagTimerTimer stamp together lets
            // UpdateButtonsTimers recompute the same remaining time later.
            bagButtonTimer.StartTimerWithTime(_sp.BagAvailTime);
            HMSingleton<TimeManager>.Instance.ResetTimeStampForKey("BagTimerTimer");

            if (!_sp.NotificationPermissionsAsked)
            {
                _needToShowAskNotifyPopup = true;
            }

            Toolbox.Instance.tutorialManager.CheckIfNeedToFinishBagTutorial();

            if (!_sp.TutorialBagPassed)
            {
                _sp.TutorialBagPassed = true;
            }


            Toolbox.Instance.popupManager.ShowBagHintsPopup();

            if (Toolbox.Instance.tutorialManager.ShowingBagTutorial)
            {
                Toolbox.Instance.tutorialManager.ShowingBagTutorial = false;
            }
        }
        else
        {
            // The cast truncates the remaining seconds shown in the popup.
            Toolbox.Instance.popupManager.ShowNotAvailablePopupBag((int)bagButtonTimer.TimeLeft);
        }
    }

    public void VideoADButtonPressed()
    {
        if (_sp.gameState == WWConstants.GameState.SettingsScreen 
            || _buttonJustPressed 
            || Toolbox.Instance.tutorialManager.ShowingBagTutorial 
            || Toolbox.Instance.tutorialManager.ShowingRouletteTutorial)
        {
            return;
        }

        // dontShowVideo blocks this button in addition to the shared guards.
        if (!_sp.TutorialFinishedAll || _sp.dontShowVideo)
        {
            return;
        }

        Toolbox.Instance.facebookManager.RegisterEventButtonVideoPressed();

        int maxVideosNumber = _sp.VideoADHints.Length;

        // Under the allowance an ad starts if one is loaded, and its result arrives in
        // OnAdVideoFinished.
        if (_sp.VideoAdsDailyNumber < maxVideosNumber)
        {
            if (HMSingleton<AdsManager>.Instance.IsRewardedAdAvailable())
            {
                HMSingleton<AdsManager>.Instance.StartRewardedAd(OnAdVideoFinished);
            }
            else
            {
                Toolbox.Instance.popupManager.ShowNotAvailablePopupVideoNoInternet();
            }
        }
        else
        {
            // At the allowance, the popup shows the truncated remaining cooldown instead.
            Toolbox.Instance.popupManager.ShowAfterVideoHintsPopup(true, (int)videoADButtonTimer.TimeLeft);
        }
    }

    public void BonusPuzzleButtonTimerFinished()
    {
        
    }

    public void BagButtonTimerFinished()
    {
        
    }

    public void VideoADButtonTimerFinished()
    {
        // When the countdown ends, CheckVideosTimer resets the count if no real time is left.
        CheckVideosTimer();
    }
    #endregion
}
