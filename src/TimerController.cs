using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TimerController : MonoBehaviour
{

    [SerializeField] private Text _timerText;

    public UnityEvent onTimerZero;
    
    private int _timeLeft;

    public void StartTimerFrom(int timeLeft)
    {
        _timeLeft = timeLeft;

        // Only this timer's invoke is cancelled, leaving other invokes on the component untouched.
        CancelInvoke("UpdateTimer");
        if (_timeLeft >= 1)
        {
            // Starts immediately, so the first value is drawn at once and the text shows 0 on the
            // tick of the event, timeLeft seconds later.
            InvokeRepeating("UpdateTimer", 0, 1);
        }
    }

    private void UpdateTimer()
    {
        _timerText.text = WWConstants.ConvertSecondsToString(_timeLeft);
        _timeLeft--;
        CheckTimer();
    }

    private void CheckTimer()
    {
        if (_timeLeft < 0)
        {
            CancelInvoke("UpdateTimer");
            onTimerZero.Invoke();
        }
    }
}
