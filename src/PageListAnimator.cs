using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Turns a page of the levels book: pageList, a sheet one unit tall pivoted on the spine, is shown
/// and flipped over it in timeToMove, then hidden again. Height (the page height, from
/// LevelsBookRebuilder) is set before each turn. The complete events tell LevelsSceneManager to
/// redraw the new page.
/// </summary>
public class PageListAnimator : MonoBehaviour
{
    public Transform pageList;
    public float timeToMove = 0.4f;

    [Header("Events")]
    public UnityEvent onMoveRightToLeftComplete = new UnityEvent();
    public UnityEvent onMoveLeftToRightComplete = new UnityEvent();

    private float _height = 1f;

    public float Height
    {
        get { return _height; }
        set
        {
            _height = value;
            pageList.localScale = new Vector3(pageList.localScale.x, _height, pageList.localScale.z);
        }
    }

    public void MoveRightToLeftNow()
    {
        StopAllCoroutines();
        StartCoroutine(TurnCorutine(1f, -1f, onMoveRightToLeftComplete));
    }

    public void MoveLeftToRightNow()
    {
        StopAllCoroutines();
        StartCoroutine(TurnCorutine(-1f, 1f, onMoveLeftToRightComplete));
    }

    /// <summary>
    /// The sheet's x scale goes from one side of the spine (+1 right, -1 left) to the other.
    /// </summary>
    private IEnumerator TurnCorutine(float fromSide, float toSide, UnityEvent onComplete)
    {
        pageList.gameObject.SetActive(true);
        float passed = 0f;
        while (passed < timeToMove)
        {
            passed += Time.deltaTime;
            float x = Mathf.Lerp(fromSide, toSide, passed / timeToMove);
            pageList.localScale = new Vector3(x, _height, pageList.localScale.z);
            yield return null;
        }
        pageList.gameObject.SetActive(false);
        onComplete.Invoke();
    }
}
