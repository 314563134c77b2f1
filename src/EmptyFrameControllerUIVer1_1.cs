/*
 * Shows one letter slot using two TextMeshPro labels, a regular letter and a hint letter.
 * Assigning RegularChar picks which label is visible, and OpenHint reveals the hint after an
 * optional delay.
 */
using TMPro;
using UnityEngine;

public class EmptyFrameControllerUIVer1_1 : MonoBehaviour
{
    public GameObject hintCharObject;
    public GameObject regularCharObject;
    public string hintChar;
    public bool hintEnabled;
    public bool opened;

    public string RegularChar
    {
        set
        {
            // An empty value with hints enabled shows the upper-cased hint letter. A non-empty
            // value shows that value and hides the hint. An empty value without hints hides both
            // labels. A null value is not equal to string.Empty, so it takes the non-empty branch.
            if (value == string.Empty && hintEnabled)
            {
                hintCharObject.GetComponent<TextMeshProUGUI>().enabled = true;
                hintCharObject.GetComponent<TextMeshProUGUI>().text = hintChar.ToUpper();
                regularCharObject.GetComponent<TextMeshProUGUI>().enabled = false;
            }
            else if (value != string.Empty)
            {
                hintCharObject.GetComponent<TextMeshProUGUI>().enabled = false;
                regularCharObject.GetComponent<TextMeshProUGUI>().enabled = true;
                regularCharObject.GetComponent<TextMeshProUGUI>().text = value;
            }
            else if (value == string.Empty && !hintEnabled)
            {
                hintCharObject.GetComponent<TextMeshProUGUI>().enabled = false;
                regularCharObject.GetComponent<TextMeshProUGUI>().enabled = false;
            }
        }
    }

    public void AnimateHintChar()
    {

    }

    public void OpenHint(float time = 0f)
    {
        // OpenHintNow runs after the given number of seconds via Invoke.
        Invoke(nameof(OpenHintNow), time);
    }

    void OpenHintNow()
    {
        // The hint is enabled before the letter is cleared, so the setter shows the hint letter
        // instead of hiding both labels.
        hintEnabled = true;
        RegularChar = string.Empty;
    }
}
