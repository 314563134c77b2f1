using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI twin of LeftRightBookButtonController: one arrow serves both directions, left states mirror
/// it, and disabled states hide the colour overlay and make the Button not clickable.
/// </summary>
public class UILeftRightButtonController : MonoBehaviour
{
    [SerializeField]
    private ButtonState state;

    [Header("Children")]
    public Image activeColor;

    /// <summary>
    /// Setting State redraws at once.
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

    void Start()
    {
        // Applies the state chosen in the Inspector.
        UpdateViewByState();
    }

    private void UpdateViewByState()
    {
        bool left = state == ButtonState.LeftEnabled || state == ButtonState.LeftDisabled;
        bool enabledState = state == ButtonState.LeftEnabled || state == ButtonState.RightEnabled;

        activeColor.enabled = enabledState;
        GetComponent<Button>().interactable = enabledState;

        Vector3 scale = transform.localScale;
        scale.x = left ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
        transform.localScale = scale;
    }

    public enum ButtonState
    {
        RightEnabled,
        RightDisabled,
        LeftEnabled,
        LeftDisabled
    }
}
