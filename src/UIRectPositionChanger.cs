/*
 * Moves its RectTransform between two stored layouts chosen by the main camera's aspect ratio. One
 * layout is used for aspects strictly between 0.7 and 1.5, other than exactly 1, and the other for
 * every other aspect. SavePositions stores the current rect into the slot that matches the present
 * aspect. SwitchToiPAD and SwitchToiPhone copy a slot back onto the rect, raise the start and end
 * events around the copy and then rebuild the layout. _isiPAD holds the aspect class last applied
 * or detected, so RepositionNow, polled from Start when enabled, switches only when the detected
 * class differs from it.
 */
using System;
using EasyButtons;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class UIRectPositionChanger : MonoBehaviour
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
    /// Layout applied when IsIpad reports true; SavePositions fills it from the live rect.
    /// </summary>
    [Header("Rotations")] [SerializeField] private RectPosition _positionIpad;

    [SerializeField] private RectPosition _positionIphone;

    [Header("Options")] [SerializeField] private bool _repositionAtStart;

    [SerializeField] private bool _startAutoCheckAtStart;

    [SerializeField] private float _checkPeriod = 0.1f;

    [Space] public UnityEvent OnRepositionStart;

    public UnityEvent OnRepositionEnd;

    private RectTransform _rt;

    /// <summary>
    /// Aspect class last applied, or detected in Start; RepositionNow compares against it, so
    /// polling rewrites the rect only when the class changes.
    /// </summary>
    private bool _isiPAD;
    private Camera _mainCamera;

    private void Awake()
    {
        _rt = GetComponent<RectTransform>();
        _mainCamera = Camera.main;
    }

    private void Start()
    {
        // Without a main camera at Awake there is no shape to read, as in RepositionNow.
        if(_mainCamera == false) return;

        _isiPAD = IsIpad();
       
        // _isiPAD is seeded first so a later poll does not reapply the same layout; when the
        // aspect never changes, this explicit switch is the only point where a stored layout gets
        // applied.
        if (_repositionAtStart)
            if (IsIpad())
                SwitchToiPAD();
            else
                SwitchToiPhone();

        if (_startAutoCheckAtStart)
            InvokeRepeating("RepositionNow", 0f, _checkPeriod);
    }

    [Button]
    public void SavePositions()
    {
        // Fetched lazily because the inspector button can run in edit mode, where Awake may not
        // have run.
        if (_rt == null) _rt = GetComponent<RectTransform>();
        if (_mainCamera == null) _mainCamera = Camera.main;
        if (IsIpad())
        {
            _positionIpad.anchoredPosition = _rt.anchoredPosition;
            _positionIpad.anchorMin = _rt.anchorMin;
            _positionIpad.anchorMax = _rt.anchorMax;
            _positionIpad.offsetMin = _rt.offsetMin;
            _positionIpad.offsetMax = _rt.offsetMax;
            _positionIpad.pivot = _rt.pivot;
            _positionIpad.sizeDelta = _rt.sizeDelta;
        }
        else
        {
            _positionIphone.anchoredPosition = _rt.anchoredPosition;
            _positionIphone.anchorMin = _rt.anchorMin;
            _positionIphone.anchorMax = _rt.anchorMax;
            _positionIphone.offsetMin = _rt.offsetMin;
            _positionIphone.offsetMax = _rt.offsetMax;
            _positionIphone.pivot = _rt.pivot;
            _positionIphone.sizeDelta = _rt.sizeDelta;
        }
    }

    public void RepositionNow()
    {
        // Unity's bool conversion treats a missing or destroyed camera as false, so polling does
        // nothing without one.
        if(_mainCamera == false) return;
        
        if (!_isiPAD  && IsIpad())
            SwitchToiPAD();
        else if ( _isiPAD && !IsIpad())
            SwitchToiPhone();
    }

    [Button]
    public void SwitchToiPAD()
    {
        if (OnRepositionStart != null) OnRepositionStart.Invoke();
        _isiPAD = true;
        if (_rt == null) _rt = GetComponent<RectTransform>();
        _rt.anchorMin = _positionIpad.anchorMin;
        _rt.anchorMax = _positionIpad.anchorMax;
        _rt.offsetMin = _positionIpad.offsetMin;
        _rt.offsetMax = _positionIpad.offsetMax;
        _rt.pivot = _positionIpad.pivot;
        _rt.sizeDelta = _positionIpad.sizeDelta;
        // anchoredPosition is assigned last because setting the offsets also moves
        // anchoredPosition and sizeDelta; writing it after them makes the saved value the final
        // one.
        _rt.anchoredPosition = _positionIpad.anchoredPosition;
        // Listeners on the end event see the new rect values before the layout rebuild below.
        if (OnRepositionEnd != null) OnRepositionEnd.Invoke();
        LayoutRebuilder.ForceRebuildLayoutImmediate(_rt);
    }

    [Button]
    public void SwitchToiPhone()
    {
        if (OnRepositionStart != null) OnRepositionStart.Invoke();
        _isiPAD = false;
        if (_rt == null) _rt = GetComponent<RectTransform>();

        _rt.anchorMin = _positionIphone.anchorMin;
        _rt.anchorMax = _positionIphone.anchorMax;

        _rt.offsetMin = _positionIphone.offsetMin;
        _rt.offsetMax = _positionIphone.offsetMax;

        _rt.pivot = _positionIphone.pivot;
        _rt.sizeDelta = _positionIphone.sizeDelta;

        _rt.anchoredPosition = _positionIphone.anchoredPosition;
        if (OnRepositionEnd != null) OnRepositionEnd.Invoke();
        LayoutRebuilder.ForceRebuildLayoutImmediate(_rt);
    }

    private bool IsIpad()
    {
        // Example: a 4:3 landscape view has aspect 1.333 and a 3:4 portrait view 0.75, and both
        // give true; 16:9 (1.778), 9:16 (0.5625) and exactly 1.0 lie outside both ranges and give
        // false.
        return _mainCamera.aspect > 1f && _mainCamera.aspect < 1.5f ||
               _mainCamera.aspect < 1f && _mainCamera.aspect > 0.7f;
    }
}
