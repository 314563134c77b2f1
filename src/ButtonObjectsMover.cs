/*
 * Gives UI buttons a pressed look by shifting the anchored positions of linked RectTransforms
 * while the pointer is held. Pressing adds the offset, and releasing or leaving restores the
 * positions captured in Awake. Re-entering while still pressed shifts the objects again. All four
 * pointer handlers do nothing when interactible is false.
 */
using UnityEngine;

public class ButtonObjectsMover : MonoBehaviour
{
    public GameObject[] objectsToMove;
    public Vector2 offset;

    public bool interactible = true;
    
    /// <summary>
    /// Anchored positions captured in Awake, in the same order as objectsToMove. Release restores
    /// these exact values.
    /// </summary>
    private Vector2[] _defPoses;
    private bool _pressed;

    private void Awake()
    {
        FixDefPoses();
    }
    
    void FixDefPoses()
    {
        _defPoses = new Vector2[objectsToMove.Length];

        for (int i = 0; i < objectsToMove.Length; i++)
        {
            _defPoses[i] = objectsToMove[i].GetComponent<RectTransform>().anchoredPosition;
        }
    }

    public void OnPointerDown()
    {
        if (!interactible)
        {
            return;
        }

        _pressed = true;
        PressObjects();
    }

    public void OnPointerUp()
    {
        if (!interactible)
        {
            return;
        }

        _pressed = false;
        ReleaseObjects();
    }

    public void OnPointerEnter()
    {
        if (!interactible)
        {
            return;
        }
        
        if (_pressed)
        {
            // Re-applies the press after the pointer returns, because OnPointerExit restored the
            // defaults.
            PressObjects();
        }
    }

    public void OnPointerExit()
    {
        if (!interactible)
        {
            return;
        }
        
        if (_pressed)
        {
            ReleaseObjects();
        }
    }

    void PressObjects()
    {
        for (int i = 0; i < objectsToMove.Length; i++)
        {
            if (objectsToMove[i] != null)
            {
                objectsToMove[i].GetComponent<RectTransform>().anchoredPosition += offset;
            }
        }
    }

    void ReleaseObjects()
    {
        for (int i = 0; i < objectsToMove.Length; i++)
        {
            if (objectsToMove[i] != null)
            {
                // Null entries are skipped. The others snap back to the captured position rather
                // than having the offset subtracted.
                objectsToMove[i].GetComponent<RectTransform>().anchoredPosition = _defPoses[i];
            }
        }
    }
}
