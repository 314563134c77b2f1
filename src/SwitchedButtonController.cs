/*
 * Two-state toggle driven by Unity mouse events on its required Collider2D. Pressing shifts the
 * inner sprite down from its saved rest position. Releasing restores it, flips isOn, sends
 * targetMessageOff or targetMessageOn to targetObject and calls Switch. Switch picks outer and
 * inner sprites for the current state and, with fogInnerSpriteWhenOff, sets the inner sprite half
 * transparent when off. Code that sets isOn directly must call Switch itself to redraw.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Collider2D))]
public class SwitchedButtonController : MonoBehaviour
{
    public bool isOn = true;

    [Header("Animation")]
    public Transform spriteToMove;
    public bool fogInnerSpriteWhenOff = true;
    /// <summary>
    /// Rest position captured in Start. Both moves are computed from it, so repeated presses never
    /// accumulate offsets.
    /// </summary>
    private Vector3 sprDefLocalPos;
    public bool buttonEnabled = true;
    private bool _buttonPressed;

    public float moveDistance = 0.1F;

    [Header("Sprites")]
    public Sprite outerOnSprite;
    public Sprite outerOffSprite;
    public Sprite innerOnSprite;
    public Sprite innerOffSprite;

    [Header("Message")]
    public GameObject targetObject;
    public string targetMessageOn;
    public string targetMessageOff;

    private SpriteRenderer _outerSpr;
    private SpriteRenderer _innerSpr;

    private void Awake()
    {
        if (spriteToMove != null)
            _innerSpr = spriteToMove.GetComponent<SpriteRenderer>();
        _outerSpr = GetComponent<SpriteRenderer>();
    }

    private void Start()
    {
        if (spriteToMove != null)
            sprDefLocalPos = spriteToMove.localPosition;
    }

    public void Switch()
    {
        if (isOn)
        {
            // A null sprite field leaves the current sprite in place for that state.
            if (innerOnSprite != null && _innerSpr != null)
                _innerSpr.sprite = innerOnSprite;
            if (outerOnSprite != null)
                _outerSpr.sprite = outerOnSprite;
            // Restores full opacity, undoing the 0.5 alpha applied while off.
            if (fogInnerSpriteWhenOff && _innerSpr != null)
            {
                var col = _innerSpr.color;
                col.a = 1;
                _innerSpr.color = col;
            }
        }
        else
        {
            if (innerOffSprite != null && _innerSpr != null)
                _innerSpr.sprite = innerOffSprite;
            if (outerOffSprite != null)
                _outerSpr.sprite = outerOffSprite;
            if (fogInnerSpriteWhenOff && _innerSpr != null)
            {
                var col = _innerSpr.color;
                col.a = 0.5F;
                _innerSpr.color = col;
            }
        }
    }

    private void MoveSprDown()
    {
        if (spriteToMove != null)
            spriteToMove.localPosition = new Vector3(sprDefLocalPos.x, sprDefLocalPos.y - moveDistance, sprDefLocalPos.z);
    }


    private void MoveSprUp()
    {
        if (spriteToMove != null)
            spriteToMove.localPosition = sprDefLocalPos;
    }

    private void OnMouseDown()
    {
        if (buttonEnabled)
        {
            _buttonPressed = true;
            MoveSprDown();
        }
    }

    private void OnMouseUp()
    {
        // Unity sends OnMouseUp to the collider that got the press, even if the pointer was
        // released elsewhere, so a press that started here always completes the toggle.
        if (_buttonPressed)
        {
            _buttonPressed = false;
            MoveSprUp();
            // The message names the new state. Example: turning off sends targetMessageOff.
            if (isOn)
            {
                isOn = false;
                if (targetObject != null)
                    targetObject.SendMessage(targetMessageOff);
            }
            else
            {
                isOn = true;
                if (targetObject != null)
                    targetObject.SendMessage(targetMessageOn);
            }
            Switch();
        }
    }
}
