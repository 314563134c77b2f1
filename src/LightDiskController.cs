using UnityEngine;

/// <summary>
/// Light disk left behind by the tutorial's moving hand. Each time it is taken from the pool it
/// shows at full brightness and fades out over timeToHide.
/// </summary>
public class LightDiskController : MonoBehaviour
{
    public float timeToHide = 0.5f;

    private SpriteRenderer _sprR;
    private float _timePassed;

    private void Awake()
    {
        _sprR = GetComponent<SpriteRenderer>();
    }

    private void OnEnable()
    {
        _timePassed = 0f;
        SetAlpha(1f);
    }

    private void Update()
    {
        _timePassed += Time.deltaTime;
        SetAlpha(1f - Mathf.Clamp(_timePassed / timeToHide, 0f, 1f));
    }

    private void SetAlpha(float alpha)
    {
        Color c = _sprR.color;
        c.a = alpha;
        _sprR.color = c;
    }
}
