/*
 * Fills a game-promo block: an icon, an upper-cased name and a price label. The iOS path fetches
 * these fields from the iTunes lookup endpoint in a coroutine. The Google path takes them as
 * arguments. Both paths then hand the icon URL and tag to an AsyncImageLoader and widen the price
 * block to fit the text. OpenAppURL opens goURL, which is set from outside.
 */
using System.Collections;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class AsyncIconBlockLoader : MonoBehaviour
{
    public string iTunesURL = @"https://itunes.apple.com/lookup?id=";
    public string googleURL = @"https://itunes.apple.com/lookup?id=";
    public AsyncImageLoader imageLoader;
    public Text gameName;
    public Text gamePrice;
    public RectTransform priceBlock;

    [HideInInspector] public string goURL;

    private string _tag;
    private string _gameName;
    private float _gamePrice;
    private string _gameIconUrl;
    private string _gameURL;

    public void LoadIconBlockGoogle(string tag, string name, string urlTemplate, float price)
    {
        _tag = tag;
        // The icon URL is the template followed by the tag and ".png", e.g. template ".../icons/"
        // with tag "abc" gives ".../icons/abc.png". The tag also serves as the image cache key.
        _gameIconUrl = urlTemplate + tag + ".png";
        _gameName = name;
        _gamePrice = price;
        LoadBlockGoogleCycle();
    }

    public void LoadIconBlockIOS(string tag)
    {
        _tag = tag;
        StartCoroutine(LoadBlockIOSCycle());
    }

    IEnumerator LoadBlockIOSCycle()
    {
        // The tag is appended as the lookup id. The coroutine resumes only after the request
        // finishes.
        var wwwObject = new WWW(iTunesURL + _tag);
        yield return wwwObject;
        
        JSONNode parsedData = SimpleJSON.JSON.Parse(wwwObject.text);

        if (parsedData != null)
        {
            // With zero results the name, price and icon fields keep whatever values they held
            // before, so the UI below shows stale or default data.
            if (parsedData["resultCount"].AsInt > 0)
            {
                _gameName = parsedData["results"][0]["trackName"];
                _gameName = _gameName.ToUpper();
                _gamePrice = parsedData["results"][0]["price"].AsFloat;
                _gameIconUrl = parsedData["results"][0]["artworkUrl512"];
                _gameURL = parsedData["results"][0]["trackViewUrl"];
            }

            // Without an image loader, neither the icon nor any text is updated.
            if (imageLoader != null)
            {
                imageLoader.LoadImage(_gameIconUrl, _tag);
                gameName.text = _gameName;
                
                // A price of exactly 0 shows the localized "Free" term in upper case instead of a
                // number.
                if (_gamePrice == 0)
                {
                    gamePrice.text = I2.Loc.ScriptLocalization.Free.ToUpper();
                }
                else
                {
                    gamePrice.text = _gamePrice.ToString();
                }
                UpdatePriceBlockSize();
            }


        }
    }

    void LoadBlockGoogleCycle()
    {
        if (imageLoader != null)
        {
            imageLoader.LoadImage(_gameIconUrl, _tag);
            gameName.text = _gameName;
			
            if (_gamePrice == 0)
            {
                gamePrice.text = I2.Loc.ScriptLocalization.Free.ToUpper();
            }
            else
            {
                gamePrice.text = _gamePrice.ToString();
            }
            UpdatePriceBlockSize();
        }
    }

    public void OpenAppURL()
    {
        // A null or empty goURL does nothing.
        if (!string.IsNullOrEmpty(goURL))
        {
            Application.OpenURL(goURL);
        }
    }

    private void UpdatePriceBlockSize()
    {
        Vector2 priceBlockDef = priceBlock.sizeDelta;
        Vector2 priceTextSize = gamePrice.GetComponent<RectTransform>().sizeDelta;

        // The width is the price text width plus 85, but never below 165. For example, text 100
        // wide gives 185, and text 60 wide gives 165. Only x changes; the block's height is kept.
        priceBlockDef.x = Mathf.Max(165, priceTextSize.x + 85);

        priceBlock.sizeDelta = priceBlockDef;
    }

}
