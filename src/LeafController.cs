using DG.Tweening;
using UnityEngine;

/// <summary>
/// Leaf given for a bonus word. MainGameManager sets pot and potPosToFly right after creating it;
/// it flies there in timeToFly, is caught by the pot's PotButtonController and goes away.
/// </summary>
public class LeafController : MonoBehaviour
{
    public float timeToFly = 1f;

    [HideInInspector]
    public Transform pot;
    [HideInInspector]
    public Vector3 potPosToFly;

    private void Start()
    {
        // The target comes from a screen point, so its depth is not the leaf's; the leaf keeps its own.
        Vector3 target = new Vector3(potPosToFly.x, potPosToFly.y, transform.position.z);
        transform.DOMove(target, timeToFly).SetEase(Ease.InOutQuad).OnComplete(() =>
        {
            pot.GetComponent<PotButtonController>().CatchLeaf();
            Destroy(gameObject);
        });
    }
}
