/*
 * Shows one mission card by filling its localized task text, reward amount and either a progress
 * bar or a claim button from currentMission. FlyAwayAndChangeToNextMission only fires the
 * side-specific animator trigger. OnOutOfScreen then copies nextMission into currentMission and
 * redraws the card, so nextMission must be set before the fly-away starts.
 */
using DG.Tweening;
using HM;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MissionContainerController : MonoBehaviour
{
    /// <summary>
    /// Animator trigger names, which must match the parameters in the card's Animator controller.
    /// </summary>
    private const string kChangeLeftTrigger = "ChangeByLeft";
    private const string kChangeRightTrigger = "ChangeByRight";

    public enum SideToMove
    {
        Left,
        Right
    };

    /// <summary>
    /// Picks which trigger FlyAwayAndChangeToNextMission fires. Any value other than Right gives
    /// the left trigger.
    /// </summary>
    [SerializeField] private SideToMove whereToMove;
    public MissionsDB.MissionStruct currentMission;
    public MissionsDB.MissionStruct nextMission;    // для случая уже выполненного задания

    [Header("Children")] 
    [SerializeField] private GameObject progressContainer;
    [SerializeField] private GameObject claimButtonContainer;
    [SerializeField] private GameObject selectSign;
    [SerializeField] private Text taskText;
    [SerializeField] private LocalizationParamsManager taskLocParams;
    [SerializeField] private Localize taskLocalize;
    [SerializeField] private Image progressBar;
    [SerializeField] private Text progressText;

    [Space] 
    [SerializeField] private LocalizationParamsManager hintsLocParams;
    [SerializeField] private LocalizationParamsManager spinsLocParams;
    [SerializeField] private Text hintsRewardText;
    [SerializeField] private Text spinsRewardText;

    [Space] 
    [SerializeField] private Color solvedColor;
    [SerializeField] private Color notSolvedColor;

    public void FlyAwayAndChangeToNextMission()
    {
        Toolbox.Instance.soundManager.PlayMissionOutSound();
        string animatorParameter = kChangeLeftTrigger;
        if (whereToMove == SideToMove.Right) animatorParameter = kChangeRightTrigger;
        GetComponent<Animator>().SetTrigger(animatorParameter);
    }

    public void OnOutOfScreen()
    {
        // The data switch and redraw happen here, not in FlyAwayAndChangeToNextMission, so the
        // card changes content only after it has left the screen.
        UpdateValuesFromNextMission();
        Toolbox.Instance.soundManager.PlayMissionInSound();
    }

    public void UpdateValuesFromCurrentMission()
    {
        taskLocalize.SetTerm(currentMission.description);
        // The same targetValue feeds both the number and its plural word, for example 5 gives "5"
        // and TimesStringForNumber(5).
        taskLocParams.SetParameterValue("M_POINTS", currentMission.targetValue.ToString());
        taskLocParams.SetParameterValue("TIMES", WWConstants.TimesStringForNumber(currentMission.targetValue));

        // rewardValue is written into both the hints and the spins parameters. Only one of those
        // blocks stays visible, chosen below by rewardType.
        hintsLocParams.SetParameterValue("HINTSFORMISSION", currentMission.rewardValue.ToString());
        spinsLocParams.SetParameterValue("SPINSFORMISSION", currentMission.rewardValue.ToString());

        hintsLocParams.SetParameterValue("HINT", WWConstants.HintsStringForNumber(currentMission.rewardValue));
        spinsLocParams.SetParameterValue("SPIN", WWConstants.SpinsStringForNumber(currentMission.rewardValue));

        // Если выполнено, то отображаем галочку и кнопку Claim
        if (currentMission.currentProgress >= 1)
        {
            selectSign.SetActive(true);
            progressContainer.SetActive(false);
            claimButtonContainer.SetActive(true);

            taskText.color = solvedColor;
        }
        // Если невыполнено, то отображаем полоску с прогрессом
        else
        {
            selectSign.SetActive(false);
            progressContainer.SetActive(true);
            claimButtonContainer.SetActive(false);

            taskText.color = notSolvedColor;
            hintsRewardText.color = solvedColor;
            spinsRewardText.color = solvedColor;
            
            // For example, 0.456 becomes 45.6 and floors to "45%". Flooring keeps 0.999 at "99%"
            // instead of showing 100 before the mission is claimable.
            progressText.text = Mathf.FloorToInt(currentMission.currentProgress * 100).ToString() + "%";
            progressBar.fillAmount = currentMission.currentProgress;
        }

        // Если выполнение задачи наградит пользователя подсказками
        if (currentMission.rewardType == MissionsDB.HintSpinReward.Hints)
        {
            hintsLocParams.gameObject.SetActive(true);
            spinsLocParams.gameObject.SetActive(false);
        }
        // Наоборот
        else
        {
            spinsLocParams.gameObject.SetActive(true);
            hintsLocParams.gameObject.SetActive(false);
        }
    }

    public void UpdateValuesFromNextMission()
    {
        // The previous currentMission is overwritten, so its values are no longer available after
        // this call.
        currentMission = nextMission;

        UpdateValuesFromCurrentMission();
    }

    // Вернет ректтрансформ кнопки Клейма, чтобы попадали партиклы
    public RectTransform GetButtonTransform()
    {
        return claimButtonContainer.GetComponent<RectTransform>();
    }

}
