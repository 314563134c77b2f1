using UnityEngine;

/// <summary>
/// Draws the levels book's page edges: the edges of the pages already turned on the left, the
/// rest on the right. Each turn moves one edge across, as long as the side it comes from has one
/// left. The control points mark the top and bottom of a page.
/// </summary>
public class LevelsBookRebuilder : MonoBehaviour
{
    public Transform upControlPoint;
    public Transform downControlPoint;

    [Header("Page edges, from the spine outwards")]
    public GameObject[] leftEdges = new GameObject[0];
    public GameObject[] rightEdges = new GameObject[0];

    private int _turnedEdges;

    public float GetControlPointsHeight()
    {
        return upControlPoint.position.y - downControlPoint.position.y;
    }

    public void ChangeEdgesRightLeftNow()
    {
        if (_turnedEdges < rightEdges.Length)
        {
            _turnedEdges++;
        }
        UpdateEdges();
    }

    public void ChangeEdgesLeftRightNow()
    {
        if (_turnedEdges > 0)
        {
            _turnedEdges--;
        }
        UpdateEdges();
    }

    private void UpdateEdges()
    {
        for (int i = 0; i < leftEdges.Length; i++)
        {
            leftEdges[i].SetActive(i < _turnedEdges);
        }
        for (int i = 0; i < rightEdges.Length; i++)
        {
            rightEdges[i].SetActive(i < rightEdges.Length - _turnedEdges);
        }
    }
}
