/*
 * Keeps a SpriteRenderer and its TextMeshPro labels colored by a bone color and a filled flag.
 * Each property setter stores its value and redraws both, using the enum value as an index into
 * the sprite and color arrays. The filled arrays are used when Filled is true.
 */
using TMPro;
using UnityEngine;

[RequireComponent (typeof (SpriteRenderer))]
public class ChangeSpriteController : MonoBehaviour
{
	public ParticleSystem partEffect;

	public Sprite[] colorSprites;

	public Sprite[] filledColorSprites;

	public Color[] charColors;

	public Color[] filledCharColors;

	public WWConstants.BoneColor boneColor;

	public TextMeshPro[] charObjects;

	private SpriteRenderer _sprRend;

	private bool _filled;

	public bool Filled {
		get { 
			return _filled; 
		}
		set { 
			_filled = value;
			UpdateBoneColor ();
			UpdateCharsColor ();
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
		}
	}

	private void Awake ()
	{
		_sprRend = GetComponent<SpriteRenderer> ();
	}

	private void UpdateBoneColor ()
	{
		int index = (int)boneColor;
		// An index past colorSprites is skipped and the old sprite stays. filledColorSprites must
		// be at least as long, or the filled lookup throws.
		if (index < colorSprites.Length) {
			if (!_filled) {
				_sprRend.sprite = colorSprites [index];
			} else {
				_sprRend.sprite = filledColorSprites [index];
			}
		}
	}

	private void UpdateCharsColor ()
	{
		int index = (int)boneColor;
		// The guard checks charColors only, so filledCharColors needs as many entries for filled
		// labels.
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
}
