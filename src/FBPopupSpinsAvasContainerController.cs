/*
 * Single-category version of the leaves avatar row. It deduplicates the IDs, looks up each ID's
 * picture URL in the parse manager's friend list, activates one slot per ID up to the length of
 * `_spacings`, and loads an image only when a URL was found.
 */
using HM;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class FBPopupSpinsAvasContainerController : MonoBehaviour {
    [SerializeField] private GameObject[] _avas;
    [SerializeField] private HorizontalLayoutGroup _layGroup;
    [Space]
    [SerializeField] private float[] _spacings;

    public void CreateAvas(string[] fbIDs) {
        var friends = Toolbox.Instance.parseManager.fbFriends;
        if (friends == null || friends.Count == 0) {
            return;
        }

        fbIDs = fbIDs.Distinct().ToArray();

        int counter = 0;

        // `j` serves as both the ID index and the slot index, because all slots here come from one
        // array.
        for (int j = 0; j < fbIDs.Length && j < _spacings.Length; j++) {
            string url = string.Empty;
            for (int i = 0; i < friends.Count; i++) {
                if ((string)friends[i]["id"] == fbIDs[j]) {
                    url = friends[i]["picurl"] as string;
                    break;
                }
            }
            _avas[j].SetActive(true);
            if (!string.IsNullOrEmpty(url)) {
                _avas[j].GetComponent<BookFBAvaController>().LoadImage(url, fbIDs[j]);
            }
            counter++;
        }

        // `counter` equals the number of filled slots, so three friends select `_spacings[2]`.
        _layGroup.spacing = _spacings[counter - 1];
    }
}
