/*
 * One second after Start, re-checks missions through MissionsManager, then shows the levels-button
 * indicator if a mission was newly solved, spins remain or a next level pack needs selecting.
 */
using System.Collections;
using System.Collections.Generic;
using HM;
using UnityEngine;

public class WinSceneLevelsButtonIndicator : MonoBehaviour
{
    [SerializeField] private GameObject indicator;

    private MissionsManager _mm;
    private StatePersister _sp;

    private IEnumerator Start()
    {
        _mm = Toolbox.Instance.missionsManager;
        _sp = Toolbox.Instance.statePersister;

        // Start runs as a coroutine, so the check waits one second after the scene begins.
        yield return new WaitForSeconds(1);
        _mm.CheckMissionsForCompletition(false);

        if (_mm.NewMissionsSolved || _sp.NumberOfSpins > 0 || _sp.needToSelectNextLevelPackOnLevelsScene)
        {
            indicator.SetActive(true);
        }
        else
        {
            indicator.SetActive(false);
        }
    }
}
