/*
 * Colors a UI Image with a sprite chosen by bone color and filled state, gives legacy Text and
 * TextMeshPro labels matching colors, and keeps an optional inner image in step. An ice overlay
 * can be cross-faded over it with DOTween. Start picks one random ice sprite per instance. Ice and
 * DeIce kill running fades, set the iced flag and fade the two images in opposite directions,
 * either over _fadeTime or at once.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))] public class ChangeSpriteControllerUI : MonoBehaviour
{
    public ParticleSystem partEffect;

    public Sprite[] colorSprites;

    public Sprite[] filledColorSprites;

    public Color[] charColors;

    public Color[] filledCharColors;

    public WWConstants.BoneColor boneColor;

    public Text[] charObjects;
    public TextMeshProUGUI[] charTMPObjects;

    [Space]
    [SerializeField] private Sprite[] innerBonesSprites;

    [SerializeField] private Image innerBoneImage;

    [Space]
    [SerializeField] private Sprite[] _iceSprites;

    [SerializeField] private Image _iceImg;

    private Image _img;

    private bool _filled;

    private bool _innerBoneEnabled;
    private bool _iced;

    [SerializeField] private float _fadeTime = 0.1f;
    public bool InnerBoneEnabled
    {
        get { 
			return _innerBoneEnabled; 
		}
        set { 
			_innerBoneEnabled = value;
            innerBoneImage.gameObject.SetActive(_innerBoneEnabled);
        }
    }

	public bool Filled {
		get { 
			return _filled; 
		}
		set { 
			_filled = value;
			UpdateBoneColor ();
			UpdateCharsColor ();
            UpdateCharsTMPColor();
        }
	}

	public WWConstants.BoneColor BoneColor {
		get { 
			return boneColor; 
		}
		set { 
			boneColor = value;
			UpdateBoneColor ();
			UpdateCharsColor ();
            UpdateCharsTMPColor();
        }
	}

    private int _iceSpriteIndex;

    public bool Iced {
        get {
            return _iced;
        }
    }

    private void Awake ()
	{
		_img = GetComponent<Image> ();
	}

    private void Start()
    {
        if (_iceSprites != null && _iceSprites.Length > 0)
        {
            // Random.Range with int bounds excludes the maximum, so 3 ice sprites give an index of
            // 0, 1 or 2.
            _iceSpriteIndex = Random.Range(0, _iceSprites.Length);
            _iceImg.overrideSprite = _iceSprites[_iceSpriteIndex];
        }
    }

    public void Ice(bool quick = false, bool viaZeroAlpha = false) //положить лед
    {
        _iceImg.gameObject.SetActive(true);
        // Killing tweens first stops a half-done fade from fighting the new one.
        _img.DOKill();
        _iceImg.DOKill();
        _iced = true;
        if (quick)
        {
            // A zero duration applies the target alpha right away.
            _img.DOFade(0, 0);
            _iceImg.DOFade(1, 0);
        }
        else
        {
            // Starting the overlay at zero alpha makes it fade in from fully clear instead of from
            // its current alpha.
            if (viaZeroAlpha)
            {
                var col = _iceImg.color;
                col.a = 0;

                _iceImg.color = col;
            }
            _img.DOFade(0, _fadeTime);
            _iceImg.DOFade(1, _fadeTime);
        }
    }

    public void DeIce(bool quick = false) // убрать лед
    {
        _img.DOKill();
        _iceImg.DOKill();
        _iced = false;
        // Redrawing before the fade makes the bone sprite, not the ice sprite, come back into
        // view.
        UpdateBoneColor();
        if (quick)
        {
            _iceImg.DOFade(0, 0);
            _img.DOFade(1, 0);
        }
        else
        {
            _iceImg.DOFade(0, _fadeTime);
            _img.DOFade(1, _fadeTime);
        }
    }

    //When something changed
    private void UpdateBoneColor ()
	{
        if (_iced)
        {
            // While iced, the main image shows the same random ice sprite picked in Start; Ice
            // itself does not call this, so this applies when a setter runs later.
            _img.overrideSprite = _iceSprites[_iceSpriteIndex];
            return;
        }

        int index = (int)boneColor;

        if (index < colorSprites.Length) {
            if (!_filled) {
                _img.overrideSprite = colorSprites [index];
            } else {
                _img.overrideSprite = filledColorSprites [index];
            }
        }

        // The inner sprite lookup runs even when the index is past colorSprites, so
        // innerBonesSprites must cover every color in use.
        if (innerBoneImage != null) {
            innerBoneImage.overrideSprite = innerBonesSprites [index];
        }
	}

    private void UpdateCharsColor ()
	{
		int index = (int)boneColor;
		if (index < charColors.Length && charObjects.Length > 0) {
			if (!_filled) {
				for (int i = 0; i < charObjects.Length; i++) {
					charObjects [i].color = charColors [index];
				}
			} else {
				for (int i = 0; i < charObjects.Length; i++) {
					charObjects [i].color = filledCharColors [index];
				}
			}
		}
	}

    private void UpdateCharsTMPColor()
    {
        int index = (int)boneColor;
        // Same guard as UpdateCharsColor, written as an early return; filledCharColors must still
        // be as long as charColors.
        if (index >= charColors.Length || charTMPObjects.Length <= 0) return;
        if (!_filled)
        {
            for (int i = 0; i < charTMPObjects.Length; i++)
            {
                charTMPObjects[i].color = charColors[index];
            }
        }
        else
        {
            for (int i = 0; i < charTMPObjects.Length; i++)
            {
                charTMPObjects[i].color = filledCharColors[index];
            }
        }
    }
}
