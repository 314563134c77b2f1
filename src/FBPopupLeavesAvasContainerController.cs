/*
 * Fills a fixed row of avatar slots with friends' pictures drawn from three ID categories, then
 * sets the horizontal layout spacing according to how many slots were filled. Each ID array is
 * deduplicated on its own. The arrays are then handled in a fixed order: "both" first, then
 * "send", then "ask". One slot counter runs across all three loops, so each category takes the
 * next free slots and filling stops once the counter reaches the length of `_spacings`. Each ID's
 * picture URL comes from a linear search of the parse manager's friend list. A slot is activated
 * even when no URL is found, but an image is loaded only when one exists.
 */
using DG.Tweening;
using HM;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class FBPopupLeavesAvasContainerController : MonoBehaviour {
    [SerializeField] private GameObject[] _avas;
    [SerializeField] private HorizontalLayoutGroup _layGroup;
    [Space]
    [SerializeField] private float[] _spacings;

    public void CreateAvas(string[] fbIDsSend, string[] fbIDsAsk, string[] fbIDsBoth) {
        var friends = Toolbox.Instance.parseManager.fbFriends;
        if (friends == null || friends.Count == 0) {
            return;
        }

        // Deduplication only removes repeats within one array; an ID present in two arrays still
        // takes two slots.
        fbIDsSend = fbIDsSend.Distinct().ToArray();
        fbIDsAsk = fbIDsAsk.Distinct().ToArray();
        fbIDsBoth = fbIDsBoth.Distinct().ToArray();

        int counter = 0;

        // `counter` is not reset between loops, so "send" avatars start right after the last
        // "both" avatar.
        for (int j = 0; j < fbIDsBoth.Length && counter < _spacings.Length; counter++, j++) {
            string url = string.Empty;
            for (int i = 0; i < friends.Count; i++) {
                if ((string)friends[i]["id"] == fbIDsBoth[j]) {
                    url = friends[i]["picurl"] as string;
                    break;
                }
            }
            _avas[counter].SetActive(true);
            if (!string.IsNullOrEmpty(url)) {
                _avas[counter].GetComponent<PopupFBAvaController>().LoadImage(url, fbIDsBoth[j], PopupFBAvaController.FBLeavesAVAState.SendAsk);
            }
        }

        for (int j = 0; j < fbIDsSend.Length && counter < _spacings.Length; counter++, j++) {
            string url = string.Empty;
            for (int i = 0; i < friends.Count; i++) {
                if ((string)friends[i]["id"] == fbIDsSend[j]) {
                    url = friends[i]["picurl"] as string;
                    break;
                }
            }
            _avas[counter].SetActive(true);
            if (!string.IsNullOrEmpty(url)) {
                _avas[counter].GetComponent<PopupFBAvaController>().LoadImage(url, fbIDsSend[j], PopupFBAvaController.FBLeavesAVAState.Send);
            }
        }

        for (int j = 0; j < fbIDsAsk.Length && counter < _spacings.Length; counter++, j++) {
            string url = string.Empty;
            for (int i = 0; i < friends.Count; i++) {
                if ((string)friends[i]["id"] == fbIDsAsk[j]) {
                    url = friends[i]["picurl"] as string;
                    break;
                }
            }
            _avas[counter].SetActive(true);
            if (!string.IsNullOrEmpty(url)) {
                _avas[counter].GetComponent<PopupFBAvaController>().LoadImage(url, fbIDsAsk[j], PopupFBAvaController.FBLeavesAVAState.Ask);
            }
        }

        // Example: two "both" IDs and one "send" ID leave `counter` at 3, so the spacing used is
        // `_spacings[2]`.
        _layGroup.spacing = _spacings[counter - 1];
    }
}
