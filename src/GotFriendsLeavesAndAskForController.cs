/*
 * Shows one popup for two kinds of friend requests: leaves that friends sent to the player, and
 * friends asking the player for leaves. Start splits the friend IDs into three separate avatar
 * groups and fills in the two counters. The yes button adds the received leaves to the saved
 * total. If anyone asked, it sends leaves back through facebookManager and locks both buttons. The
 * popup then waits for facebookManager's sent or not-sent event, which it listens to only while
 * enabled, and closes from there.
 */
using System.Collections.Generic;
using System.Linq;
using HM;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GotFriendsLeavesAndAskForController : MonoBehaviour
{
	[SerializeField]
	FBPopupLeavesAvasContainerController _avasContainerCtrl;

	[Space]
	[SerializeField]
	Button _yesButton;
	[SerializeField]
	Button _closeButton;

	[Space]
	[SerializeField]
	GameObject _askBlock;
	[SerializeField]
	GameObject _sendBlock;
	[SerializeField]
	HorizontalLayoutGroup _askBlockLay;
	[SerializeField]
	HorizontalLayoutGroup _sendBlockLay;
	[SerializeField]
	TextMeshProUGUI _askNumber;
	[SerializeField]
	TextMeshProUGUI _sendNumber;

	// Hided in inspector
	[HideInInspector]
	public string[] friendIDsSend;
	/// <summary>
	/// Start, the counters and YesButtonPressed read friendIDsAsk and the friendIDsSend array
	/// above, so both need values before the first frame. Ask IDs may repeat.
	/// </summary>
	[HideInInspector]
	public string[] friendIDsAsk;
	[HideInInspector]
	public int leaves;
    [SerializeField]
    private PopupController _popupController;
    
    void Start () {
        UpdateAvas();
        UpdateNumbers();
    }

    /// <summary>
    /// Handlers are added here and removed in OnDisable, so send results reach OnSent and OnNotSend
    /// only while this popup is active.
    /// </summary>
    void OnEnable ()
    {
        HMSingleton<Toolbox>.Instance.facebookManager.onSentLeaves += OnSent;
        HMSingleton<Toolbox>.Instance.facebookManager.onNotSentLeaves += OnNotSend;
    }

    void OnDisable ()
    {
        HMSingleton<Toolbox>.Instance.facebookManager.onSentLeaves -= OnSent;
        HMSingleton<Toolbox>.Instance.facebookManager.onNotSentLeaves -= OnNotSend;        
    }

    /// <summary>
    /// Builds three groups: asked only, sent only, and both. Example: ask [a,b], send [b,c] gives
    /// both [b], ask-only [a], send-only [c]. A repeated ask ID lands in its group once per
    /// occurrence.
    /// </summary>
    void UpdateAvas ()
    {
        List<string> sForSend = new List<string>();
        List<string> sForAsk = new List<string>();
        List<string> both = new List<string>();

        for (int i = 0; i < friendIDsAsk.Length; i++)
        {
            if (friendIDsSend.Contains(friendIDsAsk[i]))
            {
                both.Add(friendIDsAsk[i]);
            }
            else
            {
                sForAsk.Add(friendIDsAsk[i]);
            }
        }

        // A send ID already placed in both is skipped, so no friend appears in both the send-only
        // and the shared group.
        for (int i = 0; i < friendIDsSend.Length; i++)
        {
            if (!both.Contains(friendIDsSend[i]))
            {
                sForSend.Add(friendIDsSend[i]);
            }
        }
        
        _avasContainerCtrl.CreateAvas(sForSend.ToArray(), sForAsk.ToArray(), both.ToArray());
    }

    void UpdateNumbers ()
    {
        // Duplicate ask IDs are counted once. The send counter shows the leaves amount, not the
        // number of sending friends.
        _askNumber.text = friendIDsAsk.Distinct().Count().ToString();
        _sendNumber.text = leaves.ToString();
    }

    public void YesButtonPressed ()
    {
        HMSingleton<Toolbox>.Instance.soundManager.PlayButtonSound();
        
        // Credits the received leaves only when someone actually sent some, then clears the stored
        // send requests.
        if (friendIDsSend.Length > 0)
        {
            HMSingleton<Toolbox>.Instance.popupManager.recieveButtonPos = _yesButton.transform.position;
            HMSingleton<Toolbox>.Instance.statePersister.AllLeaves += leaves;
            HMSingleton<Toolbox>.Instance.statePersister.TutorialRewardPotPassed = true;
            HMSingleton<Toolbox>.Instance.statePersister.LeavesNumberUpdated();
            HMSingleton<Toolbox>.Instance.facebookManager.ClearSavedSendRequests();
            HMSingleton<Toolbox>.Instance.facebookManager.UpdatePendingState(); 
        }
        
        // Sends leaves to every asker and disables both buttons, so the popup stays open until
        // OnSent or OnNotSend closes it.
        if (friendIDsAsk.Length > 0)
        {
            HMSingleton<Toolbox>.Instance.facebookManager.SendFriendLeaves(friendIDsAsk.ToList(), HMSingleton<Toolbox>.Instance.statePersister.LeavesToSend);
            _yesButton.interactable = false;
            _closeButton.interactable = false;
        }
        else
        {
           // No one asked, so the popup closes right after any leaves were credited.
           _popupController.ClosePressed();
        }
    }

    /// <summary>
    /// The send succeeded: clears the stored ask requests, queues the "sent" notice and closes the
    /// popup through the yes path.
    /// </summary>
    void OnSent (string[] ids)
    {
        HMSingleton<Toolbox>.Instance.facebookManager.ClearSavedAskForRequests();
        HMSingleton<Toolbox>.Instance.facebookManager.UpdatePendingState();
        HMSingleton<Toolbox>.Instance.popupManager.ShowFriendsSendWhenPossible();
        _popupController.YesPressed();
    }

    /// <summary>
    /// The send failed: queues the "not sent" notice and closes through the close path without
    /// clearing the ask requests.
    /// </summary>
    void OnNotSend ()
    {
        HMSingleton<Toolbox>.Instance.popupManager.ShowFriendsNotSendWhenPossible();
        _popupController.ClosePressed();
    }
}
