/*
 * Popup that lists friends who asked for leaves and lets the player send leaves to all of them.
 * `friendIDs` must be assigned before `Start`, which builds the avatar row from it and fills in
 * the localized text. Pressing yes sends leaves through the Facebook manager and locks both
 * buttons. The outcome then arrives through the manager's sent and not-sent events, which this
 * popup listens to only while enabled. Either outcome queues a follow-up popup and closes this
 * one.
 */
using HM;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GotFriendsAskForController : MonoBehaviour {

    [SerializeField] private FBPopupSpinsAvasContainerController _avasContainerCtrl;

    [SerializeField] private Text youGotText;
    [SerializeField] private PopupController _popupController;
    [SerializeField] private Button _yesButton;
    [SerializeField] private Button _closeButton;

    [HideInInspector]
    public string[] friendIDs;

    void Start () {
        UpdateAvas();

        youGotText.text = I2.Loc.ScriptLocalization.Popups.FriendsAsked.ToUpper();
        // The plural word is chosen from the raw array length, before the avatar row removes
        // duplicate IDs.
        youGotText.text = youGotText.text.Replace("{[FREELEAVES]}", friendIDs.Length > 1 ? I2.Loc.ScriptLocalization.Popups.Leaves.ToUpper() : I2.Loc.ScriptLocalization.Popups.ALeaf.ToUpper());
    }

    void OnEnable() {
        // Subscribing on enable and unsubscribing on disable means only an active popup reacts to
        // the send result.
        Toolbox.Instance.facebookManager.onSentLeaves += OnSent;
        Toolbox.Instance.facebookManager.onNotSentLeaves += OnNotSend;
    }

    void OnDisable() {
        Toolbox.Instance.facebookManager.onSentLeaves -= OnSent;
        Toolbox.Instance.facebookManager.onNotSentLeaves -= OnNotSend;
    }

    private void UpdateAvas() {
        _avasContainerCtrl.CreateAvas(friendIDs);
    }

    public void YesPressed() {
        Toolbox.Instance.soundManager.PlayButtonSound();
        Toolbox.Instance.facebookManager.SendFriendLeaves(friendIDs.ToList(), Toolbox.Instance.statePersister.LeavesToSend);
        // Both buttons stay locked until a result event closes the popup, so a second send cannot
        // start while one is pending.
        _yesButton.interactable = false;
        _closeButton.interactable = false;
    }

    private void OnSent(string[] ids) {
        // On success, saved ask-for requests are cleared and the pending state is refreshed before
        // the success popup is queued and this popup closes through its yes path.
        Toolbox.Instance.facebookManager.ClearSavedAskForRequests();
        Toolbox.Instance.facebookManager.UpdatePendingState();
        Toolbox.Instance.popupManager.ShowFriendsSendWhenPossible();
        _popupController.YesPressed();
    }

    private void OnNotSend() {
        // On failure, the not-sent popup is queued and this popup closes through its close path
        // rather than its yes path.
        Toolbox.Instance.popupManager.ShowFriendsNotSendWhenPossible();
        _popupController.ClosePressed();
    }

}
