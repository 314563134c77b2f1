using HM;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Runs the timed special offers: after a pause a discount on one hint pack starts, lasts its period and ends, then
/// the next discount of the list follows, round and round. Times are kept in TimeManager, the step in PlayerPrefs.
/// This object persists across scenes, and it registers itself as the shared instance through Toolbox.
/// </summary>
public class SpecialOfferManager : MonoBehaviour
{
    private const string kDiscountTimeKey = "SpecialOfferTime";
    private const string kDiscountStatePrefsKey = "SpecialOfferState";

    // The discounts in turn: the hint pack's in-app index and the extra hints in percent. The offer popup knows
    // packs 0 to 3 only.
    [SerializeField]
    private int[] _discountInAppIndexes = { 1, 2, 3 };
    [SerializeField]
    private float[] _discountProcents = { 50f, 75f, 100f };
    [SerializeField]
    private int _discountPeriodTime = 24 * 60 * 60;
    [SerializeField]
    private int _pauseBeforeDiscountTime = 2 * 24 * 60 * 60;

    public UnityEvent onNewDiscountStarted = new UnityEvent();
    public UnityEvent onDiscountEnded = new UnityEvent();

    // The step of the cycle: -1 before the first check, then even while waiting for discount step / 2 and odd while
    // it runs.
    private int _state;

    public bool DiscountActive
    {
        get { return _state % 2 == 1 && TimeManager.Instance.ElapsedTimeForKey(kDiscountTimeKey) < _discountPeriodTime; }
    }

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        Toolbox.Instance.specialOfferManager = this;
        _state = PlayerPrefs.GetInt(kDiscountStatePrefsKey, -1);
    }

    private void Start()
    {
        CheckAndSwitchDiscountState();
    }

    /// <summary>Moves to the next step when the current one's time is up.</summary>
    public void CheckAndSwitchDiscountState()
    {
        if (_state >= 0)
        {
            int stepTime = _state % 2 == 1 ? _discountPeriodTime : _pauseBeforeDiscountTime;
            if (TimeManager.Instance.ElapsedTimeForKey(kDiscountTimeKey) < stepTime)
                return;
        }

        _state++;
        PlayerPrefs.SetInt(kDiscountStatePrefsKey, _state);
        TimeManager.Instance.ResetTimeStampForKey(kDiscountTimeKey);

        if (_state % 2 == 1)
            onNewDiscountStarted.Invoke();
        else if (_state > 0)
            onDiscountEnded.Invoke();
    }

    /// <summary>Returns the in-app index of the running discount, with its seconds left and its percent.</summary>
    public int GetCurrentDiscount(out int timeLeft, out float discount)
    {
        int i = (_state / 2) % _discountInAppIndexes.Length;
        timeLeft = _discountPeriodTime - (int)TimeManager.Instance.ElapsedTimeForKey(kDiscountTimeKey);
        discount = _discountProcents[i];
        return _discountInAppIndexes[i];
    }

    /// <summary>The step of the offer cycle: even while waiting, odd while a discount runs.</summary>
    public int GetCurectDiscountState()
    {
        return _state;
    }
}
