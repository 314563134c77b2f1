using UnityEngine;

/// <summary>
/// Destroys its object removeTime seconds after StartRemoveTimer, for effects (potions, chips)
/// that fly off and are not needed afterwards.
/// </summary>
public class RemoveObject : MonoBehaviour
{
    public float removeTime = 1f;

    public void StartRemoveTimer()
    {
        Destroy(gameObject, removeTime);
    }
}
