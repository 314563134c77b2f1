/*
 * Keeps its RectTransform in one of four stored layouts chosen from the width and height of a
 * reference canvas RectTransform: landscape when wider than tall, portrait otherwise. When
 * _specialPositionsForIphoneX is set, canvases whose width-to-height ratio is above 2 or below 0.5
 * get separate slots. Start resolves the canvas, seeds _isPortrait from its shape and optionally
 * applies a layout, while OnEnable and OnDisable start and stop a repeating RepositionNow poll.
 * Each switch method raises OnRepositionStart, copies a slot into the rect, updates _isPortrait,
 * raises OnRepositionEnd and forces a layout rebuild. SavePositions works the other way, storing
 * the live rect into the slot that matches the canvas shape.
 */
using System;
using EasyButtons;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class UIRectRotationChangerButton : MonoBehaviour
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

    [Header("Rotations")] public RectTransform mainCanvas;

    public RectPosition landscapePosition;

    public RectPosition portraitPosition;

    /// <summary>
    /// Used only while _specialPositionsForIphoneX is set, for canvases with a width-to-height
    /// ratio above 2 (landscape) or below 0.5 (portrait).
    /// </summary>
    public RectPosition landscapePositionIphoneX;
    public RectPosition portraitPositionIphoneX;


    [Header("Options")] [SerializeField] private bool repositionAtStart;

    [SerializeField] private bool startAutoCheckAtStart;

    [SerializeField] private bool _specialPositionsForIphoneX;

    [SerializeField] private float checkPeriod = 0.1f;

    [Space] public UnityEvent OnRepositionStart;

    public UnityEvent OnRepositionEnd;

    private RectTransform _rt;

    /// <summary>
    /// Orientation last applied, or seeded in Start; RepositionNow acts only when the canvas has
    /// turned to the opposite orientation, so the poll does not rewrite the rect or raise events on
    /// every tick.
    /// </summary>
    private bool _isPortrait;

    private void Awake()
    {
        _rt = GetComponent<RectTransform>();
    }

    private void Start()
    {
        if (mainCanvas == null) mainCanvas = transform.root.GetComponent<RectTransform>();

        // A square canvas counts as portrait, matching the checks in the switch logic.
        if (mainCanvas != null) _isPortrait = mainCanvas.sizeDelta.x <= mainCanvas.sizeDelta.y;

        if (repositionAtStart && mainCanvas != null)
        {
            if (_specialPositionsForIphoneX == false)
            {
                if (mainCanvas.sizeDelta.x > mainCanvas.sizeDelta.y)
                    SwitchToLandscape();
                else if (mainCanvas.sizeDelta.x <= mainCanvas.sizeDelta.y)
                    SwitchToPortrait();
            }
            else
            {
                Vector2 sizeDelta = mainCanvas.sizeDelta;
              
                    // Example: a 2000×900 canvas has ratio 2.22 and takes the wide landscape slot,
                    // 900×2000 gives 0.45 and the tall portrait slot, and 1600×900 (1.78) falls
                    // through to the normal landscape slot. With zero height and positive width
                    // the ratio is infinite, which picks the wide landscape slot; with both zero
                    // it is NaN, every ratio test fails and the square case selects portrait.
                    if (sizeDelta.x/sizeDelta.y > 2f)
                        SwitchToLandscapeIphoneX();
                    else if (sizeDelta.x/sizeDelta.y < 0.5f)
                        SwitchToPortraitIphoneX();
                    else if (sizeDelta.x > sizeDelta.y)
                        SwitchToLandscape();
                    else if (sizeDelta.x <= sizeDelta.y)
                        SwitchToPortrait();
            }
        }
    }

    private void OnEnable()
    {
        // Registered on each enable and cancelled on each disable, so toggling the object does not
        // stack several repeating calls; because the method is found by name, RepositionNow must
        // keep its name.
        if (startAutoCheckAtStart)
            InvokeRepeating("RepositionNow", 0f, checkPeriod);
    }

    private void OnDisable()
    {
        if (startAutoCheckAtStart)
            CancelInvoke("RepositionNow");
    }

    [Button]
    public void SavePositions()
    {
        if (_rt == null) _rt = GetComponent<RectTransform>();

        if (mainCanvas == null) mainCanvas = transform.root.GetComponent<RectTransform>();

        // Without a canvas there is no shape to classify, so nothing is saved.
        if (mainCanvas == null) return;

        Vector2 size = mainCanvas.sizeDelta;

        // In this mode only canvases beyond the ratio thresholds are saved, and a ratio between
        // 0.5 and 2 writes no slot; the normal landscape and portrait slots are written only while
        // the option is off.
        if (_specialPositionsForIphoneX)
        {
            if (size.x > size.y && size.x / size.y > 2f)
            {
                landscapePositionIphoneX.anchoredPosition = _rt.anchoredPosition;
                landscapePositionIphoneX.anchorMin = _rt.anchorMin;
                landscapePositionIphoneX.anchorMax = _rt.anchorMax;
                landscapePositionIphoneX.offsetMin = _rt.offsetMin;
                landscapePositionIphoneX.offsetMax = _rt.offsetMax;
                landscapePositionIphoneX.pivot = _rt.pivot;
                landscapePositionIphoneX.sizeDelta = _rt.sizeDelta;
            }
            else if (size.x < size.y && size.x / size.y < 0.5f)
            {
                portraitPositionIphoneX.anchoredPosition = _rt.anchoredPosition;
                portraitPositionIphoneX.anchorMin = _rt.anchorMin;
                portraitPositionIphoneX.anchorMax = _rt.anchorMax;
                portraitPositionIphoneX.offsetMin = _rt.offsetMin;
                portraitPositionIphoneX.offsetMax = _rt.offsetMax;
                portraitPositionIphoneX.pivot = _rt.pivot;
                portraitPositionIphoneX.sizeDelta = _rt.sizeDelta;
            }
        }
        else
        {
            if (size.x > size.y)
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
        {
            if (_specialPositionsForIphoneX == false)
            {
                // Only a flip relative to _isPortrait triggers a switch; staying in the same
                // orientation leaves the rect and events untouched.
                if (_isPortrait && mainCanvas.sizeDelta.x > mainCanvas.sizeDelta.y)
                    SwitchToLandscape();
                else if (!_isPortrait && mainCanvas.sizeDelta.x <= mainCanvas.sizeDelta.y)
                    SwitchToPortrait();
            }
            else
            {
                Vector2 sizeDelta = mainCanvas.sizeDelta;
                // The extreme ratios are tested before the plain orientation checks. On a turn
                // from portrait, a 2000×900 canvas (2.22) picks the wide landscape slot while
                // 1600×900 (1.78) picks the normal one. Each test still requires _isPortrait to be
                // opposite to the new shape.
                if (_isPortrait && sizeDelta.x/sizeDelta.y > 2f)
                    SwitchToLandscapeIphoneX();
                else
                if (!_isPortrait &&  sizeDelta.x/sizeDelta.y < 0.5f)
                    SwitchToPortraitIphoneX();
                else
                if (_isPortrait && sizeDelta.x > sizeDelta.y)
                    SwitchToLandscape();
                else if (!_isPortrait &&  sizeDelta.x <= sizeDelta.y)
                    SwitchToPortrait();
               
            }
        }
    }

    [Button]
    public void SwitchToLandscape()
    {
        if (OnRepositionStart != null) OnRepositionStart.Invoke();
        // Updating the flag here stops RepositionNow from reapplying a landscape layout on the
        // next poll.
        _isPortrait = false;
        if (_rt == null) _rt = GetComponent<RectTransform>();

        _rt.anchorMin = landscapePosition.anchorMin;
        _rt.anchorMax = landscapePosition.anchorMax;
        _rt.offsetMin = landscapePosition.offsetMin;
        _rt.offsetMax = landscapePosition.offsetMax;
        _rt.pivot = landscapePosition.pivot;
        _rt.sizeDelta = landscapePosition.sizeDelta;
        // anchoredPosition is written last because the earlier offset assignments also move it.
        _rt.anchoredPosition = landscapePosition.anchoredPosition;
        // OnRepositionEnd runs before the forced rebuild, so listeners see the new rect values but
        // not yet the rebuilt layout.
        if (OnRepositionEnd != null) OnRepositionEnd.Invoke();
        // Recalculates the layout of this rect and its children now rather than at the next canvas
        // update.
        LayoutRebuilder.ForceRebuildLayoutImmediate(_rt);
    }

    [Button]
    public void SwitchToPortrait()
    {
        if (OnRepositionStart != null) OnRepositionStart.Invoke();
        _isPortrait = true;
        if (_rt == null) _rt = GetComponent<RectTransform>();

        _rt.anchorMin = portraitPosition.anchorMin;
        _rt.anchorMax = portraitPosition.anchorMax;
        _rt.offsetMin = portraitPosition.offsetMin;
        _rt.offsetMax = portraitPosition.offsetMax;
        _rt.pivot = portraitPosition.pivot;
        _rt.sizeDelta = portraitPosition.sizeDelta;
        _rt.anchoredPosition = portraitPosition.anchoredPosition;
        if (OnRepositionEnd != null) OnRepositionEnd.Invoke();
        LayoutRebuilder.ForceRebuildLayoutImmediate(_rt);
    }

    [Button]
    public void SwitchToLandscapeIphoneX()
    {
        if (OnRepositionStart != null) OnRepositionStart.Invoke();
        // Counts as landscape for RepositionNow, so the next change it reacts to is a turn back to
        // portrait.
        _isPortrait = false;
        if (_rt == null) _rt = GetComponent<RectTransform>();

        _rt.anchorMin = landscapePositionIphoneX.anchorMin;
        _rt.anchorMax = landscapePositionIphoneX.anchorMax;
        _rt.offsetMin = landscapePositionIphoneX.offsetMin;
        _rt.offsetMax = landscapePositionIphoneX.offsetMax;
        _rt.pivot = landscapePositionIphoneX.pivot;
        _rt.sizeDelta = landscapePositionIphoneX.sizeDelta;
        _rt.anchoredPosition = landscapePositionIphoneX.anchoredPosition;
        if (OnRepositionEnd != null) OnRepositionEnd.Invoke();
        LayoutRebuilder.ForceRebuildLayoutImmediate(_rt);
    }

    [Button]
    public void SwitchToPortraitIphoneX()
    {
        if (OnRepositionStart != null) OnRepositionStart.Invoke();
        _isPortrait = true;
        if (_rt == null) _rt = GetComponent<RectTransform>();

        _rt.anchorMin = portraitPositionIphoneX.anchorMin;
        _rt.anchorMax = portraitPositionIphoneX.anchorMax;
        _rt.offsetMin = portraitPositionIphoneX.offsetMin;
        _rt.offsetMax = portraitPositionIphoneX.offsetMax;
        _rt.pivot = portraitPositionIphoneX.pivot;
        _rt.sizeDelta = portraitPositionIphoneX.sizeDelta;
        _rt.anchoredPosition = portraitPositionIphoneX.anchoredPosition;
        if (OnRepositionEnd != null) OnRepositionEnd.Invoke();
        LayoutRebuilder.ForceRebuildLayoutImmediate(_rt);
    }
}
