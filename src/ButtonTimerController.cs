/*
 * Runs a whole-second countdown shown as h:mm:ss on a TextMesh and switches the button between a
 * running look (clock, arrow, orange line) and an ended look (red line, two lights, particles).
 * StartTimerWithTime resets the look and schedules UpdateTime once a second. Each tick takes one
 * second off and either redraws the text or, at zero or below, calls StopTimerWithNotify. That
 * call sends notifyCommmand to each whoToNotify object and loops the Spine animation.
 */
using UnityEngine;
using Spine.Unity;

public class ButtonTimerController : MonoBehaviour
{
	[Header ("Children")]
	public GameObject clockIndicator;

	public GameObject clockArrow;

	public GameObject orangeLine;

	public TextMesh timeText;

	public GameObject redLine;

	public TextMesh bonusText;

	public GameObject bgLight;

	public GameObject bgLight2;

	public GameObject bgParticle;

	[Space]
	public SkeletonAnimation sAnim;

	public string animName = "animation";

	[Header ("End time notification")]
	public GameObject[] whoToNotify;

	public string notifyCommmand;

	//private variables

	private float _timeLeft;

	public float TimeLeft {
		get { 
			return _timeLeft; 
		}
	}

	public void StartTimerWithTime (float startTime)
	{
		// Cancelling first stops a restart from stacking a second repeating UpdateTime, which
		// would count down twice per second.
		if (IsInvoking ("UpdateTime"))
			CancelInvoke ("UpdateTime");
		
		orangeLine.SetActive (true);

		clockIndicator.SetActive (true);

		clockArrow.SetActive (true);

		redLine.SetActive (false);

		bgLight.SetActive (false);

		bgLight2.SetActive (false);

		bgParticle.SetActive (false);

		_timeLeft = startTime;

		if (sAnim != null)
			sAnim.state.SetAnimation (0, animName, false);

		UpdateTimeIndication ();

		// The first tick comes one second after start, after the starting time has already been
		// drawn.
		InvokeRepeating ("UpdateTime", 1f, 1f);
	}

	public void StopTimerWithNotify (bool needToNotifyAndAnimation, bool allowAnimation = true)
	{
		_timeLeft = 0;

		// The look only switches and notifications are only sent when a countdown was running. On
		// an idle timer this call only zeroes the time and, when allowAnimation is false, turns
		// the effects off.
		if (IsInvoking ("UpdateTime")) {
		
			CancelInvoke ("UpdateTime");

			if (needToNotifyAndAnimation) {
				
				NotifyAll ();

				OnPressAnimation ();
			}

			clockIndicator.SetActive (false);

			clockArrow.SetActive (false);

			orangeLine.SetActive (false);

			bgLight.SetActive (true);

			bgLight2.SetActive (true);

			bgParticle.SetActive (true);

			redLine.SetActive (true);

			if (sAnim != null && allowAnimation) {
				sAnim.state.SetAnimation (0, animName, true);
			}
		}

		if (!allowAnimation) {
			bgLight.SetActive (false);

			bgLight2.SetActive (false);

			bgParticle.SetActive (false);

			if (sAnim != null)
				sAnim.state.SetAnimation(0,animName,false);
		}
	}

	private void OnPressAnimation ()
	{
	}

	private void UpdateTimeIndication ()
	{
		// For 3725 seconds: h = 1, m = floor((3725 - 3600) / 60) = 2, s = 5, shown as 1:02:05;
		// hours are not zero-padded.
		int h = Mathf.FloorToInt (_timeLeft / 60f / 60f);
		int m = Mathf.FloorToInt ((_timeLeft - h * 60f * 60f) / 60f);
		string ms = m.ToString();
		if (ms.Length < 2) ms = "0" + ms;
		int s = Mathf.FloorToInt (_timeLeft - h * 60f * 60f - m * 60f);
		string ss = s.ToString();
		if (ss.Length < 2) ss = "0" + ss;
		timeText.text = h.ToString() + ":" + ms + ":" + ss;
	}

	private void NotifyAll ()
	{
		if (whoToNotify.Length > 0) {
			for (int i = 0; i < whoToNotify.Length; i++) {
				whoToNotify [i].SendMessage (notifyCommmand);
			}
		}
	}

	private void UpdateTime ()
	{
		_timeLeft -= 1;
		if (_timeLeft <= 0)
			StopTimerWithNotify (true, true);
		else
			UpdateTimeIndication ();
	}
}
