using System;
using System.Collections.Generic;
using Billing;
using HM;
using UnityEngine;

/// <summary>
/// Buys hint packs and subscriptions through the store's billing service and keeps StatePersister's subscription
/// state to the store's receipts. Nothing is granted unless the store answers a purchase as paid. This object
/// persists across scenes, and it registers itself as the shared instance through Toolbox.
/// </summary>
public class InAppManager : MonoBehaviour
{
    public enum SubscriptionType { WEEK, MONTH, YEAR }

    private const string kInAppIdPrefix = "iap.";
    private const int kBigInAppIndex = 4;
    private const string kSubscriptionTimeKey = "CheckSubcriptionLastTime";
    private static readonly int[] kSubscriptionDays = { 7, 30, 365 };

    // Prices of the hint packs by in-app index, and of the week, month and year subscriptions, as set up in the store.
    [SerializeField]
    private float[] _hintsInAppPrices = { 0.99f, 1.99f, 4.99f, 9.99f, 19.99f };
    [SerializeField]
    private float[] _subscrInAppPrices = { 2.99f, 7.99f, 29.99f };
    // Extra hints, in percent, that subscribers get with every hint pack.
    [SerializeField]
    private float _subscriptionHintsProcent = 50f;

    /// <summary>In-app index and the number of hints added.</summary>
    public event Action<int, int> OnBoughtHints;
    public event Action OnBoughtSubscr;
    public event Action OnPurchaseFailedAction;

