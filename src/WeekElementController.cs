/*
 * Marks a week element as opened by switching its image to openedPic, either at once or after a
 * delay. The delayed path also pulses the scale to 1.15 and back to 1, each step taking scaleTime,
 * and spawns an optional particle; both paths can play a sound.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using HM;

public class WeekElementController : MonoBehaviour {

	public GameObject drop;
	public Text dropText;
	public Image selfImage;
	public GameObject particle;

	[Space]
	public Sprite openedPic;

	private bool _withSound;

	[Space]
	public float scaleTime = 0.2f;

	public void SwitchToOpened (float delayTime = 0f, bool animated = false, bool withSound = false) {
		this._withSound = withSound;
		if (animated == true) {
			// Looked up by method name, so OpenAndScale must keep its name; _withSound is stored
			// here for it to read later.
			Invoke ("OpenAndScale", delayTime);
		} else {
			if (this._withSound)
				HMSingleton<Toolbox>.Instance.soundManager.PlayWinScreenSound ();
			selfImage.overrideSprite = openedPic;
		} 
	}

	void OpenAndScale () {
		if (this._withSound)
			HMSingleton<Toolbox>.Instance.soundManager.PlayWinScreenSound ();
		selfImage.overrideSprite = openedPic;
		transform.DOScale (1.15f, scaleTime).OnComplete (ScaleBack);
		if (gameObject.activeInHierarchy && particle != null) {
			GameObject part = Instantiate (particle);
			// Passing false keeps the particle's local values, so it sits relative to this element
			// instead of keeping its world position.
			part.GetComponent <RectTransform> ().SetParent (GetComponent <RectTransform> (), false);
		}
	}

	void ScaleBack () {
		transform.DOScale (1f, scaleTime);
	} 
}
