/*
 * Moves this block and toggles its bonus hint sign each time it is enabled. When CanShare is true,
 * the sign shows and the block sits at its Awake position. Otherwise the sign hides and the block
 * rises by upY.
 */
using UnityEngine;
using HM;
using EasyButtons;

public class BookmarkMovingBlockController : MonoBehaviour
{
    public GameObject bonusHintSign;

    public float upY;

    private Vector3 _defLocalPos;

    private void Awake()
    {
        _defLocalPos = transform.localPosition;
    }

    private void OnEnable()
    {
        UpdateStatus();
    }

    public void UpdateStatus()
    {
        if (CanShare())
        {
            bonusHintSign.SetActive(true);
            transform.localPosition = _defLocalPos;
        }
        else
        {
            bonusHintSign.SetActive(false);
            transform.localPosition = new Vector3(_defLocalPos.x, _defLocalPos.y + upY, _defLocalPos.z);
        }
    }

    public bool CanShare()
    {
        return false;
    }
}
