/*
 * Polls the missions manager every checkPeriod seconds for as long as this object runs coroutines.
 * It shows the indicator while NewMissionsSolved is true and hides it otherwise.
 */
using HM;
using UnityEngine;

public class MissionsButtonIndicator : MonoBehaviour
{
    [SerializeField] private GameObject indicator;
    /// <summary>
    /// Poll interval in seconds. The indicator can lag a state change by up to this long.
    /// </summary>
    [SerializeField] private float checkPeriod = 0.5f;
    
    private MissionsManager _mm;

    private void Start()
    {
        _mm = Toolbox.Instance.missionsManager;
        StartCoroutine(Checker());
    }


    private System.Collections.IEnumerator Checker()
    {
        while (true)
        {
            if (_mm.NewMissionsSolved)
            {
                indicator.SetActive(true);
            }
            else
            {
                indicator.SetActive(false);
            }

            yield return new WaitForSeconds(checkPeriod);
        }
    }
}
