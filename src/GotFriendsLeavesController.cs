/*
 * Shows a popup for daily leaves received from friends. Start builds the friends' avatars and the
 * caption text. The yes button credits the leaves to the saved total, records the button position
 * with popupManager, and clears the stored send requests.
 */
using HM;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class GotFriendsLeavesController : MonoBehaviour {

	[SerializeField]
	FBPopupSpinsAvasContainerController _avasContainerCtrl;
	[SerializeField] Text youGotText;
	[SerializeField] Transform yesButton;

	[HideInInspector] public string[] friendIDs;
	[HideInInspector] public int leaves;
	
	void Start () {
		UpdateAvas();
		youGotText.text = ScriptLocalization.Popups.YouGetDailyLeavesFrom.ToUpper();
		// The placeholder takes the plural word when more than one friend sent leaves, and the
		// singular word for one or none.
		youGotText.text = youGotText.text.Replace("{[FREELEAVES]}", friendIDs.Length > 1 ? ScriptLocalization.Popups.Leaves.ToUpper() : ScriptLocalization.Popups.ALeaf.ToUpper());
	}

	void UpdateAvas ()
	{
		_avasContainerCtrl.CreateAvas(friendIDs);
	}

	public void YesButtonPressed ()
	{
		HMSingleton<Toolbox>.Instance.popupManager.recieveButtonPos = yesButton.position;
		HMSingleton<Toolbox>.Instance.statePersister.AllLeaves += leaves;
		HMSingleton<Toolbox>.Instance.statePersister.LeavesNumberUpdated();
		HMSingleton<Toolbox>.Instance.facebookManager.ClearSavedSendRequests();
		HMSingleton<Toolbox>.Instance.facebookManager.UpdatePendingState(); 
	}
}
