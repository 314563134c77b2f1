/*
 * Shifts a set of buttons by one of four serialized offsets, chosen from the main camera's aspect
 * ratio. Each button's local position is captured once in Awake. Every reposition adds the chosen
 * offset to that captured base, so calling RepositionNow again after a resize replaces the old
 * offset instead of stacking on it. Start repositions automatically unless repositionAtStart is
 * off.
 */
using UnityEngine;

public class ButtonBlockController : MonoBehaviour
{
    //Component references
    [SerializeField]
    private Transform[] _buttonsToMove;
    [SerializeField]
    private Vector3 _portraitOffset;
    [SerializeField]
    private Vector3 _portraitOffsetIpx;
    [SerializeField]
    private Vector3 _landscapeOffset;
    [SerializeField]
    private Vector3 _landscapeOffsetIpx;
    //Private vars
    private Camera _mainCamera;
    /// <summary>
    /// Base positions taken in Awake. Offsets are always applied to these, never to the current
    /// position.
    /// </summary>
    private Vector3[] _buttonDefLocalPositions;
    [Space]
    [SerializeField]
    private bool repositionAtStart = true;

    private void Awake()
    {
        _mainCamera = Camera.main;
        _buttonDefLocalPositions = new Vector3[_buttonsToMove.Length];
        for (int i = 0; i < _buttonsToMove.Length; i++)
        {
            _buttonDefLocalPositions[i] = _buttonsToMove[i].localPosition;
        }
    }

    private void Start()
    {
        if (repositionAtStart)
        {
            RepositionNow();
        }
    }

    private enum States
    {
        Portrait,
        Landscape,
        PortraitIphoneX,
        LandscapeIPhoneX
    }
    
    public void RepositionNow()
    {
        // The cached camera is fetched again when null, e.g. after it was destroyed.
        if (_mainCamera == null)
        {
            _mainCamera = Camera.main;
        }

        States state = States.Portrait;

        // Thresholds are checked in order: below 0.5 gives PortraitIphoneX, below 1 gives
        // Portrait, above 2 gives LandscapeIPhoneX, and above 1 gives Landscape. An aspect of
        // exactly 1 keeps the Portrait default, and exactly 2 counts as Landscape. For example,
        // aspect 0.46 selects the portrait iPhone X offset.
        if (_mainCamera.aspect < 0.5)
        {
           state =  States.PortraitIphoneX;
        } else if (_mainCamera.aspect < 1)
        {
            state = States.Portrait;
        } else if (_mainCamera.aspect > 2)
        {
            state = States.LandscapeIPhoneX;
        } else if (_mainCamera.aspect > 1)
        {
            state = States.Landscape;
        }
        switch (state)
        {
            case States.Portrait:

                for (int i = 0; i < _buttonsToMove.Length; i++)
                {
                    _buttonsToMove[i].localPosition = _buttonDefLocalPositions[i] + _portraitOffset;
                }

                break;
            case States.Landscape:
                
                for (int i = 0; i < _buttonsToMove.Length; i++)
                {
                    _buttonsToMove[i].localPosition = _buttonDefLocalPositions[i] + _landscapeOffset;
                }

                break;
            case States.PortraitIphoneX:
                for (int i = 0; i < _buttonsToMove.Length; i++)
                {
                    _buttonsToMove[i].localPosition = _buttonDefLocalPositions[i] + _portraitOffsetIpx;
                }

                break;
            case States.LandscapeIPhoneX:
                for (int i = 0; i < _buttonsToMove.Length; i++)
                {
                    _buttonsToMove[i].localPosition = _buttonDefLocalPositions[i] + _landscapeOffsetIpx;
                }

                break;
            default:
                throw new System.ArgumentOutOfRangeException();
        }
    }
}
