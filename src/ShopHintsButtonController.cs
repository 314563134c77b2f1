/*
 * Shows the player's hint count on a TextMesh and switches a looping Spine "shop" animation,
 * background lights and a particle object on while SpecialOfferManager reports an active discount.
 * The count is read from StatePersister on Start, and the animation state is re-evaluated whenever
 * the offer manager's discount-started or discount-ended events fire while this object is enabled.
 */
using HM;
using Spine.Unity;
using UnityEngine;

public class ShopHintsButtonController : MonoBehaviour
{
    public TextMesh hintsNumberText;
    public SkeletonAnimation buttonSpineAnim;
    public GameObject bgLight;
    public GameObject bgLight2;
    public GameObject bgParticle;

    private int _curKolvo;


    public int CurrentKolvo
    {
        get { return _curKolvo; }
        // Every assignment redraws the text immediately.
        set
        {
            _curKolvo = value;
            UpdateHintsNumber();
        }
    }

    private void Start()
    {
        CurrentKolvo = Toolbox.Instance.statePersister.NumberOfHints;
        UpdateHintsNumber();
        UpdateAnimationState();
    }

    private void OnEnable()
    {
        Toolbox.Instance.specialOfferManager.onNewDiscountStarted.AddListener(UpdateAnimationState);
        Toolbox.Instance.specialOfferManager.onDiscountEnded.AddListener(UpdateAnimationState);
    }

    private void OnDisable()
    {
        // Unsubscribing is skipped when Toolbox.Instance is null.
        if (Toolbox.Instance != null)
        {
            Toolbox.Instance.specialOfferManager.onNewDiscountStarted.RemoveListener(UpdateAnimationState);
            Toolbox.Instance.specialOfferManager.onDiscountEnded.RemoveListener(UpdateAnimationState);
        }
    }

    public void UpdateHintsNumber()
    {
        hintsNumberText.text = CurrentKolvo.ToString();
    }

    public void UpdateAnimationState()
    {
        // Events arriving while the object is inactive in the hierarchy are ignored.
        if (!gameObject.activeInHierarchy)
            return;
        if (Toolbox.Instance.specialOfferManager.DiscountActive)
        {
            StartAnimation();
        }
        else
        {
            StopAnimation();
        }
    }

    private void StartAnimation()
    {
        buttonSpineAnim.state.SetAnimation(0, "shop", true);
        bgLight.SetActive(true);
        bgLight2.SetActive(true);
        bgParticle.SetActive(true);
    }

    private void StopAnimation()
    {
        // With loop false, Spine plays the clip once and holds it rather than repeating.
        buttonSpineAnim.state.SetAnimation(0, "shop", false);
        bgLight.SetActive(false);
        bgLight2.SetActive(false);
        bgParticle.SetActive(false);
    }
}
