/*
 * Shows how many players are on a given page as a shortened number plus a localized players word.
 * The count is re-read when SetCurrentPage is called and whenever the parse manager's
 * onPageNumberUpdated fires while the object is enabled. Nothing is shown until a page of 0 or
 * above is set. With disableIfZero, the icon and text hide for an empty page.
 */
using UnityEngine;
using UnityEngine.UI;

public class PeopleIndicatorController : MonoBehaviour
{
    [SerializeField]
    private Text numberText;
    [SerializeField]
    private Image _image;

    [SerializeField]
    private bool disableIfZero;

    /// <summary>
    /// -1 means no page has been set yet; UpdatePeopleNumberOnPage returns early until one is.
    /// </summary>
    private int _currentPage = -1;
    private int _numberOnPage;
    private ParseManager _pm;

    void OnEnable()
    {
        Toolbox.Instance.parseManager.onPageNumberUpdated.AddListener(UpdatePeopleNumberOnPage);
    }
    
    void OnDisable()
    {
        if (Toolbox.Instance != null)
        {
            Toolbox.Instance.parseManager.onPageNumberUpdated.RemoveListener(UpdatePeopleNumberOnPage);
        }
    }

    public void SetCurrentPage(int page)
    {
        _currentPage = page;
        UpdatePeopleNumberOnPage();
    }

    private void UpdatePeopleNumberOnPage()
    {
        if (_currentPage < 0)
        {
            return;
        }
        if (_pm == null)
        {
            _pm = Toolbox.Instance.parseManager;
        }
        _numberOnPage = _pm.GetNumberOfPlayersOnPage(_currentPage);
        if (disableIfZero && _numberOnPage == 0)
        {
            _image.enabled = false;
            numberText.enabled = false;
        }
        else
        {
            _image.enabled = true;
            numberText.enabled = true;
        }
        // From 1000 up the count is abbreviated, and the word takes the form chosen for 5.
        if (_numberOnPage < 1000)
        {
            numberText.text = GetStringForNumber(_numberOnPage) + " " + WWConstants.PlayersStringForNumber(_numberOnPage).ToUpper();
        }
        else
        {
            numberText.text = GetStringForNumber(_numberOnPage) + " " + WWConstants.PlayersStringForNumber(5).ToUpper();
        }
    }

    private string GetStringForNumber(int number)
    {
        string strNumber;
        // Integer division truncates: 1999 gives "1K" and 2500000 gives "2M".
        if (number > 999 && number <= 999999)
        {
            number = number / 1000;
            strNumber = number + "K";
        }
        else if (number > 999999)
        {
            number = number / 1000000;
            strNumber = number + "M";
        }
        else
        {
            strNumber = number.ToString();
        }
        return strNumber;
    }
}
