using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Replaces the SpriteRenderer with a Canvas and a sliced Image on Awake, copying sorting so draw
/// order stays the same.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class Slice9 : MonoBehaviour
{
    Image _imgScript;
    Canvas _canv;

    SpriteRenderer _spr;

    void Awake()
    {
        _spr = GetComponent<SpriteRenderer>();
        AddUIImage();
    }

    void AddUIImage()
    {
        // Hidden so the sprite is not drawn twice.
        _spr.enabled = false;

        _canv = gameObject.AddComponent<Canvas>();
        // In the world, where the sprite was; sorting layers apply to a world-space canvas only.
        _canv.renderMode = RenderMode.WorldSpace;

        _imgScript = gameObject.AddComponent<Image>();
        _imgScript.type = Image.Type.Sliced;
        _imgScript.sprite = _spr.sprite;
        _canv.sortingLayerName = _spr.sortingLayerName;
        _canv.sortingOrder = _spr.sortingOrder;
    }
}
