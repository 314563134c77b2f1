using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the letters picked so far while a word is being spelled on the board; it hides when the
/// pick ends or is emptied.
/// </summary>
public class CharsStackViewController : MonoBehaviour
{
    [SerializeField]
    private Text _charsText;

    public void UpdateWithBones(List<BoneController> bones)
    {
        if (bones.Count == 0)
        {
            Hide();
            return;
        }
        string chars = string.Empty;
        foreach (BoneController bone in bones)
        {
            chars += bone.Symbol;
        }
        _charsText.text = chars;
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        _charsText.text = string.Empty;
        gameObject.SetActive(false);
    }
}
