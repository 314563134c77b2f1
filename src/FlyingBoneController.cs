using TMPro;
using UnityEngine;

/// <summary>
/// Copy of a board tile made by MainGameManager.MakeSpecialBone when a stacked tile gives up one
/// letter: it shows that letter and flies into the word frames while the tile stays on the board.
/// It is drawn and animated like BoneController.
/// </summary>
public class FlyingBoneController : MonoBehaviour
{
    [SerializeField]
    private TextMeshPro _mainChar;

    private char _symbol;

    public char Symbol
    {
        get { return _symbol; }
        set
        {
            _symbol = value;
            _mainChar.text = string.Empty + _symbol;
        }
    }

    /// <summary>
    /// Lifts the copy 500 sorting steps, as BoneController does, so it draws over the board.
    /// </summary>
    public void PrepareOrderInLayerForFly()
    {
        GetComponent<SpriteRenderer>().sortingOrder += 500;
        foreach (SortOrderMover child in GetComponentsInChildren<SortOrderMover>())
        {
            child.UpdateSoringOrderNow();
        }
    }

    public void PlayFlySoundAndScaleDown()
    {
        GetComponent<Animator>().SetTrigger("ScaleD");
    }
}
