using UnityEngine;

/// <summary>
/// Keeps a child's renderer orderOffset sorting steps above the nearest SpriteRenderer above it
/// (the tile), so the letter, fog, ice and timer follow the tile when its order changes. A
/// negative offset keeps a part (a shadow) below the tile.
/// </summary>
public class SortOrderMover : MonoBehaviour
{
    public int orderOffset = 1;

    public void UpdateSoringOrderNow()
    {
        GetComponent<Renderer>().sortingOrder = transform.parent.GetComponentInParent<SpriteRenderer>().sortingOrder + orderOffset;
    }
}
