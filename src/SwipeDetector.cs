/*
 * Turns a drag over this object's BoxCollider2D into at most one swipe event per drag. It also
 * sizes and places that collider to cover the rectangle marked by corner transforms. OnDragStart
 * records the pointer. OnDragContinue and OnDragEnd then compare the current pointer with it and
 * raise one direction event once the travel passes the threshold. Start and RepositionNow refit
 * the collider.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class SwipeDetector : MonoBehaviour {
    public event Action<GameObject> OnSwipeLeftHandler;
    public event Action<GameObject> OnSwipeRightHandler;
    public event Action<GameObject> OnSwipeDownHandler;
    public event Action<GameObject> OnSwipeUpHandler;

    [Header("Objects")]
    public Transform cpUpLeft;
    public Transform cpUpLeftLeftPage;
    public Transform cpUpRight;
    public Transform cpDownLeft;
    public Transform cpDownLeftLeftPage;
    public Transform cpDownRight;
    
    private BoxCollider2D _collider2d;
    private Vector3 _startPoint = Vector3.zero;
    /// <summary>
    /// OnDragStart resets this, and it is set when the threshold is first crossed, so the rest of
    /// the drag raises nothing.
    /// </summary>
    private bool _alreadySwiped;

    [Header("Settings")]
    [SerializeField] private float squareDistToDrag = 400f;

    private void Awake() {
        _collider2d = GetComponent<BoxCollider2D>();
    }

    private void Start() {
        UpdateSizeAndPosition();
    }

    public void RepositionNow() {
        UpdateSizeAndPosition();
    }

    public void OnDragStart() {
        _startPoint = Input.mousePosition;
        _alreadySwiped = false;
    }

    public void OnDragEnd() {
        if(!_alreadySwiped) {
            CheckDistanceAndSwipe();
        }
    }

    public void OnDragContinue() {
        if(!_alreadySwiped) {
            CheckDistanceAndSwipe();
        }
    }

    private void CheckDistanceAndSwipe() {
        Vector3 currPoint = Input.mousePosition;
        Vector3 towardsVector = currPoint - _startPoint;

        float squareDistance = Vector3.SqrMagnitude(towardsVector);

        // For example, a move of (30, -10) gives 1000, which is above 400. Since |30| > |10| it
        // counts as horizontal, and a positive x raises the right event. Equal |x| and |y| fall
        // through to up or down.
        if(squareDistance > squareDistToDrag) {
            _alreadySwiped = true;

            // Swipe performed
            if(Math.Abs(towardsVector.x) > Math.Abs(towardsVector.y)) {
                if(towardsVector.x > 0) {
                    // Left when swipe right
                    ActionSwipedRight();
                }
                else {
                    // Right when swipe left
                    ActionSwipedLeft();
                }
            }
            else if(towardsVector.y > 0) {
                ActionSwipedUp();
            }
            else {
                ActionSwipedDown();
            }
        }
    }

    private void UpdateSizeAndPosition() {
        // The left-page corners are checked in the landscape branch, the only one that uses them.
        if(cpUpLeft == null || cpUpRight == null || cpDownLeft == null || cpDownRight == null) {
            return;
        }
        
        Vector3 newPos;
        Vector2 newSize;

        // In portrait the centre is the midpoint of cpDownLeft and cpUpRight. For example, (-2,-3)
        // and (2,3) give (0,0). The size is the span of the outermost corners, here 4 by 6.
        if(Camera.main.aspect < 1) {
            //Portrait
            newPos = new Vector3((cpUpRight.position.x - cpDownLeft.position.x) / 2f + cpDownLeft.position.x,
                                    (cpUpRight.position.y - cpDownLeft.position.y) / 2f + cpDownLeft.position.y,
                                    transform.position.z);
            newSize = new Vector2(Mathf.Max(cpUpRight.position.x, cpDownRight.position.x) - Mathf.Min(cpUpLeft.position.x, cpDownLeft.position.x),
                                  Mathf.Max(cpUpRight.position.y, cpUpLeft.position.y) - Mathf.Min(cpDownRight.position.y, cpDownLeft.position.y));
        }
        else {
            //Landscape
            if(cpUpLeftLeftPage == null || cpDownLeftLeftPage == null) {
                return;
            }
            // In landscape the left edge comes from the left-page corners, so the collider spans
            // both pages. The vertical centre still uses cpDownLeft, and z is kept.
            newPos = new Vector3((cpUpRight.position.x - cpDownLeftLeftPage.position.x) / 2f + cpDownLeftLeftPage.position.x,
                                    (cpUpRight.position.y - cpDownLeft.position.y) / 2f + cpDownLeft.position.y,
                                    transform.position.z);
            newSize = new Vector2(Mathf.Max(cpUpRight.position.x, cpDownRight.position.x) - Mathf.Min(cpUpLeftLeftPage.position.x, cpDownLeftLeftPage.position.x),
                                  Mathf.Max(cpUpRight.position.y, cpUpLeftLeftPage.position.y) - Mathf.Min(cpDownRight.position.y, cpDownLeftLeftPage.position.y));
        }
        
        transform.position = newPos;
        
        _collider2d.size = newSize;
    }

    private void ActionSwipedLeft() {
        // With no subscribers, the swipe is dropped without any effect.
        if(OnSwipeLeftHandler != null) {
            OnSwipeLeftHandler(gameObject);
        }
}

    private void ActionSwipedRight() {
        if(OnSwipeRightHandler != null) {
            OnSwipeRightHandler(gameObject);
        }
    }

    private void ActionSwipedUp() {
        if(OnSwipeUpHandler != null) {
            OnSwipeUpHandler(gameObject);
        }
    }

    private void ActionSwipedDown() {
        if(OnSwipeDownHandler != null) {
            OnSwipeDownHandler(gameObject);
        }
    }
}
