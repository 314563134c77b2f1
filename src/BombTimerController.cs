/*
 * Counts a bomb timer down in whole seconds once StartTimer is called and shows the time as
 * minutes text. When lowTime is reached it turns the background to lowTimeColor and starts a pulse
 * animation, and at zero it invokes onTimeEnd. It also lowers the shared StatePersister's
 * timeToBang to the smallest time left seen so far.
 */
using UnityEngine;
using UnityEngine.Events;

public class BombTimerController : MonoBehaviour
{
    [SerializeField]
    private UnityEvent onTimeEnd;
    [SerializeField]
    private TextMesh timerText;
    [SerializeField]
    private Color lowTimeColor;
    [SerializeField]
    private float lowTime = 10;
    [SerializeField]
    private SpriteRenderer bgSprite;

    private float _timeLeft;
    private bool _boom;
    private bool _pulsing;
    private StatePersister _sp;

    void Start()
    {
        _sp = Toolbox.Instance.statePersister;
    }

    public void StartTimer(float timeLeft)
    {
        _timeLeft = timeLeft;
        UpdateTimerText();
        // The first tick comes after one second and then every second; calling StartTimer again
        // adds a second repeating invoke.
        InvokeRepeating("DecTimer", 1, 1);
    }

    public void StopTimer()
    {
        if (!_boom)
        {
            CancelInvoke("DecTimer");
        }
    }

    private void UpdateTimerText()
    {
        if (!_boom)
        {
            timerText.text = WWConstants.ConvertSecondsToStringMinutes(Mathf.RoundToInt(_timeLeft));
        }
    }

    private void DecTimer()
    {
        // Ticks are skipped while the settings screen is open, which pauses the countdown without
        // cancelling the repeat.
        if (!_boom && _sp.gameState != WWConstants.GameState.SettingsScreen)
        {
            _timeLeft -= 1;
            if (_sp.timeToBang > _timeLeft)
            {
                _sp.timeToBang = (int) _timeLeft;
            }
            if (_timeLeft <= 0)
            {
                StopTimer();
                // _boom is set after StopTimer so the cancel still runs; from then on StopTimer
                // and the text update do nothing.
                _boom = true;
                onTimeEnd.Invoke();
            }
            else if (_timeLeft <= lowTime)
            {
                bgSprite.color = lowTimeColor;
                if (!_pulsing)
                {
                    _pulsing = true;
                    timerText.GetComponent<Animator>().SetBool("Pulse", true);
                }
            }
            UpdateTimerText();
        }
    }
}
