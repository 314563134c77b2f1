/*
 * Runs the missions screen: on enable each container is bound to the mission at the same index in
 * the manager's shown list, and the hints label is set from the persisted hint count. A claim
 * press marks the mission rewarded and opens a hints or tokens popup. When that popup closes, a
 * PopupManager event brings back the button index. The handler then flies potions or chips from
 * the container, moves that slot to its next mission and passes the new mission to the container.
 * The back button plays a disappear animation and destroys the screen 0.3 s later, and OnDestroy
 * reports the screen as closed.
 */
using DG.Tweening;
using ELBELIA;
using UnityEngine;
using UnityEngine.UI;

public class MissionsCanvasController : MonoBehaviour
{
    /// <summary>
    /// Index i here matches index i of _mm.currentShowingMissionsList, so that list needs at least
    /// as many entries as this array.
    /// </summary>
    [SerializeField] private MissionContainerController[] missionControllers;

    public GameObject potionPrefab;
    public GameObject chipPrefab;
    public GameObject hintToScale;
    public GameObject chipToScale;
    public Text bottlesText;

    private MissionsManager _mm;
    /// <summary>
    /// Starts at the persisted hint count and goes up by one as each potion lands, so the label
    /// counts up with the animation instead of jumping to the final value.
    /// </summary>
    private int _hintsOnHintsImage;

    #region Potion&Chip

    /// <summary>
    /// Chips use these timings too, and each flying object's removeTime is built from them.
    /// </summary>
    [Header("Potion&Chip")]
    public float potionFlyUpTime = 0.5f;

    public float potionFlyDownTime = 0.5f;
    public float potionFlyHeight = 5f;
    public Ease potionEaseTypeUp = Ease.OutSine;
    public Ease potionEaseTypeDown = Ease.InSine;

    #endregion

    private void OnDestroy()
    {
        // The closing is reported only while the parent object is still active.
        if (transform.parent.gameObject.activeSelf)
        {
            HMSingleton<Toolbox>.Instance.statePersister.SpecialScreenClosed();
        }
    }

    private void OnEnable()
    {
        _mm = HMSingleton<Toolbox>.Instance.missionsManager;

        // Needs _mm, which is assigned just above, so these two steps cannot swap.
        FillMissionControllers();
        // Each subscription here is removed in OnDisable; keep the pair in step or a handler would
        // run more than once per popup.
        PopupManager.OnNewHintsForMissionScreenClosed += NewHintsForMissionScreenClosed;
        PopupManager.OnNewSpinsForMissionScreenClosed += NewSpinsForMissionScreenClosed;
        bottlesText.text = HMSingleton<Toolbox>.Instance.statePersister.NumberOfHints.ToString();
        _hintsOnHintsImage = HMSingleton<Toolbox>.Instance.statePersister.NumberOfHints;
    }

    private void OnDisable()
    {
        PopupManager.OnNewHintsForMissionScreenClosed -= NewHintsForMissionScreenClosed;
        PopupManager.OnNewSpinsForMissionScreenClosed -= NewSpinsForMissionScreenClosed;
    }

    public RectTransform GetElementNumber(int index)
    {
        return missionControllers[index].GetComponent<RectTransform>();
    }

    public RectTransform GetElementButtonNumber(int index)
    {
        return missionControllers[index].GetButtonTransform();
    }

    /// <summary>
    /// Returns the first container whose mission has currentProgress exactly 1, or -1 if there is
    /// none. For example, if only index 2 reports 1, the result is 2.
    /// </summary>
    public int GetSolvedElementIndex()
    {
        for (int i = 0; i < missionControllers.Length; i++)
        {
            if (missionControllers[i].currentMission.currentProgress == 1)
            {
                return i;
            }
        }
        return -1;
    }

    private void ExitNow()
    {
        Destroy(gameObject);
    }

    private void FillMissionControllers()
    {
        for (int i = 0; i < missionControllers.Length; i++)
        {
            missionControllers[i].currentMission = _mm.currentShowingMissionsList[i];
            missionControllers[i].UpdateValuesFromCurrentMission();
        }
    }

    /// <summary>
    /// AnimateReward reads the reward type and value from the current mission before
    /// ChangeMissionAsSolvedToNext moves the slot on. The container's nextMission is then read from
    /// the updated list. Swapping these steps would animate the next mission's reward.
    /// </summary>
    private void NewHintsForMissionScreenClosed(int buttonIndex)
    {
        AnimateReward(buttonIndex);
        _mm.ChangeMissionAsSolvedToNext(buttonIndex);
        missionControllers[buttonIndex].nextMission = _mm.currentShowingMissionsList[buttonIndex];
        missionControllers[buttonIndex].FlyAwayAndChangeToNextMission();
    }

