using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Lives on the scene object named "RotationManager" (TutorialManager finds it by that name).
/// Raises onRotateNow once each time the device turns to another orientation; Unknown (lying
/// flat) keeps the last one.
/// </summary>
public class RotationManager : MonoBehaviour
{
    public UnityEvent onRotateNow = new UnityEvent();

    private DeviceOrientation _orientation;

    private void Awake()
    {
        _orientation = Input.deviceOrientation;
    }

    private void Update()
    {
        DeviceOrientation current = Input.deviceOrientation;
        if (current != DeviceOrientation.Unknown && current != _orientation)
        {
            _orientation = current;
            onRotateNow.Invoke();
        }
    }
}
