/*
 * Shows the special-offer popup for a discounted in-app hint pack. It reads the current discount
 * from SpecialOfferManager and shows the base hint count, the bonus, the real percentage, the
 * price and a countdown. Buying starts the purchase through InAppManager, whose bought and failed
 * events it listens to only while enabled. Regaining app focus reads the discount again. Every
 * close goes through ShowDisappearAnimation and then PopupClosePressed.
 */
using HM;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class OfferPopupController : MonoBehaviour
{
	public PopupManager.PopupType popupType;

	[Space]
	[SerializeField]
	private Text _discountText;

	[SerializeField]
	private Text _buyButtonText;

	[Space]

	[SerializeField]
	private Text _plusText;

	[SerializeField]
	private Text _numberOfHintsText;

	[SerializeField]
	private Button _buyButton;

	[SerializeField]
	private TimerController _timerController;

	private InAppManager _inAppManager;

    // Hide in inspector
    [HideInInspector]
    public DownUIBlockController dowunUIBlockController;

	// Popup closing on go to app store and comes back
	// without making purchase, but we have big discount.
	// I hope client will be not so angry, but this is
	// bug with opening store.
	private bool _performingBuy = false;
	/// <summary>
	/// Set when the timer runs out during a purchase, so that a failed purchase then closes the
	/// popup instead of reloading the discount.
	/// </summary>
	private bool _needToClose = false;

	private int _inAppPos = -1;
	private int _timeLeft;

	private SpecialOfferManager _som;

	private float _discount;

    /// <summary>
    /// Indexed by the bought in-app index. OnBoughtHints divides the hint count by the matching
    /// entry.
    /// </summary>
    private int[] _potionFactor = new int[] { 4, 10, 50, 40 };

    private int _currentPotionCount;

    private int _currentPotionPlus;

	private enum Result
	{
		OkPressed,
		ClosePressed
	}

	[field: HideInInspector]
	public event System.Action onAppear;

	/// <summary>
	/// Managers are fetched in Awake because Unity runs it before OnEnable, which needs
	/// _inAppManager to subscribe.
	/// </summary>
	void Awake()
	{
		_inAppManager = HMSingleton<Toolbox>.Instance.inAppManager;
		_som = HMSingleton<Toolbox>.Instance.specialOfferManager;
	}

	void Start()
	{

		HMSingleton<Toolbox>.Instance.facebookManager.RegisterEventSpecialOpened();
		UpdateDiscountData();
	}

	void OnEnable()
	{
		_inAppManager.OnBoughtHints += OnBoughtHints;
		_inAppManager.OnPurchaseFailedAction += OnPurchaseFailed;
	}

	void OnDisable()
	{
		_inAppManager.OnBoughtHints -= OnBoughtHints;
        _inAppManager.OnPurchaseFailedAction -= OnPurchaseFailed;
	}

	void UpdateDiscountData()
	{
		StatePersister sp = HMSingleton<Toolbox>.Instance.statePersister;

		// When no discount is active, for example after the focus returns, the popup closes
		// instead of showing stale numbers.
		if (_som.DiscountActive)
		{
			_inAppPos = _som.GetCurrentDiscount(out _timeLeft, out _discount);
			_timerController.StartTimerFrom(_timeLeft);

			int wasHintsBeforeDiscount = sp.ShopValues[_inAppPos];
			int bougthAfterDiscount = _inAppManager.CalcHintsNumberBySpecialOfferDiscount(wasHintsBeforeDiscount, _discount);
			// The bonus is the discounted amount minus the base pack. Example: 100 base hints and
			// 150 after the discount show "100" and "+50".
			int extra = bougthAfterDiscount - wasHintsBeforeDiscount;

			_numberOfHintsText.text = wasHintsBeforeDiscount.ToString();
			_plusText.text = "+" + extra.ToString();
			_discountText.text = _inAppManager.CalcRealProcentAfterDiscount(bougthAfterDiscount, _inAppPos) + "% " + ScriptLocalization.Popups.Discount;
			_buyButtonText.text = _inAppManager.GetPriceForHintsInApp(_inAppPos);
		}
		else
		{
			ShowDisappearAnimation();
		}
	}

	public void JustAppeared()
	{
		if (onAppear != null)
			onAppear();
	}

	public void ClosePressed ()
	{
		HMSingleton<Toolbox>.Instance.soundManager.PlayButtonSound();
		ShowDisappearAnimation();
	}

	public void BuyButtonPressed ()
	{
		// Marked before the purchase starts, so a timer ending mid-purchase only marks the popup
		// for closing.
		_performingBuy = true;
		HMSingleton<Toolbox>.Instance.soundManager.PlayButtonSound();
		HMSingleton<Toolbox>.Instance.facebookManager.RegisterEventSpecialBuyPressed(_som.GetCurectDiscountState());
		_inAppManager.BuyHintsByInAppIndex(_inAppPos);
	}

	public void DisappearAnimationComplete()
	{
		HMSingleton<Toolbox>.Instance.popupManager.PopupClosePressed();
	}

	public void OnTimerEnded ()
	{
		// The timer ran out. The popup closes now, unless a purchase is still running.
		if (!_performingBuy)
		{
			ShowDisappearAnimation();
		}
		else
		{
			_needToClose = true;
		}
	}

	void OnApplicationFocus(bool hasFocus)
	{
		if (hasFocus)
		{
			UpdateDiscountData();
		}
	}

	void ShowDisappearAnimation ()
	{
		// The buy button is disabled first, so no purchase can start while the popup disappears.
		_buyButton.interactable = false;
		Animator anim = GetComponent<Animator>();
		if (anim != null)
		{
			anim.SetTrigger("Disappear");
		}
	}

	void OnBoughtHints (int inAppIndex, int hintsNumber)
	{
		// Integer division of hints by the pack's factor. Example: index 1 (factor 10) with 55
		// hints flies 5 potions, and the remainder is dropped. Success clears _performingBuy but
		// does not close the popup.
		_currentPotionPlus = _potionFactor[inAppIndex];
		_currentPotionCount = hintsNumber / _currentPotionPlus;

		_performingBuy = false;

		if (dowunUIBlockController != null)
        {
            dowunUIBlockController.FlyPotionsFromCenter(_currentPotionCount, true, _currentPotionPlus);
        }
	}

    void OnPurchaseFailed ()
	{
		_performingBuy = false;
		// A failure after the timer ended closes the popup. Otherwise the offer data is reloaded
		// and the popup stays open.
		if (_needToClose)
		{
			ShowDisappearAnimation();
		}
		else
		{
			UpdateDiscountData();
		}
	}
}
