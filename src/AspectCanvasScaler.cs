/*
 * On enable, sets the sibling CanvasScaler's matchWidthOrHeight from the main camera's aspect and
 * the reported device orientation: 1 (match height) when the landscape flag is raised, otherwise 0
 * (match width).
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasScaler))]
public class AspectCanvasScaler : MonoBehaviour
{
    public AspectCanvasScaler() { }

    void Start()
    {
        
    }

    void OnEnable()
    {
        CanvasScaler scaler = GetComponent<CanvasScaler>();
        bool landscape = false;
        Debug.Log(Camera.main.aspect.ToString());
        // The flag is raised for aspect above 0.7 in either portrait orientation, for aspect below
        // 1.4 in either landscape orientation, or for aspect above 0.7 with unknown orientation.
        // For example, aspect 0.75 in Portrait matches height. FaceUp and FaceDown fall through to
        // matching width.
        if (Camera.main.aspect > 0.7f &&
            (Input.deviceOrientation == DeviceOrientation.Portrait ||
             Input.deviceOrientation == DeviceOrientation.PortraitUpsideDown))
        {
            landscape = true;
        }
        else if (Camera.main.aspect < 1.4f &&
                 (Input.deviceOrientation == DeviceOrientation.LandscapeRight ||
                  Input.deviceOrientation == DeviceOrientation.LandscapeLeft))
        {
            landscape = true;
        }
        else if (Camera.main.aspect > 0.7f && Input.deviceOrientation == DeviceOrientation.Unknown)
        {
            landscape = true;
        }
        
        if (landscape)
        {
            scaler.matchWidthOrHeight = 1;
        }
        else
        {
            scaler.matchWidthOrHeight = 0;
        }
    }
}
