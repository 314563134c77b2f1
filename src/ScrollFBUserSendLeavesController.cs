/*
 * Ties a toggle to a user id and picture. Tapped flips the toggle, and OnValueChanged raises
 * OnFBIconToggle without passing the state, so listeners read IsOn.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ScrollFBUserSendLeavesController : MonoBehaviour {
    [Header("Childen")]
    [SerializeField] AsyncImageLoader _imageLoader;
    [SerializeField] Toggle _toggle;

    public bool IsOn { 
        get { return _toggle.isOn; } 
        set { _toggle.isOn = value; }
    }

    public string fbId;

    public event Action OnFBIconToggle;

    string _imageURL;

    public void Setup(string imageURL, string fbID) {
        _imageURL = imageURL;
        fbId = fbID;

        LoadUserPic();
    }

    /// <summary>
    /// The ison argument is ignored; subscribers query IsOn instead.
    /// </summary>
    public void OnValueChanged(bool ison) {
        OnFBIconToggle?.Invoke();
    }

    public void Tapped() {
        _toggle.isOn = !_toggle.isOn;
    }

    void LoadUserPic() {
        // With no URL, no picture request is made.
        if (!string.IsNullOrEmpty(_imageURL)) {
            _imageLoader.LoadImage(_imageURL, fbId, true);
        }
    }
}
