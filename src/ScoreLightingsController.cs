/*
 * Flies score sparkles from a set of world points along a two-point path, first shifted vertically
 * by a random distance, then to a shared end point, and reports each arrival through
 * OnScoreLightingFlyEnded. Callers fill startPointObjects and endPointObject before ShowLightings,
 * and Start must have run to create the tracking list and cache the camera. Sparkles come from an
 * EZObjectPool and are deactivated when done. The final sparkle gets a duration just above the
 * longest random one, so its event, flagged true, normally arrives after all others.
 */
using EZObjectPools;
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ScoreLightingsController : MonoBehaviour 
{
    [Space]
    [SerializeField]
    private RectTransform parent;
    /// <summary>
    /// The flag is true only for the sparkle launched last by ShowLightings.
    /// </summary>
    public event Action<bool> OnScoreLightingFlyEnded;
    private Camera _mainCamera;
    public float flyMediumTime = 1f;
    public float flyTimeGap = 0.5f;
    /// <summary>
    /// With the defaults -5 and gap 2 the vertical shift is drawn from -7 to -3.
    /// </summary>
    public float flyDistance = -5f;
    public float flyDistanceGap = 2f;
    public Ease easing = Ease.InOutQuad;
    [HideInInspector]
    public Vector3[] startPointObjects;
    public EZObjectPool objectPool;
    [HideInInspector]
    public Vector3 endPointObject;

    /// <summary>
    /// Cleared at each ShowLightings, so sparkles from an earlier batch still flying are no longer
    /// reached by HideAllLightings.
    /// </summary>
    private List<GameObject> _flyingItems;

    private void Start()
    {
        _mainCamera = Camera.main;
        _flyingItems = new List<GameObject>();
    }
    public void ShowLightings()
    {
        _flyingItems.Clear();
        if (startPointObjects != null && startPointObjects.Length > 0) {
            for (int i = 0; i < startPointObjects.Length; i++)
            {
                Vector3 startPoint = startPointObjects[i];
                AnimateOneLighting(startPoint, i == startPointObjects.Length - 1);
            }
        }
    }

    public void HideAllLightings()
    {
        // Calling this also sends a notification for every sparkle it hides, and stops its flight
        // so it sends no other.
        for (int i = 0; i < _flyingItems.Count; i++)
        {
            _flyingItems[i].transform.DOKill();
            DestroyOneLighting(_flyingItems[i]);
        }
        _flyingItems.Clear();
    }

    private void AnimateOneLighting (Vector3 startPoint, bool last = false) 
    {
        // The path is built from this screen-space point, so endPointObject is used alongside
        // screen coordinates.
        startPoint = _mainCamera.WorldToScreenPoint(startPoint);
        GameObject scoreLighting;
        var t = UnityEngine.Random.Range(flyMediumTime - flyTimeGap, flyMediumTime + flyTimeGap);
        // When the pool has no free object this sparkle is skipped and raises no event, including
        // the true one if it was last.
        if (objectPool.TryGetNextObject(startPoint, Quaternion.identity, out scoreLighting))
        {
            if (last)
            {
                // Example: medium 1 s and gap 0.5 s give other sparkles 0.5 to 1.5 s and the last
                // exactly 1.55 s.
                t = flyMediumTime + flyTimeGap + 0.05f;
                scoreLighting.transform.DOPath(GeneratePath(startPoint), t, PathType.Linear, PathMode.Full3D, 10)
                    .SetEase(easing)
                    .OnComplete(() => DestroyOneLighting(scoreLighting, true));
            } else
            {
                scoreLighting.transform.DOPath(GeneratePath(startPoint), t, PathType.Linear, PathMode.Full3D, 10)
                    .SetEase(easing).OnComplete(() => DestroyOneLighting(scoreLighting));
            }
            scoreLighting.transform.localScale = Vector3.one;
            _flyingItems.Add(scoreLighting);
        }
    }

    private void DestroyOneLighting(GameObject scoreLighting, bool last = false)
    {
        // The object is deactivated rather than destroyed, leaving it in the pool for reuse.
        scoreLighting.SetActive(false);
        NotifyAll(last);
    }

    private Vector3[] GeneratePath(Vector3 firstPoint) 
    {
        float randomDistance = UnityEngine.Random.Range(flyDistance - flyDistanceGap, flyDistance + flyDistanceGap);
        firstPoint += new Vector3(0, randomDistance, 0);
        return new Vector3[]
        {
            firstPoint,
            endPointObject
        };
    }

    private void NotifyAll(bool last = false)
    {
        if (OnScoreLightingFlyEnded != null)
        {
            OnScoreLightingFlyEnded(last);
        }
    }
}
