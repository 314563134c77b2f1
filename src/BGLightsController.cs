/*
 * Sets up the Animator's lights at start: with disableOnAndroid set it fires the Disabled trigger
 * at once; otherwise, if disableOnOldDevices is false, it fires Enabled after delayToStart
 * seconds.
 */
using UnityEngine;

[RequireComponent (typeof(Animator))]
public class BGLightsController : MonoBehaviour
{
	public bool disableOnOldDevices = true;

	public bool disableOnAndroid = true;

	[Space]
	public float delayToStart = 0.4f;

	private void Start ()
	{
		if (disableOnAndroid) {
			Animator anim = GetComponent<Animator> ();
			anim.SetTrigger ("Disabled");
			return;
		}

		if (disableOnOldDevices) {
		} else {
			Invoke ("EnableLights",delayToStart);
		}
	}


	private void EnableLights ()
	{
		Animator anim = GetComponent<Animator> ();
		anim.SetTrigger ("Enabled");
	}
}
