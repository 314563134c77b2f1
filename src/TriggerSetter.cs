/*
 * Fires the named trigger on this object's Animator whenever StartTrigger is called.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class TriggerSetter : MonoBehaviour
{
    public string triggerName;
    
    private Animator _anim;
    
    private void Awake()
    {
        // Cached once here, so StartTrigger relies on Awake having run first.
        _anim = GetComponent<Animator>();
    }

    public void StartTrigger()
    {
        _anim.SetTrigger(triggerName);
    }
}
