using UnityEngine;

/// <summary>
/// Deactivates its object DisableTime seconds after the value is set, which hands a pooled
/// object back to its pool. Setting it again restarts the count.
/// </summary>
public class TimedDisable : MonoBehaviour
{
    private float _disableTime;

    public float DisableTime
    {
        get { return _disableTime; }
        set
        {
            _disableTime = value;
            CancelInvoke("DisableNow");
            Invoke("DisableNow", _disableTime);
        }
    }

    private void DisableNow()
    {
        gameObject.SetActive(false);
    }
}
