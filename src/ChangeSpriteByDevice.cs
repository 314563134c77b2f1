/*
 * On Awake, swaps the SpriteRenderer's sprite for newSprite when the screen's current resolution
 * is over 2048 pixels in height or width. A null newSprite keeps the sprite already set.
 */
using UnityEngine;


[RequireComponent (typeof (SpriteRenderer))]
public class ChangeSpriteByDevice : MonoBehaviour
{

	private SpriteRenderer _sprR;

	public Sprite newSprite;

	public bool onIpadNonRetina;

	public bool onIpadPro = true;

	public bool onIpadRetina = true;


	// Use this for initialization
	void Awake ()
	{
		_sprR = GetComponent<SpriteRenderer> ();

		bool forceToEndReplace = false;

		if (Screen.currentResolution.height > 2048 || Screen.currentResolution.width > 2048)
		{
			if (!forceToEndReplace)
			ChangeSpriteToHiRes ();
		}
	}

	void Start ()
	{

	}

	private void ChangeSpriteToHiRes ()
	{
		if (newSprite != null) {
			_sprR.sprite = newSprite;
		}
	}
}
