using UnityEngine;

/// <summary>
/// Arrow drawn between two picked tiles. The sprite points up; ArrowDirection turns it in steps
/// of 45 degrees, clockwise in the order of Direction.
/// </summary>
public class LightArrowController : MonoBehaviour
{
    public enum Direction
    {
        Up,
        RightUp,
        Right,
        RightDown,
        Down,
        LeftDown,
        Left,
        LeftUp
    }

    private Direction _arrowDirection;

    public Direction ArrowDirection
    {
        get { return _arrowDirection; }
        set
        {
            _arrowDirection = value;
            transform.localEulerAngles = new Vector3(0f, 0f, -45f * (int)_arrowDirection);
        }
    }
}
