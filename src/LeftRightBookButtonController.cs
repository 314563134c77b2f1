/*
 * Drives a page-turn button on a book that can point left or right and be enabled or disabled.
 * Setting State updates the view at once, and Start applies the serialized state. Left states flip
 * the base, shadow and highlight sprites horizontally. Enabled states show the highlight and turn
 * on input on an optional SimpleButtonController.
 */
using UnityEngine;

public class LeftRightBookButtonController : MonoBehaviour
{
    [SerializeField]
    private ButtonState state;

    [Header("Children")]
    public SpriteRenderer shadow;
    public SpriteRenderer activeColor;

    private SpriteRenderer _sprR;
    private SimpleButtonController _simpleButton;
    /// <summary>
    /// The setter updates the view at once, so it needs Awake to have cached _sprR first.
    /// </summary>
    public ButtonState State
    {
        get
        {
            return state;
        }
        set
        {
            state = value;
            UpdateViewByState();
        }
    }

    private void Awake()
    {
        _sprR = GetComponent<SpriteRenderer>();
        _simpleButton = GetComponent<SimpleButtonController>();
    }

    void Start()
    {
        UpdateViewByState();
    }

    private void UpdateViewByState()
    {
        if (state == ButtonState.RightEnabled)
        {
            activeColor.enabled = true;
            _sprR.flipX = false;
            shadow.flipX = false;
            activeColor.flipX = false;
            // The SimpleButtonController is optional; without one, only the look changes.
            if (_simpleButton != null) _simpleButton.userInteractionEnabled = true;
        } else if (state == ButtonState.RightDisabled)
        {
            activeColor.enabled = false;
            _sprR.flipX = false;
            shadow.flipX = false;
            activeColor.flipX = false;
            if (_simpleButton != null) _simpleButton.userInteractionEnabled = false;
        } else if (state == ButtonState.LeftDisabled)
        {
            activeColor.enabled = false;
            _sprR.flipX = true;
            shadow.flipX = true;
            activeColor.flipX = true;
            if (_simpleButton != null) _simpleButton.userInteractionEnabled = false;
        } else if (state == ButtonState.LeftEnabled)
        {
            activeColor.enabled = true;
            _sprR.flipX = true;
            shadow.flipX = true;
            activeColor.flipX = true;
            if (_simpleButton != null) _simpleButton.userInteractionEnabled = true;
        }
        
    }

    /// <summary>
    /// Each value combines a direction with an enabled flag; UpdateViewByState handles all four.
    /// </summary>
    public enum ButtonState
    {
        RightEnabled,
        RightDisabled,
        LeftEnabled,
        LeftDisabled
    }
}
