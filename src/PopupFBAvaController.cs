/*
 * Shows a friend's avatar in a popup with one of three mutually exclusive markers for send, ask,
 * or both. LoadImage starts the image load through the optional AsyncImageLoader, passing true as
 * the third argument, and then activates only the marker that matches the given state.
 */
using UnityEngine;

public class PopupFBAvaController : MonoBehaviour
{
    [SerializeField]
    private AsyncImageLoader _loader;
    [SerializeField]
    private GameObject _sendPic;
    [SerializeField]
    private GameObject _askPic;
    [SerializeField]
    private GameObject _sendaskPic;

    public enum FBLeavesAVAState
    {
        Send,
        Ask,
        SendAsk
    }

    public void LoadImage(string imgUrl, string fbid, FBLeavesAVAState state)
    {
        if (_loader != null)
        {
            _loader.LoadImage(imgUrl, fbid, true);
        }
        SetState(state);
    }

    private void SetState(FBLeavesAVAState state)
    {
        // Each case turns on exactly one marker and turns off the other two.
        switch (state)
        {
            case FBLeavesAVAState.Ask:
                _sendaskPic.SetActive(false);
                _askPic.SetActive(true);
                _sendPic.SetActive(false);
                break;
            case FBLeavesAVAState.Send:
                _sendaskPic.SetActive(false);
                _askPic.SetActive(false);
                _sendPic.SetActive(true);
                break;
            case FBLeavesAVAState.SendAsk:
                _sendaskPic.SetActive(true);
                _askPic.SetActive(false);
                _sendPic.SetActive(false);
                break;
        }
    }
}
