/*
 * Collider-driven button that nudges a sprite down on press and restores it on release. It calls
 * targetMessage on targetObject via SendMessage, on either the down or the up event depending on
 * buttonAction. With autoDisableAfterPress set, the button disables itself when it fires, which
 * blocks later presses.
 */
using HM;
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class ButtonReaction 
    : MonoBehaviour
{
    public enum Beh
    {
        OnUp,
        OnDown
    }

    [Header("Animation")] 
    public Transform spriteToMove;
    public float moveDistance = 0.1f;

    [Header("Message")] 
    public GameObject targetObject;
    public string targetMessage;

    [Header("Options")] 
    public Beh buttonAction = Beh.OnDown;

    public bool buttonEnabled = true;
    public bool autoDisableAfterPress;
    public bool playSound = true;

    /// <summary>
    /// Rest position captured in Start. Pressing moves relative to it, so repeated presses never
    /// drift.
    /// </summary>
    private Vector3 sprDefLocalPos;
    private bool _buttonPressed;

    private void Start()
    {
        if (spriteToMove != null)
        {
            sprDefLocalPos = spriteToMove.localPosition;
        }
    }

    private void MoveSprDown()
    {
        if (spriteToMove != null)
        {
            spriteToMove.localPosition = new Vector3(sprDefLocalPos.x, 
                sprDefLocalPos.y - moveDistance, sprDefLocalPos.z);
        }
        // The click sound plays even when no sprite is assigned.
        if (playSound)
        {
            Toolbox.Instance.soundManager.PlayButtonSound();
        }
    }

    private void MoveSprUp()
    {
        if (spriteToMove != null)
        {
            spriteToMove.localPosition = sprDefLocalPos;
        }
    }

    public void PressNow()
    {
        // Sends targetMessage to targetObject by name via SendMessage.
        targetObject.SendMessage(targetMessage);
    }

    public void PointerDown()
    {
        if (buttonEnabled)
        {
            _buttonPressed = true;
            MoveSprDown();

            // OnDown fires here. The button is disabled before the message is sent.
            if ((targetObject != null) && (buttonAction == Beh.OnDown))
            {
                if (autoDisableAfterPress)
                {
                    buttonEnabled = false;
                }

                PressNow();
            }
        }
    }

    public void PointerUp()
    {
        // Acts only if a press was recorded, so a release without a preceding press does nothing.
        // buttonEnabled is not checked here, so a button disabled by its own press still springs
        // back up.
        if (_buttonPressed)
        {
            _buttonPressed = false;
            MoveSprUp();

            if ((targetObject != null) && (buttonAction == Beh.OnUp))
            {
                if (autoDisableAfterPress)
                {
                    buttonEnabled = false;
                }

                PressNow();
            }
        }
    }
}
