using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Slides a block or button in from hiddenOffset away from its place (appear) and back out
/// (disappear), each in timeToMove. The place is read from the object whenever it stands shown
/// and still, so layout changes made meanwhile are kept. onAppeared fires when an appear ends.
/// </summary>
public class ObjectAppear : MonoBehaviour
{
    public float timeToMove = 0.3f;
    public Vector3 hiddenOffset = new Vector3(0f, -600f, 0f);

    public UnityEvent onAppeared = new UnityEvent();

    private Vector3 _shownLocalPos;
    private bool _hidden;
    private Tweener _moveTween;

    public void AnimateAppearNow()
    {
        ReadShownPosition();
        transform.localPosition = _shownLocalPos + hiddenOffset;
        _hidden = false;
        _moveTween = transform.DOLocalMove(_shownLocalPos, timeToMove).SetEase(Ease.OutCubic).OnComplete(() => onAppeared.Invoke());
    }

    public void AnimateDisappearNow()
    {
        ReadShownPosition();
        _hidden = true;
        _moveTween = transform.DOLocalMove(_shownLocalPos + hiddenOffset, timeToMove).SetEase(Ease.OutCubic);
    }

    private void ReadShownPosition()
    {
        bool moving = _moveTween != null && _moveTween.IsPlaying();
        if (!_hidden && !moving)
        {
            _shownLocalPos = transform.localPosition;
        }
        if (_moveTween != null)
        {
            _moveTween.Kill();
        }
    }
}
