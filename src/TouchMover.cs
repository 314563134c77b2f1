using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Lets the player pull an object (the bookmark's lower part) by touch along the line from where
/// it starts to endLocalPoint. On release it slides in timeToMove to the nearer end; a tap that
/// hardly moves it sends it to the other end. The events tell the owner where it is going and
/// when it arrives; onMoving fires on every step so the owner can redraw around it.
/// </summary>
public class TouchMover : MonoBehaviour
{
    public Vector3 endLocalPoint;
    public float timeToMove = 0.2f;

    [Header("Events")]
    public UnityEvent onMoving = new UnityEvent();
    public UnityEvent onGoingToEnd = new UnityEvent();
    public UnityEvent onEndReached = new UnityEvent();
    public UnityEvent onGoingToStart = new UnityEvent();
    public UnityEvent onStartReached = new UnityEvent();

    private Vector3 _startLocalPoint;
    private bool _towardsEnd;
    private bool _touching;
    private float _lineAtTouch;
    private float _mouseAtTouch;

    private void Awake()
    {
        _startLocalPoint = transform.localPosition;
    }

    private void OnMouseDown()
    {
        StopAllCoroutines();
        _touching = true;
        _lineAtTouch = LinePosition(transform.localPosition);
        _mouseAtTouch = LinePosition(transform.parent.InverseTransformPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition)));
    }

    private void Update()
    {
        // The release may come over another object, so it is also caught here.
        if (_touching && Input.GetMouseButtonUp(0))
        {
            OnMouseUp();
        }
        if (_touching)
        {
            float mouse = LinePosition(transform.parent.InverseTransformPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition)));
            float t = Mathf.Clamp(_lineAtTouch + mouse - _mouseAtTouch, 0f, 1f);
            transform.localPosition = _startLocalPoint + (endLocalPoint - _startLocalPoint) * t;
            onMoving.Invoke();
        }
    }

    private void OnMouseUp()
    {
        if (!_touching)
        {
            return;
        }
        _touching = false;
        float t = LinePosition(transform.localPosition);
        bool tap = Mathf.Abs(t - _lineAtTouch) < 0.05f;
        MoveTo(tap ? !_towardsEnd : t >= 0.5f);
    }

    /// <summary>
    /// Sends the object back to where it started, if it is out or going out.
    /// </summary>
    public void MoveStartPointNow()
    {
        if (_towardsEnd)
        {
            MoveTo(false);
        }
    }

    private void MoveTo(bool toEnd)
    {
        StopAllCoroutines();
        if (toEnd != _towardsEnd)
        {
            _towardsEnd = toEnd;
            if (toEnd) onGoingToEnd.Invoke();
            else onGoingToStart.Invoke();
        }
        StartCoroutine(MoveCorutine(toEnd ? endLocalPoint : _startLocalPoint));
    }

    private IEnumerator MoveCorutine(Vector3 target)
    {
        Vector3 from = transform.localPosition;
        float passed = 0f;
        while (passed < timeToMove)
        {
            passed += Time.deltaTime;
            transform.localPosition = from + (target - from) * Mathf.Clamp(passed / timeToMove, 0f, 1f);
            onMoving.Invoke();
            yield return null;
        }
        transform.localPosition = target;
        onMoving.Invoke();
        if (_towardsEnd) onEndReached.Invoke();
        else onStartReached.Invoke();
    }

    /// <summary>
    /// Where a local point falls on the line: 0 at the start, 1 at endLocalPoint.
    /// </summary>
    private float LinePosition(Vector3 localPoint)
    {
        Vector3 line = endLocalPoint - _startLocalPoint;
        Vector3 p = localPoint - _startLocalPoint;
        return (p.x * line.x + p.y * line.y) / (line.x * line.x + line.y * line.y);
    }
}
