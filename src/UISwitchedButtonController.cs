/*
 * Two-state toggle button whose own Image and the Image on spr swap between on and off sprites.
 * When fogInnerSpriteWhenOff is set, the inner image is drawn at full alpha when on and at half
 * alpha when off. OnClick flips the state, sends the matching message by name to targetObject and
 * then refreshes the visuals. Setting IsOn refreshes the visuals without sending any message.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISwitchedButtonController : MonoBehaviour {

	public GameObject spr;
	[Header("Sprites")]
	public Sprite outerOnSprite;
	public Sprite outerOffSprite;
	public Sprite innerOnSprite;
	public Sprite innerOffSprite;
	

	[Header("Message")]
	public GameObject targetObject;
	public string targetMessageOn;
	public string targetMessageOff;

	private Image _outerSpr;
	private Image _innerSpr;

	public bool IsOn {
		get { return _isOn; }
		set { _isOn = value; Switch(); }
	}

	private bool _isOn;
	
	void Awake () {
		if (spr != null) {
			_innerSpr = spr.GetComponent <Image> ();
		}
		_outerSpr = GetComponent <Image> ();
	}

	void Start () {
		 
	}

	public void Switch () {
		// Images are fetched again if missing, so Switch also works when reached through IsOn
		// before Awake has run.
		if (_outerSpr == null) {
			_outerSpr = GetComponent <Image> ();
		}
		if (spr != null) {
			if (_innerSpr == null)
				_innerSpr = spr.GetComponent <Image> ();
		}
		
		if (_isOn) {
			// A null sprite leaves the current one in place rather than clearing the image.
			if (innerOnSprite != null) {
				if (_innerSpr != null)
					_innerSpr.sprite = innerOnSprite;
			}
			if (outerOnSprite != null) {
				_outerSpr.sprite = outerOnSprite;
			}

			if (fogInnerSpriteWhenOff) {
				if (_innerSpr != null) {
					Color c = _innerSpr.color;
					c.a = 1f;
					_innerSpr.color = c;
				}
			}
		} else {
			if (innerOffSprite != null) {
				if (_innerSpr != null)
					_innerSpr.sprite = innerOffSprite;
			}
			if (outerOffSprite != null) {
				_outerSpr.sprite = outerOffSprite;
			}

			if (fogInnerSpriteWhenOff) {
				if (_innerSpr != null) {
					Color c = _innerSpr.color;
					c.a = 0.5f;
					_innerSpr.color = c;
				}
			}
		} 
	}

	public void OnClick () {
		if (_isOn) {
			_isOn = false;
			if (targetObject != null) {
				// SendMessage calls every method with this name on the components of targetObject.
				targetObject.SendMessage (targetMessageOff);
			}
		} else {
			_isOn = true;
			if (targetObject != null) {
				targetObject.SendMessage (targetMessageOn);
			}
		}
		Switch ();
	}

	public bool fogInnerSpriteWhenOff = true;
	public bool defaultState = true;
}