    /// <summary>
    /// Same sequence as the hints handler, run when the spins popup closes.
    /// </summary>
    private void NewSpinsForMissionScreenClosed(int buttonIndex)
    {
        AnimateReward(buttonIndex);
        _mm.ChangeMissionAsSolvedToNext(buttonIndex);
        missionControllers[buttonIndex].nextMission = _mm.currentShowingMissionsList[buttonIndex];
        missionControllers[buttonIndex].FlyAwayAndChangeToNextMission();
    }

    /// <summary>
    /// The text is the localized description in upper case, with {[M_POINTS]} replaced by
    /// targetValue; a target of 50 shows as "50". A Bonus reward opens the hints popup and any
    /// other type opens the tokens popup. buttonIndex goes through the popup and comes back in the
    /// close event.
    /// </summary>
    private void RewardMission(MissionsDB.MissionStruct mission, int buttonIndex)
    {
        _mm.MarkMissionAsRewarded(mission.id, false);
        string text = I2.Loc.LocalizationManager.GetTranslation(mission.description).ToUpper();
        text = text.Replace("{[M_POINTS]}", mission.targetValue.ToString());

        if (mission.rewardType == MissionsDB.MissionRewardType.Bonus)
        {
            HMSingleton<Toolbox>.Instance.popupManager.ShowMissionHintsPopup(mission.rewardValue, text, buttonIndex);
        }
        else
        {
            HMSingleton<Toolbox>.Instance.popupManager.ShowMissionTokensPopup(mission.rewardValue, text, buttonIndex);
        }
    }

    private void AnimateReward(int missionIndex)
    {
        // The reward value is also the number of objects sent flying.
        int numerOfRewarded = missionControllers[missionIndex].currentMission.rewardValue;
        var startPoint = missionControllers[missionIndex].transform.position;
        if (HMSingleton<Toolbox>.Instance.tutorialManager.currentTutorialStep == WWConstants.TutorialStep.ShowHintGreenScreen)
        {
            HMSingleton<Toolbox>.Instance.tutorialManager.MissionsSceneLightBackButtonAfterTutorialEnd(
                GameObject.Find("BackButton").transform);
        }

        // A reward type other than Bonus or Spin plays no animation.
        if (missionControllers[missionIndex].currentMission.rewardType == MissionsDB.MissionRewardType.Bonus)
        {
            FlyPotionToHints(startPoint, numerOfRewarded);
            // Runs at once, while the potions are still in the air.
            HMSingleton<Toolbox>.Instance.statePersister.UpdateHintsButtonNumber();
        }
        else if (missionControllers[missionIndex].currentMission.rewardType == MissionsDB.MissionRewardType.Spin)
        {
            FlyChipToChips(startPoint, numerOfRewarded);
        }
    }

    public void FlyChipToChips(Vector3 startPoint, int numberOfSpins = 1)
    {
        for (int i = 0; i < numberOfSpins; i++)
        {
            // Spreads launches 0.2 s apart: i = 3 gives 3 / 10 * 2 = 0.6 s. The float cast keeps 3
            // / 10 from becoming integer 0.
            float delay = (float) i / 10 * 2;
            var chip = Instantiate(chipPrefab, startPoint, Quaternion.identity);
            chip.transform.SetParent(GetComponent<RectTransform>(), false); // It could be false but it feels like true
            chip.transform.position = startPoint;
            // Lifetime covers this object's delay plus both flight phases plus 0.1 s. With the
            // defaults, the first object lives 0.5 + 0.5 + 0.1 = 1.1 s and the second 1.3 s.
            chip.GetComponent<RemoveObject>().removeTime = potionFlyUpTime + potionFlyDownTime + 0.1f + delay;
            chip.GetComponent<RemoveObject>().StartRemoveTimer();

            // SetRelative makes this an offset from the start point: a random horizontal shift
            // within ±100 and a drop of potionFlyHeight ±10%. A height of 5 gives a drop between
            // 4.5 and 5.5. Phase 2 starts on completion.
            chip.transform.DOMove(
                    new Vector3(Random.Range(-100f, 100f),
                        -potionFlyHeight + Random.Range(potionFlyHeight * -0.1f, potionFlyHeight * 0.1f)),
                    potionFlyUpTime).
                SetRelative().
                SetDelay(delay).
                SetEase(Ease.OutCirc).
                OnStart(PlayPotionStartSound).
                OnComplete(() => { FlyChipToChipsPhase2(chip); });
        }
    }

    /// <summary>
    /// Absolute move to the chip target, offset by -138 on each axis scaled by this canvas' local
    /// scale.
    /// </summary>
    private void FlyChipToChipsPhase2(GameObject chip)
    {
        chip.transform.DOMove(chipToScale.transform.position +
                              new Vector3(
                                  -138 * GetComponent<RectTransform>().localScale.x,
                                  -138 * GetComponent<RectTransform>().localScale.y),
                potionFlyDownTime).
            SetEase(potionEaseTypeDown).
            OnComplete(ChipCatchedByRouletteButton);
    }

