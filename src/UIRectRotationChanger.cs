/*
 * Switches its RectTransform between a landscape and a portrait layout based on the shape of a
 * reference canvas RectTransform. A canvas wider than tall selects landscape; any other shape,
 * including square, selects portrait. When the component is added or reset in the editor, Reset
 * stores the current rect into the slot that matches the canvas shape. Unlike
 * UIRectPositionChanger, it remembers no orientation, so every RepositionNow call from Start or
 * from the repeating poll rewrites the rect even when nothing changed. No events are raised and no
 * layout rebuild follows.
 */
using System;
using EasyButtons;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class UIRectRotationChanger : MonoBehaviour
{
    [Serializable]
    public class RectPosition
    {
        public Vector2 anchoredPosition;
        public Vector2 anchorMin;

        public Vector2 anchorMax;
        public Vector2 offsetMax;

        public Vector2 offsetMin;

        public Vector2 pivot;
        public Vector2 sizeDelta;
    }

    /// <summary>
    /// Orientation source: its sizeDelta width and height are compared, and while it is null
    /// RepositionNow does nothing.
    /// </summary>
    [Header("Rotations")] public RectTransform mainCanvas;

    public RectPosition landscapePosition;

    public RectPosition portraitPosition;

    [Header("Options")] [SerializeField] private bool repositionAtStart;

    [SerializeField] private bool startAutoCheckAtStart;

    /// <summary>
    /// Defaults to 0.1 s when left unset in the inspector, as InvokeRepeating needs a positive
    /// repeat rate for the polling.
    /// </summary>
    [SerializeField] private float checkPeriod = 0.1f;

    private RectTransform _rt;

    private void Awake()
    {
        _rt = GetComponent<RectTransform>();
    }

    private void Start()
    {
        if (repositionAtStart) RepositionNow();

        if (startAutoCheckAtStart)
            InvokeRepeating("RepositionNow", 0f, checkPeriod);
    }

    /// <summary>
    /// Unity calls Reset in the editor when the component is added or reset. It fills mainCanvas
    /// from the root object if unset, then stores the current rect as the layout for the canvas's
    /// present orientation, leaving the other slot untouched.
    /// </summary>
    private void Reset()
    {
        if (_rt == null) _rt = GetComponent<RectTransform>();

        // transform.root is the topmost transform; if it carries no RectTransform, mainCanvas
        // stays null and nothing is recorded.
        if (mainCanvas == null) mainCanvas = transform.root.GetComponent<RectTransform>();

        landscapePosition.anchoredPosition = landscapePosition.anchoredPosition;

        if (mainCanvas != null)
        {
            if (mainCanvas.sizeDelta.x > mainCanvas.sizeDelta.y)
            {
                landscapePosition.anchoredPosition = _rt.anchoredPosition;
                landscapePosition.anchorMin = _rt.anchorMin;
                landscapePosition.anchorMax = _rt.anchorMax;
                landscapePosition.offsetMin = _rt.offsetMin;
                landscapePosition.offsetMax = _rt.offsetMax;
                landscapePosition.pivot = _rt.pivot;
                landscapePosition.sizeDelta = _rt.sizeDelta;
            }
            else
            {
                portraitPosition.anchoredPosition = _rt.anchoredPosition;
                portraitPosition.anchorMin = _rt.anchorMin;
                portraitPosition.anchorMax = _rt.anchorMax;
                portraitPosition.offsetMin = _rt.offsetMin;
                portraitPosition.offsetMax = _rt.offsetMax;
                portraitPosition.pivot = _rt.pivot;
                portraitPosition.sizeDelta = _rt.sizeDelta;
            }
        }
    }

    public void RepositionNow()
    {
        if (mainCanvas != null)
            if (mainCanvas.sizeDelta.x > mainCanvas.sizeDelta.y)
                SwitchToLandscape();
            else
                SwitchToPortrait();
    }

    private void SwitchToLandscape()
    {
        if (_rt == null) _rt = GetComponent<RectTransform>();

        _rt.anchorMin = landscapePosition.anchorMin;
        _rt.anchorMax = landscapePosition.anchorMax;
        _rt.offsetMin = landscapePosition.offsetMin;
        _rt.offsetMax = landscapePosition.offsetMax;
        _rt.pivot = landscapePosition.pivot;
        _rt.sizeDelta = landscapePosition.sizeDelta;
        // Assigned last because setting the offsets also changes anchoredPosition and sizeDelta.
        _rt.anchoredPosition = landscapePosition.anchoredPosition;
    }

    private void SwitchToPortrait()
    {
        if (_rt == null) _rt = GetComponent<RectTransform>();

        _rt.anchorMin = portraitPosition.anchorMin;
        _rt.anchorMax = portraitPosition.anchorMax;
        _rt.offsetMin = portraitPosition.offsetMin;
        _rt.offsetMax = portraitPosition.offsetMax;
        _rt.pivot = portraitPosition.pivot;
        _rt.sizeDelta = portraitPosition.sizeDelta;
        _rt.anchoredPosition = portraitPosition.anchoredPosition;
    }
}
