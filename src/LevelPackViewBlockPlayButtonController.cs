/*
 * A clickable element that sinks by moveDistance and plays its optional AudioSource on mouse down,
 * raises OnClickHandler with its own GameObject, and rises back on mouse up. Presses are ignored
 * while interaction is off or while the scene's Bookmark object reports itself opened.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class LevelPackViewBlockPlayButtonController : MonoBehaviour
{
    public GameObject bookmark;
    public int buttonTag;
    public event Action<GameObject> OnClickHandler;

    [Header("Animation options")]
    public bool animatePressing = true;

    public float moveDistance = 0.1f;

    [Header("Options")]
    public bool userInteractionEnabled = true;

    private AudioSource _aud;
    private bool _pressed;

    void Awake()
    {
        _aud = GetComponent<AudioSource>();
    }

    void OnMouseDown()
    {
        // Looked up by name on every press, so the scene must hold an object named Bookmark with a
        // BookmarkController.
        BookmarkController bookmarkController = GameObject.Find("Bookmark").GetComponent<BookmarkController>();
        if (userInteractionEnabled && !bookmarkController.Opened)
        {
            MoveSprDown();
            _pressed = true;
            if (OnClickHandler != null)
                OnClickHandler(gameObject);
        }
    }

    void OnMouseUp()
    {
        // Only a press that moved the element down moves it back up, which keeps its position
        // balanced.
        if (_pressed)
        {
            MoveSprUp();
            _pressed = false;
        }
    }

    private void MoveSprDown()
    {
        if (animatePressing)
        {
            transform.Translate(0, -moveDistance, 0);
        }
        if (_aud != null)
        {
            _aud.Play();
        }
    }

    private void MoveSprUp()
    {
        if (animatePressing)
        {
            transform.Translate(0, moveDistance, 0);
        }
    }
}
