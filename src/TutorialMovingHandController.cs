/*
 * Shows or hides the tutorial hand by setting the "Hided" bool on its serialized Animator: true to
 * hide, false to show.
 */
using UnityEngine;

public class TutorialMovingHandController : MonoBehaviour
{
    [SerializeField] private Animator _selfAnimator;

    public TutorialMovingHandController() { }

    public void Hide()
    {
        _selfAnimator.SetBool(@"Hided", true);
    }

    public void Show()
    {
        _selfAnimator.SetBool(@"Hided", false);
    }
}
