/*
 * Fills one row with a user's score and position. It marks the row when it belongs to the viewer
 * and starts an asynchronous picture load keyed by URL and id.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollFBUserController : MonoBehaviour {
    [Header("Childen")]
    public AsyncImageLoader imageLoader;
    public Text scoreText;
    public Text lpIndex;
    public GameObject samePackFrame;

    public Image lpIndexBG;
    public Color lpIndexBGsamePackColor;

    string _fbId;
    string _imageURL;

    public void Setup(string imageURL, string fbID, int score, int position, bool selfPosition) {
        _imageURL = imageURL;
        _fbId = fbID;

        scoreText.text = score.ToString();
        lpIndex.text = position.ToString();

        // The highlight is only ever switched on, so a reused row keeps it from an earlier Setup.
        if (selfPosition) {
            MarkSelfLevelPack();
        }

        LoadUserPic();
    }

    void LoadUserPic() {
        // An empty or null URL skips the load and leaves whatever image is already shown.
        if (!string.IsNullOrEmpty(_imageURL)) {
            imageLoader.LoadImage(_imageURL, _fbId, true);
        }
    }

    void MarkSelfLevelPack() {
        samePackFrame.SetActive(true);
        lpIndexBG.color = lpIndexBGsamePackColor;
    }
}