    public void FlyPotionToHints(Vector3 startPoint, int numberOfPotions = 1)
    {
        for (int i = 0; i < numberOfPotions; i++)
        {
            float delay = (float) i / 10 * 2;
            var potion = Instantiate(potionPrefab, startPoint, Quaternion.identity);
            potion.transform.SetParent(GetComponent<RectTransform>(), false); // It could be false but it feels like true
            potion.transform.position = startPoint;
            // The int Random.Range excludes its upper bound, so this picks 0 or 1 and each color
            // has an even chance.
            if (Random.Range(0, 2) == 0)
            {
                potion.GetComponent<Animator>().SetTrigger("ColorBlue");
            }
            else
            {
                potion.GetComponent<Animator>().SetTrigger("ColorGreen");
            }

            potion.GetComponent<RemoveObject>().removeTime = potionFlyUpTime + potionFlyDownTime + 0.1f + delay;
            potion.GetComponent<RemoveObject>().StartRemoveTimer();

            // Same relative launch as the chips, but upward by potionFlyHeight.
            potion.transform.DOMove(
                    new Vector3(Random.Range(-100f, 100f),
                        potionFlyHeight + Random.Range(potionFlyHeight * -0.1f, potionFlyHeight * 0.1f)),
                    potionFlyUpTime).
                SetRelative().
                SetDelay(delay).
                SetEase(Ease.OutCirc).
                OnStart(PlayPotionStartSound).
                OnComplete(() => { FlyPotionToHintsPhase2(potion); });
        }
    }

    private void FlyPotionToHintsPhase2(GameObject potion)
    {
        // Absolute move onto the hint button's position.
        potion.transform.DOMove(hintToScale.transform.position, potionFlyDownTime).
            SetEase(potionEaseTypeDown).
            OnComplete(PotionCatchedByHintsButton);
    }

    private void PlayPotionStartSound()
    {
        HMSingleton<Toolbox>.Instance.soundManager.PlayPotionDropStartSound();
    }

    /// <summary>
    /// Runs once for each landing potion.
    /// </summary>
    private void PotionCatchedByHintsButton()
    {
        AnimateHintsImageBulb();
        _hintsOnHintsImage++;
        bottlesText.text = _hintsOnHintsImage.ToString();
    }

    private void ChipCatchedByRouletteButton()
    {
        HMSingleton<Toolbox>.Instance.soundManager.PlayPotionDropSound();
        chipToScale.GetComponent<Animator>().SetTrigger("Flash");
    }

    /// <summary>
    /// Any running tween with this id is killed first, so potions landing close together restart
    /// the pulse rather than stacking scales. The pulse grows to 1.1 over 0.05 s and returns to 1
    /// over 0.05 s.
    /// </summary>
    private void AnimateHintsImageBulb()
    {
        HMSingleton<Toolbox>.Instance.soundManager.PlayPotionDropSound();
        if (hintToScale != null)
        {
            if (DOTween.IsTweening("BulbButtonInShop"))
            {
                DOTween.Kill("BulbButtonInShop");
            }

            Sequence mySequence = DOTween.Sequence()
                .SetId("BulbButtonInShop")
                .Append(hintToScale.transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.05f))
                .Append(hintToScale.transform.DOScale(Vector3.one, 0.05f));
        }
    }

    #region Buttons

    public void BackButtonPressed()
    {
        HMSingleton<Toolbox>.Instance.soundManager.PlayButtonSound();
        // The Animator needs a "Disappear" bool parameter.
        GetComponent<Animator>().SetBool("Disappear", true);
        if (HMSingleton<Toolbox>.Instance.tutorialManager.currentTutorialStep == WWConstants.TutorialStep.ShowMissionsLightBackButtonAfterTutorialEnd)
        {
            HMSingleton<Toolbox>.Instance.tutorialManager.HideIndefiniteHand(false);
        }

        // Invoke looks the method up by its name string, so renaming ExitNow needs this string
        // changed too.
        Invoke("ExitNow", 0.3f);
    }

    /// <summary>
    /// The index is passed on to RewardMission and returns through the popup's close event.
    /// </summary>
    public void ClaimButtonPressed(int butonIndex)
    {
        if (HMSingleton<Toolbox>.Instance.tutorialManager.currentTutorialStep == WWConstants.TutorialStep.ShowMissionsAndTakeTutorialEnd)
        {
            HMSingleton<Toolbox>.Instance.tutorialManager.MissionsSceneShowGreenScreenForTutorialEnd();
        }

        var mission = missionControllers[butonIndex].currentMission;
        RewardMission(mission, butonIndex);
    }

    #endregion
}
