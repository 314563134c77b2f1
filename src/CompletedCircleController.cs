/*
 * Shows the share of completed levels as a circle that fills and a percent label that counts up
 * beside it. OnEnable resets the circle. UpdateProcents reads the fraction, 0 to 1, from
 * StatePersister and starts both animations, whose durations both come to timeToDraw times that
 * fraction.
 */
using System.Collections;
using UnityEngine;

public class CompletedCircleController : MonoBehaviour
{
    public TextMesh procentText;
    public SpriteAppear fillingCircleScript;
    private float _procent;

    private void OnEnable()
    {
        fillingCircleScript.SetZero();
    }

    public void UpdateProcents()
    {
        _procent = Toolbox.Instance.statePersister.procentOfLevelsComplited;
        AnimateProcentText();
        AnimateSecondPhase();
    }

    private void AnimateSecondPhase()
    {
        fillingCircleScript.clockwise = true;
        fillingCircleScript.SetProcent(_procent, true, fillingCircleScript.timeToDraw * _procent);
    }

    private void AnimateProcentText()
    {
        StopAllCoroutines();
        procentText.text = "0%";
        StartCoroutine(ShowProcentNumber());
    }

    private IEnumerator ShowProcentNumber()
    {
        // For example, 0.42 gives 42, so each step waits timeToDraw*0.42/42 and the label ends on
        // 42%. A fraction of 0 leaves only the "0%" set earlier.
        int intProcent = Mathf.CeilToInt(_procent * 100);
        int curValue = 0;
        while (curValue <= intProcent && intProcent > 0)
            {
                procentText.text = curValue + "%";
                var timeToWait = fillingCircleScript.timeToDraw * _procent / intProcent;
                yield return new WaitForSeconds(timeToWait);
                curValue ++;
            }
    }
}
