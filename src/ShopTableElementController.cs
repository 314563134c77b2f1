/*
 * Holds the UI references of one shop row and runs its special-offer countdown. StartTimerFrom
 * sets the seconds, UpdateTimer then runs once per second through InvokeRepeating, and when the
 * count drops below 1 the repeat is cancelled and TimerZero is raised.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ShopTableElementController : MonoBehaviour
{
    public UnityEvent TimerZero;

    [Space] public Text hintsNumberText;

    public Text hintsText;

    [Space] public Text priceText;

    public Text commentText;

    public Text discountText;

    [Space] public GameObject centerElement;

    [Space] public GameObject specialOfferBlock;

    public Text specialOfferHintsNumberText;
    public Text specialOfferTimerText;


    private int _timeLeft;

    public void StartTimerFrom(int timeLeft)
    {
        _timeLeft = timeLeft;

        // Clearing pending invokes first keeps a restart from running two timers at double speed.
        CancelInvoke();
        // Zero or negative input shows no text change and never raises TimerZero.
        if (_timeLeft >= 1)
        {
            specialOfferTimerText.text = ConvertSecondsToString(_timeLeft);
            InvokeRepeating("UpdateTimer", 1, 1);
        }
    }

    private void UpdateTimer()
    {
        _timeLeft--;
        // On the final tick the event fires before the text is redrawn to 0:00:00.
        CheckTimer();
        specialOfferTimerText.text = ConvertSecondsToString(_timeLeft);
    }

    private void CheckTimer()
    {
        if (_timeLeft < 1)
        {
            CancelInvoke();
            TimerZero.Invoke();
        }
    }

    private string ConvertSecondsToString(int seconds)
    {
        var sec_num = (float) seconds;
        // Example: 3725 s gives hours 1, minutes (3725 - 3600) / 60 = 2, padded to 02, and seconds
        // 5, padded to 05, for 1:02:05. Hours are never padded.
        var hours = Mathf.FloorToInt(sec_num / 60 / 60);
        var minutes = Mathf.FloorToInt((sec_num - hours * 60 * 60) / 60);
        var minutesString = minutes.ToString();
        if (minutesString.Length < 2)
            minutesString = "0" + minutesString;
        var seconds_ = Mathf.FloorToInt(sec_num - hours * 60 * 60 - minutes * 60);
        var secondsString = seconds_.ToString();
        if (secondsString.Length < 2)
            secondsString = "0" + secondsString;
        return hours + ":" + minutesString + ":" + secondsString;
    }
}
