/*
 * Passes an animation's completion on to listeners through a UnityEvent, and can fire the
 * Animator's End trigger.
 */
using UnityEngine;
using UnityEngine.Events;

public class ProgressElementController : MonoBehaviour
{
    public UnityEvent animationComplete;
    
	private Animator _anim;

	private void Awake()
	{
		_anim = GetComponent<Animator>();
	}

    public void AnimationComplete()
    {
        if (animationComplete != null)
        {
            animationComplete.Invoke();
        }
    }

    public void StopAnimation()
    {
        // Looks up the Animator here if StopAnimation runs before Awake has set it.
        if (_anim == null)
        {
            _anim = GetComponent<Animator>();
        }
        _anim.SetTrigger("End");
    }
}
