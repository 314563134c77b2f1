/*
 * Rebuilds a horizontal row of friend avatars for one level pack. UpdateAvas scans the parse
 * manager's friend list and keeps friends whose "lolp" equals the pack index, up to
 * spacings.Length of them. It then clears the old children, spawns one avatar prefab per kept
 * friend and sets the layout spacing from the count.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class FBAvasContainerController : MonoBehaviour
{
    public GameObject fbAvaPrefab;
    public float[] spacings;

    private HorizontalLayoutGroup _layGroup;

    private void Awake()
    {
        _layGroup = GetComponent<HorizontalLayoutGroup>();
    }

    public void UpdateAvas(int levelPackIndex)
    {
        List<Dictionary<string, object>> friendsOnLevelPack = null;
        var fbFriends = Toolbox.Instance.parseManager.fbFriends;
        if (fbFriends == null || fbFriends.Count == 0)
        {
            ClearAvas();
            return;
        }
        for (var i = 0; i < fbFriends.Count; i++)
        {
            var friend = fbFriends[i];
            // The (int) cast unboxes, so "lolp" must hold a boxed int.
            if (!friend.ContainsKey("lolp") || (int)friend["lolp"] != levelPackIndex)
            {
                continue;
            }
            if (friendsOnLevelPack == null)
            {
                friendsOnLevelPack = new List<Dictionary<string, object>>();
            }
            if (friendsOnLevelPack.Count < spacings.Length)
            {
                friendsOnLevelPack.Add(friend);
            } else
            break;
        }
        
        ClearAvas();

        if (friendsOnLevelPack != null && friendsOnLevelPack.Count > 0)
        {
            // Spawned in reverse, so the first matching friend ends up last in the layout.
            for (var i = friendsOnLevelPack.Count - 1; i >= 0; i--)
            {
                var friend = friendsOnLevelPack[i];
                GameObject fbAvaInstance = Instantiate(fbAvaPrefab);
                fbAvaInstance.transform.SetParent(transform, false);
                fbAvaInstance.GetComponent<BookFBAvaController>().LoadImage(friend["picurl"] as string, friend["id"] as string);
            }
            // spacings is indexed by count minus one; for example, two avatars use spacings[1].
            _layGroup.spacing = spacings[friendsOnLevelPack.Count - 1];
        }
    }

    private void ClearAvas()
    {
        var allChildren = transform.Cast<Transform>().Select(child => child.gameObject).ToList();
        // Destroy takes effect at the end of the frame, so the old avatars remain children until
        // then.
        allChildren.ForEach(Destroy);
    }
}
