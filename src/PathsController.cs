/*
 * Places and scales decorative path sprites over one page or a spread of two pages, and reports
 * the scale it used. UpdatePaths first hides every sprite and resets its scale through
 * DisableAllPAths. For one page it then shows one vertical sprite; for two pages it shows a right
 * and a left sprite. Each sprite is picked by page number modulo its array length, and its
 * position is shifted by an offset given as a fraction of fitSize. The sprites it shows are kept
 * for the CurrentLeftPath and CurrentRightPath getters.
 */
using UnityEngine;

public class PathsController : MonoBehaviour {
    public GameObject[] vertPaths;
    public Vector2[] vertPathsOffset;

    public GameObject[] leftPaths;
    public Vector2[] leftPathsOffset;

    public GameObject[] rightPaths;
    public Vector2[] rightPathsOffset;

    [Space]
    [SerializeField] float _pageButtonsYoffsetLandscapeIphone;
    [SerializeField] float _pageButtonsYoffsetLandscapeIphonex;

    GameObject _currentLeftPath;
    GameObject _currentRightPath;

    public GameObject CurrentRightPath { get { return _currentRightPath; } }
    public GameObject CurrentLeftPath { get { return _currentLeftPath; } }

    public float UpdatePaths(int numberOfPages,
                             int pageNumber,
                             Vector3 pageRightPosition,
                             Vector3 pageLeftPosition,
                             Vector2 fitSize) {
        GameObject currentLeftPath = null;
        GameObject currentRightPath = null;

        // Any other page count returns 1 at once: the sprites and the current-path fields keep
        // their previous state.
        if (numberOfPages != 1 && numberOfPages != 2)
            return 1f;

        DisableAllPAths();

        float scale = 1f;

        if (numberOfPages == 1) {
            // Wraps page numbers onto the array. For example, page 7 with 3 vertical sprites uses
            // index 1. pageNumber must not be negative, or the index is negative too.
            int pathNumber = pageNumber % vertPaths.Length;
            // The offset array is read with the same index, so it needs at least as many entries
            // as vertPaths.
            Vector2 offset = vertPathsOffset[pathNumber];
            // Offsets scale with fitSize. For example, fitSize (4,6) and offset (0.5,-0.1) move
            // the sprite by (2,-0.6).
            pageRightPosition.x += fitSize.x * offset.x;
            pageRightPosition.y += fitSize.y * offset.y;
            currentRightPath = vertPaths[pathNumber];
            currentRightPath.transform.position = pageRightPosition;

            // Bounds are read after DisableAllPAths has reset localScale to one, so the scale is
            // worked out from the unscaled sprite and does not build up across calls.
            Vector2 rightBgSpriteSize = currentRightPath.GetComponent<SpriteRenderer>().bounds.size;
            // Picks a fit-inside scale from the tighter axis. A 8x6 sprite in a 4x6 fit gives
            // ratios 2 and 1, so the scale is 4/8=0.5 and the sprite becomes 4x3.
            if (rightBgSpriteSize.x / fitSize.x > rightBgSpriteSize.y / fitSize.y)
                scale = fitSize.x / rightBgSpriteSize.x;
            else
                scale = fitSize.y / rightBgSpriteSize.y;

            currentRightPath.transform.localScale = new Vector3(scale, scale, 1f);
            currentRightPath.SetActive(true);

        } else {
            int leftPathNumber = pageNumber % leftPaths.Length;
            int rightPathNumber = pageNumber % rightPaths.Length;

            Vector2 rightOffset = rightPathsOffset[rightPathNumber];
            Vector2 leftOffset = leftPathsOffset[leftPathNumber];

            pageRightPosition.x += fitSize.x * rightOffset.x;
            pageRightPosition.y += fitSize.y * rightOffset.y;

            pageLeftPosition.x += fitSize.x * leftOffset.x;
            pageLeftPosition.y += fitSize.y * leftOffset.y;

            // Adds an extra vertical shift on wide screens in the two-page layout only. An aspect
            // above 2 takes the first field, one above 1.5 takes the second, and anything narrower
            // gets no shift.
            if (Camera.main.aspect > 2) {
                pageLeftPosition.y += _pageButtonsYoffsetLandscapeIphonex;
                pageRightPosition.y += _pageButtonsYoffsetLandscapeIphonex;
            } else if (Camera.main.aspect > 1.5) {
                pageLeftPosition.y += _pageButtonsYoffsetLandscapeIphone;
                pageRightPosition.y += _pageButtonsYoffsetLandscapeIphone;
            }

            currentRightPath = rightPaths[rightPathNumber];
            currentRightPath.transform.position = pageRightPosition;

            // The scale comes from the right sprite alone and is reused for the left one, so both
            // halves of the spread match.
            Vector2 rightBgSpriteSize = currentRightPath.GetComponent<SpriteRenderer>().bounds.size;
            if (rightBgSpriteSize.x / fitSize.x > rightBgSpriteSize.y / fitSize.y)
                scale = fitSize.x / rightBgSpriteSize.x;
            else
                scale = fitSize.y / rightBgSpriteSize.y;

            currentRightPath.transform.localScale = new Vector3(scale, scale, 1f);

            currentRightPath.SetActive(true);

            currentLeftPath = leftPaths[leftPathNumber];
            currentLeftPath.transform.position = pageLeftPosition;
            currentLeftPath.transform.localScale = new Vector3(scale, scale, 1f);
            currentLeftPath.SetActive(true);
        }

        // In the one-page layout the left path is stored as null.
        _currentRightPath = currentRightPath;
        _currentLeftPath = currentLeftPath;

        return scale;
    }

    /// <summary>
    /// Resetting localScale here is what lets UpdatePaths measure unscaled bounds.
    /// </summary>
    public void DisableAllPAths() {
        foreach (var item in rightPaths) {
            item.SetActive(false);
            item.transform.localScale = Vector3.one;
        }
        foreach (var item in leftPaths) {
            item.SetActive(false);
            item.transform.localScale = Vector3.one;
        }
        foreach (var item in vertPaths) {
            item.SetActive(false);
            item.transform.localScale = Vector3.one;
        }
    }
}