    /// <summary>True once the store has answered with the products and their prices.</summary>
    public bool InfoRecieved { get; private set; }

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        Toolbox.Instance.inAppManager = this;
    }

    private void Start()
    {
        var products = new Dictionary<string, float>();
        for (int i = 0; i < _hintsInAppPrices.Length; i++)
            products[HintsInAppId(i)] = _hintsInAppPrices[i];
        foreach (SubscriptionType type in Enum.GetValues(typeof(SubscriptionType)))
            products[SubscrInAppId(type)] = _subscrInAppPrices[(int)type];

        Store.Initialize(products, ok =>
        {
            InfoRecieved = ok;
            CheckSubscriptionValidity();
        });
    }

    public string GetPriceForHintsInApp(int inAppIndex)
    {
        return Store.GetPriceString(HintsInAppId(inAppIndex));
    }

    public string GetPriceForSubscribeInApp(SubscriptionType type)
    {
        return Store.GetPriceString(SubscrInAppId(type));
    }

    public void BuyHintsByInAppIndex(int inAppIndex)
    {
        string id = HintsInAppId(inAppIndex);
        Store.Buy(id, purchase =>
        {
            if (!purchase.Paid)
            {
                PurchaseFailed();
                return;
            }

            StatePersister sp = Toolbox.Instance.statePersister;
            int hintsBefore = sp.NumberOfHints;
            int hints = HintsForInApp(inAppIndex);
            sp.AddHint(hints);
            RegisterPurchase(purchase, hintsBefore);
            OnBoughtHints?.Invoke(inAppIndex, hints);
        });
    }

    /// <summary>A bought subscription brings the first day's hints at once; the next come a period later.</summary>
    public void BuySubscr(SubscriptionType type)
    {
        Store.Buy(SubscrInAppId(type), purchase =>
        {
            if (!purchase.Paid)
            {
                PurchaseFailed();
                return;
            }

            StatePersister sp = Toolbox.Instance.statePersister;
            int hintsBefore = sp.NumberOfHints;
            // The free trial is the week subscription's.
            if (type == SubscriptionType.WEEK)
                sp.TrialSubscriptionUsed = true;
            CheckSubscriptionValidity();
            sp.AddHint(sp.HintsPerDayForSubscribe);
            TimeManager.Instance.ResetTimeStampForKey(kSubscriptionTimeKey);
            RegisterPurchase(purchase, hintsBefore);
            OnBoughtSubscr?.Invoke();
        });
    }

    public void RestorePurchases()
    {
        Store.Restore(() => CheckSubscriptionValidity());
    }

    /// <summary>
    /// The subscription is active only while a paid receipt of one is within its period. With saveState the change
    /// is saved at once.
    /// </summary>
    public void CheckSubscriptionValidity(bool saveState = true)
    {
        bool active = false;
        foreach (Purchase receipt in Store.Receipts())
        {
            foreach (SubscriptionType type in Enum.GetValues(typeof(SubscriptionType)))
            {
                if (receipt.ProductId == SubscrInAppId(type) && DateTime.UtcNow < receipt.Date.AddDays(kSubscriptionDays[(int)type]))
                    active = true;
            }
        }

        StatePersister sp = Toolbox.Instance.statePersister;
        if (sp.SubscriptionActive != active)
        {
            sp.SubscriptionActive = active;
            if (saveState)
                sp.SaveData();
        }
    }

    /// <summary>For example, 100 hints with a 50% discount become 150.</summary>
    public int CalcHintsNumberBySpecialOfferDiscount(int hintsNumber, float discountProcent)
    {
        return Mathf.RoundToInt(hintsNumber * (100f + discountProcent) / 100f);
    }

    public int CalcHintsNumberBySubscriptionActive(int hintsNumber)
    {
        return CalcHintsNumberBySpecialOfferDiscount(hintsNumber, _subscriptionHintsProcent);
    }

    /// <summary>
    /// How many percent more hints per price this pack gives than the smallest pack at its usual size. For example,
    /// 30 hints for 2.00 against 10 for 1.00 is 50%.
    /// </summary>
    public int CalcRealProcentAfterDiscount(int hintsNumber, int inAppIndex)
    {
        StatePersister sp = Toolbox.Instance.statePersister;
        float baseHintsPerPrice = sp.ShopValues[0] / _hintsInAppPrices[0];
        return Mathf.RoundToInt((hintsNumber / _hintsInAppPrices[inAppIndex] / baseHintsPerPrice - 1f) * 100f);
    }

    /// <summary>
    /// The hints a pack brings, as the shop shows them: the subscription bonus, or the special offer on this pack,
    /// with the offer first for the big pack.
    /// </summary>
    private int HintsForInApp(int inAppIndex)
    {
        StatePersister sp = Toolbox.Instance.statePersister;
        SpecialOfferManager som = Toolbox.Instance.specialOfferManager;
        int hints = sp.ShopValues[inAppIndex];
        int timeLeft;
        float discount = 0f;
        bool discountHere = som.DiscountActive && som.GetCurrentDiscount(out timeLeft, out discount) == inAppIndex;

        if (sp.SubscriptionActive && !(discountHere && inAppIndex == kBigInAppIndex))
            return CalcHintsNumberBySubscriptionActive(hints);
        if (discountHere)
            return CalcHintsNumberBySpecialOfferDiscount(hints, discount);
        return hints;
    }

    /// <summary>
    /// The screen that asked for the purchase hears of the failure first (the VIP popup closes on it); the player is
    /// told that something went wrong unless a popup is still up.
    /// </summary>
    private void PurchaseFailed()
    {
        OnPurchaseFailedAction?.Invoke();
        Toolbox.Instance.popupManager.ShowWentWrongPopup();
    }

    private void RegisterPurchase(Purchase purchase, int hintsBefore)
    {
        StatePersister sp = Toolbox.Instance.statePersister;
        Toolbox.Instance.parseManager.RegisterPurchase(Store.GetPrice(purchase.ProductId), Store.Currency, purchase.ProductId,
            sp.CurrentLevelPack, sp.CurrentLevel, 0, hintsBefore, sp.SessionCounter, purchase.TransactionId);
    }

    private static string HintsInAppId(int inAppIndex)
    {
        return kInAppIdPrefix + "hints" + inAppIndex;
    }

    private static string SubscrInAppId(SubscriptionType type)
    {
        return kInAppIdPrefix + "subscr." + type.ToString().ToLowerInvariant();
    }
}
