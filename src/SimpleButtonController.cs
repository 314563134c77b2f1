/*
 * Press-driven button. When interaction is enabled, PointerDown nudges it down by moveDistance,
 * plays the click sound, marks it pressed and runs the action at once, raising OnClickHandler and
 * sending messageString to whoToNotify. PointerUp moves it back only if it was pressed.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class SimpleButtonController : MonoBehaviour
{
    public int buttonTag = 0;


    [Header("Notify")] public GameObject whoToNotify;
    public string messageString;


    private bool _pressed;


    [Header("Animation options")]
    public bool animatePressing = true;

    public float moveDistance = 0.1F;


    [Header("Options")]
    public bool userInteractionEnabled = true;

    public bool Pressed => _pressed;

    public void RunAction()
    {
        if (OnClickHandler != null)
            OnClickHandler(gameObject);
        // SendMessage calls the method named by messageString on every script of that object.
        if (whoToNotify != null)
            whoToNotify.SendMessage(messageString);
    }

    public void PointerDown()
    {
        if (userInteractionEnabled)
        {
            MoveSprDown();
            _pressed = true;
            RunAction();
        }
    }

    public void PointerUp()
    {
        // This guard pairs each upward move with an earlier downward one, so the position never
        // drifts.
        if (_pressed)
        {
            MoveSprUp();
            _pressed = false;
        }
    }

    public event System.Action<GameObject> OnClickHandler;

    private void MoveSprDown()
    {
        // The click sound plays even when the press animation is turned off.
        if (animatePressing)
            transform.Translate(0, -moveDistance, 0, Space.Self);
        Toolbox.Instance.soundManager.PlayButtonSound();
    }


    private void MoveSprUp()
    {
        if (animatePressing)
            transform.Translate(0, moveDistance, 0, Space.Self);
    }
}
