using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Draws a ring (a radial-filled Image) from empty up to a share, 0 to 1, of the whole circle.
/// timeToDraw is the time a full circle takes; clockwise picks the way it is drawn.
/// </summary>
[RequireComponent(typeof(Image))]
public class SpriteAppear : MonoBehaviour
{
    public float timeToDraw = 1f;
    public bool clockwise = true;

    public void SetZero()
    {
        StopAllCoroutines();
        GetComponent<Image>().fillAmount = 0f;
    }

    /// <summary>
    /// Fills to procent, at once or, when animated, over time seconds from the current fill.
    /// </summary>
    public void SetProcent(float procent, bool animated, float time)
    {
        StopAllCoroutines();
        GetComponent<Image>().fillClockwise = clockwise;
        if (animated)
        {
            StartCoroutine(DrawCorutine(procent, time));
        }
        else
        {
            GetComponent<Image>().fillAmount = procent;
        }
    }

    private IEnumerator DrawCorutine(float procent, float time)
    {
        Image image = GetComponent<Image>();
        float from = image.fillAmount;
        float passed = 0f;
        while (passed < time)
        {
            passed += Time.deltaTime;
            image.fillAmount = Mathf.Lerp(from, procent, passed / time);
            yield return null;
        }
        image.fillAmount = procent;
    }
}
