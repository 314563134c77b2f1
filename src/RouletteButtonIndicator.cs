/*
 * Every checkPeriod seconds, 3 by default, asks the state persister to grant any due spins. The
 * indicator is then shown only while at least one spin is available, for as long as the coroutine
 * runs.
 */
using System.Collections;
using HM;
using UnityEngine;

public class RouletteButtonIndicator : MonoBehaviour
{
    [SerializeField]
    private GameObject indicator;

    StatePersister _sp;
    [SerializeField]
    float checkPeriod = 3;

    void Start()
    {
        _sp = HMSingleton<Toolbox>.Instance.statePersister;
        StartCoroutine(Checker());
    }

    IEnumerator Checker()
    {
        while (true)
        {
            _sp.CheckIfNeedToAddNewSpins();
            if (_sp.NumberOfSpins > 0)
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
