using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows "current/total" with the current page counted from 1, for example page 0 of 5 as "1/5".
/// </summary>
public class PagesIndicatorController : MonoBehaviour
{
    public Text pageText;

    [Header("Anchors")]
    public Transform leftAnchor;

    public Transform rightAnchor;
    public Transform vertAnchor;

    private int _pagesNumber;
    private int _currentPage = 1;

    public void RePositionViaAnchors()
    {
        // Centred horizontally between the two anchors, at the height of the vertical anchor.
        transform.position = new Vector3((rightAnchor.position.x - leftAnchor.position.x) / 2 + leftAnchor.position.x,
            vertAnchor.position.y,
            transform.position.z);
    }

    public void SetPagesNumber(int pagesNumber)
    {
        if (pagesNumber != _pagesNumber)
        {
            _pagesNumber = pagesNumber;
            // A new page count resets the display to the first page, and the text takes the new
            // count even when the first page is already shown.
            _currentPage = -1;
            SetCurrentPage(0);
        }
    }

    public void SetCurrentPage(int page)
    {
        // Repeating the same page does not rewrite the text.
        if (page == _currentPage)
        {
            return;
        }
        _currentPage = page;
        pageText.text = (_currentPage + 1) + "/" + _pagesNumber;
    }
}
