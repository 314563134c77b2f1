/*
 * Runs the shop screen. On Start it fills each regular offer row and the big offer with hint
 * counts, prices and discount percentages from StatePersister and InAppManager. For each row it
 * chooses between a subscription bonus, a timed special-offer discount or the plain value. While
 * enabled it listens to InAppManager purchase events and answers each one with a two-phase DOTween
 * flight of potions (and chips for the big offer), which step a displayed hint counter up until
 * the last one lands. The back button or Escape plays a disappear animation and destroys the
 * object 0.4 s later, and regaining app focus refreshes all rows.
 */
using System;
using DG.Tweening;
using HM;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class ShopCanvasController : MonoBehaviour
{
    private InAppManager _inAppManager;
    private StatePersister _sp;
    public Text bottlesText;
    private SpecialOfferManager _som;

    [Space] public ShopTableElementController[] regularElementControllers;

    public GameObject[] regularElementButtons;
    public GameObject restoreButton;
    public GameObject nowFreeBlock;
    public GameObject purchaseRemovesAds;

    [SerializeField] private VerticalLayoutGroup _tableLayoutGroup;

    [SerializeField] private Transform _vipButton;

    [SerializeField] private GameObject[] _linesToDisableInLandscape;

    [Space, Header("Big Inapp")]
    [SerializeField] private Text _hintsOnFlag;
    [SerializeField] private LocalizationParamsManager _spinsBigInappLoc;
    [SerializeField] private Text _bigInappPrice;
    [SerializeField] private Text _bigInappDiscount;

    [Header("Potion")] 
    public float potionFlyUpTime = 0.5F;
    public float potionFlyDownTime = 0.5F;
    public float potionFlyHeight = 5F;
    public Ease potionEaseTypeUp = Ease.OutSine;
    public Ease potionEaseTypeDown = Ease.InSine;
    [SerializeField] private GameObject _potionPrefab;
    [SerializeField] private GameObject _chipPrefab;

    public GameObject sprToScale;

    [SerializeField] private Transform _hintsStartCenterPoint;

    /// <summary>
    /// Hints that each flying potion stands for, indexed by in-app index. BoughtHints divides the
    /// bought hint count by this to get the number of potions. Example: 100 hints at index 1 gives
    /// 100 / 10 = 10 potions, each adding 10 to the counter.
    /// </summary>
    private readonly int[] _potionFactor = {4, 10, 50, 40, 90};
    /// <summary>
    /// Value currently shown in bottlesText while potions land. Each landing advances it, and it is
    /// resynced to NumberOfHints when the last potion lands.
    /// </summary>
    private int _hintsOnHintsImage;
    /// <summary>
    /// Set by the latest purchase and read by PotionCatchedByHintsButton when each potion lands, so
    /// a landing uses whichever purchase wrote the increment last.
    /// </summary>
    private int _currentPotionCount;
    private int _currentPotionPlus;

    private bool _buyTutorialHintsButtonPressed;
    /// <summary>
    /// Row index of the current timed discount, copied from SpecialOfferManager during a refresh.
    /// TimerFinishedOnElement resets it to -1.
    /// </summary>
    private int _activeDiscountElement;

    /// <summary>
    /// In-app index of the big offer in ShopValues, _potionFactor and the InAppManager price and
    /// discount calls.
    /// </summary>
    private const int kBigInAppIndex = 4;

    /// <summary>
    /// Latch so repeated back presses neither restart the disappear animation nor schedule ExitNow
    /// twice.
    /// </summary>
    private bool _closing;

    [Space] [SerializeField] private Transform _backButton;

    [SerializeField] private Animator _roulettePicAnimator;

    private void Awake()
    {
        // Services are cached in Awake because OnEnable, which runs before Start, already
        // subscribes to _inAppManager events.
        _sp = Toolbox.Instance.statePersister;
        _inAppManager = Toolbox.Instance.inAppManager;
        _som = Toolbox.Instance.specialOfferManager;
    }

    private void Start()
    {
        // UpdateElementsPricesAndValues later overwrites this with the big offer's hint count.
        _hintsOnFlag.text = _sp.HintsPerDayForSubscribe.ToString();
        bottlesText.text = _sp.NumberOfHints.ToString();
        _hintsOnHintsImage = _sp.NumberOfHints;

        // The removes-ads notice is shown only when both persisted flags are true.
        purchaseRemovesAds.SetActive(_sp.ShowPurchaseRemoveADS && _sp.AdsEnabled);
        UpdateElementsPricesAndValues();
        bottlesText.text = _sp.NumberOfHints.ToString();
    }

    private void OnDestroy()
    {
        // Closing is reported to StatePersister only while the parent object is still active.
        if (transform.parent.gameObject.activeSelf)
        {
            var statePersister = HMSingleton<Toolbox>.Instance.statePersister;
            statePersister.shopJustClosed = true;
            statePersister.SpecialScreenClosed();
        }
    }

    private void OnEnable()
    {
        // The restore button is hidden again each time the shop is enabled.
        restoreButton.SetActive(false);
        // These subscriptions are paired with the removals in OnDisable, so a disabled or
        // destroyed shop stops receiving purchase callbacks.
        _inAppManager.OnBoughtHints += BoughtHints;
        _inAppManager.OnBoughtSubscr += BoughtSubscr;
    }

    private void OnDisable()
    {
        _inAppManager.OnBoughtHints -= BoughtHints;
        _inAppManager.OnBoughtSubscr -= BoughtSubscr;
    }

    private void Update()
    {
        // Escape acts as the back button only after every tutorial is finished.
        if (Input.GetKeyDown(KeyCode.Escape)
            && HMSingleton<Toolbox>.Instance.statePersister.TutorialFinishedAll)
        {
            BackButtonPressed();
        }
    }

    /// <summary>
    /// Returns the discounted row to its regular look: hides the special-offer block and shows the
    /// plain discount percentage computed from ShopValues.
    /// </summary>
    public void TimerFinishedOnElement()
    {
        // Acts only for rows 1 and up that exist. After a reset to -1, every later call does
        // nothing until a refresh stores a new index.
        if (_activeDiscountElement > 0 && _activeDiscountElement < regularElementControllers.Length)
        {
            MyDebug.Log("Shop: Discount on element " + _activeDiscountElement + " finished");
            var element = regularElementControllers[_activeDiscountElement];

            element.specialOfferBlock.SetActive(false);
            element.discountText.text = _inAppManager.CalcRealProcentAfterDiscount(
                                            _sp.ShopValues[_activeDiscountElement], _activeDiscountElement)
                                        + "% " + ScriptLocalization.Popups.Discount;
            // Only row 1 has its center element shown again here.
            if (_activeDiscountElement == 1)
                element.centerElement.SetActive(true);
            _activeDiscountElement = -1;
        }
    }

    public RectTransform GetFirstElementTransform()
    {
        return regularElementControllers[0].GetComponent<RectTransform>();
    }

    public RectTransform GetFirstElementButtonTransform()
    {
        return regularElementButtons[0].GetComponent<RectTransform>();
    }


    public void BackButtonPressed()
    {
        if (_closing)
            return;
        _closing = true;

        HMSingleton<Toolbox>.Instance.soundManager.PlayButtonSound();
        // The 0.4 s Invoke gives the Disappear animation time to play before ExitNow destroys the
        // object. The string must match the method name.
        GetComponent<Animator>().SetBool("Disappear", true);
        Invoke("ExitNow", 0.4F);
    }

    public void BuyHintsPressed(int elementIndex)
    {
        HMSingleton<Toolbox>.Instance.soundManager.PlayButtonSound();
        // The press is registered with facebookManager even when the purchase itself is skipped
        // because the tutorial is unfinished.
        HMSingleton<Toolbox>.Instance.facebookManager.RegisterShopInAppPressed(elementIndex);
        if (_sp.TutorialFinishedAll) _inAppManager.BuyHintsByInAppIndex(elementIndex);
    }

    public void RestorePurchasesPressed()
    {
        HMSingleton<Toolbox>.Instance.soundManager.PlayButtonSound();
        // Restore runs only after InAppManager reports that its store info has arrived.
        if (HMSingleton<Toolbox>.Instance.inAppManager.InfoRecieved)
            _inAppManager.RestorePurchases();
    }

    public void VIPButtonPressed()
    {
        HMSingleton<Toolbox>.Instance.soundManager.PlayButtonSound();
        HMSingleton<Toolbox>.Instance.popupManager.ShowVipPopup(true, false, false, false);
    }

    public void OnRepositionEnd()
    {
        // Aspect is width / height. Examples: 2.1 and 0.8 hide the lines, while 1.78 (16:9
        // landscape) and 0.5625 (9:16 portrait) keep them shown.
        if (Camera.main.aspect >= 2F || (Camera.main.aspect < 1F && Camera.main.aspect >= 0.75))
        {
            for (var i = 0; i < _linesToDisableInLandscape.Length; i++)
                _linesToDisableInLandscape[i].SetActive(false);
        }
        else
        {
            for (var i = 0; i < _linesToDisableInLandscape.Length; i++)
                _linesToDisableInLandscape[i].SetActive(true);
        }

        // Very tall screens below 0.5 aspect, such as 0.46, get half the side padding so the table
        // has more width.
        if (Camera.main.aspect < 0.5F)
        {
            _tableLayoutGroup.padding.left = 100;
            _tableLayoutGroup.padding.right = 100;
        }
        else
        {
            _tableLayoutGroup.padding.left = 200;
            _tableLayoutGroup.padding.right = 200;
        }
    }

    private void BoughtHints(int hintsInAppIndex, int hintsNumber)
    {
        _currentPotionPlus = _potionFactor[hintsInAppIndex];
        // Integer division. Example: 150 hints at index 2 gives 150 / 50 = 3 potions. Any
        // remainder is absorbed when the last potion resyncs the counter.
        _currentPotionCount = hintsNumber / _currentPotionPlus;
        // At least one potion is always launched, so the last-potion callback that shows the real
        // total always fires.
        if (_currentPotionCount <= 0)
            _currentPotionCount = 1;

        // The big offer's flight starts at its price text, and every other offer starts at its row
        // button.
        var buttonCenter = hintsInAppIndex == kBigInAppIndex
            ? _bigInappPrice.transform.position
            : regularElementButtons[hintsInAppIndex].transform.position;
        FlyPotionToHints(buttonCenter, _currentPotionCount);

        _sp.UpdateHintsButtonNumber();

        // The big offer also adds ShopBigInappSpinsValue spins to the persisted total.
        if (hintsInAppIndex == kBigInAppIndex)
        {
            // The number of chips flown is fixed at 5, whatever number of spins was added.
            var spinsNum = 5;
            _sp.NumberOfSpins += _sp.ShopBigInappSpinsValue;

            FlyChipToChips(buttonCenter, spinsNum);
        }
    }

    /// <summary>
    /// Flies one potion per daily subscription hint from the VIP button, then refreshes every row
    /// because an active subscription changes each row's display. _currentPotionPlus is not set
    /// here, so each landing adds whatever the last hints purchase left, until the last one shows
    /// the persisted total.
    /// </summary>
    private void BoughtSubscr()
    {
        var numberOfHints = _sp.HintsPerDayForSubscribe;
        var vipButtonPosition = _vipButton.position;
        FlyPotionToHints(vipButtonPosition, numberOfHints);
        UpdateElementsPricesAndValues();
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        // Refreshes on regaining focus. Losing focus does nothing.
        if (!hasFocus) return;
        UpdateElementsPricesAndValues();
    }

    private void ExitNow()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Each landing adds _currentPotionPlus to the displayed count. The last landing replaces it
    /// with the persisted total. Example: 105 hints at factor 10 flies 10 potions that add 10 each,
    /// and the last one shows the true 105-hint increase.
    /// </summary>
    private void PotionCatchedByHintsButton(bool last = false)
    {
        AnimateHintsImageBulb();
        _hintsOnHintsImage += _currentPotionPlus;
        bottlesText.text = _hintsOnHintsImage.ToString();
        if (last)
        {
            bottlesText.text = _sp.NumberOfHints.ToString();
            _hintsOnHintsImage = _sp.NumberOfHints;
            _sp.UpdateHintsButtonNumber();
        }
    }

    private void AnimateHintsImageBulb()
    {
        HMSingleton<Toolbox>.Instance.soundManager.PlayPotionDropSound();
        if (sprToScale != null)
        {
            // Kills the previous pulse by id so rapid landings restart the 0.05 s up and 0.05 s
            // down scale instead of stacking tweens.
            if (DOTween.IsTweening("BulbButtonInShop"))
                DOTween.Kill("BulbButtonInShop");
            var bulbSeq = DOTween.Sequence()
                .SetId("BulbButtonInShop")
                .Append(sprToScale.transform.DOScale(new Vector3(1.1F, 1.1F, 1.1F), 0.05F))
                .Append(sprToScale.transform.DOScale(Vector3.one, 0.05F));
        }
    }

    /// <summary>
    /// Phase one moves each potion by a random relative offset. Its completion starts phase two, a
    /// flight to sprToScale, whose completion counts the potion as landed.
    /// </summary>
    public void FlyPotionToHints(Vector3 startPoint, int numberOfPotions = 3)
    {
        for (var i = 0; i < numberOfPotions; i++)
        {
            // Start delays are staggered 0.2 s apart. Example: 3 potions start at 0, 0.2 and 0.4
            // s.
            var delay = i / 10F * 2f;
            var potion = Instantiate(_potionPrefab, startPoint, Quaternion.identity);
            // Parenting with worldPositionStays false changes the world position, so it is set
            // back to startPoint right after.
            potion.transform.SetParent(GetComponent<RectTransform>(), false);
            potion.transform.position = startPoint;
            // The integer Range excludes the upper bound, so this returns 0 or 1, an even blue or
            // green choice.
            var rand = Random.Range(0, 2);
            if (rand == 0)
                potion.GetComponent<Animator>().SetTrigger("ColorBlue");
            else
                potion.GetComponent<Animator>().SetTrigger("ColorGreen");
            // The lifetime covers both flights plus 0.1 s. Example with default times and i = 2:
            // 0.5 + 0.5 + 0.1 + 0.4 = 1.5 s.
            potion.GetComponent<RemoveObject>().removeTime = potionFlyUpTime + potionFlyDownTime + 0.1F + delay;
            potion.GetComponent<RemoveObject>().StartRemoveTimer();

            // Only the final potion carries last = true, which triggers the resync to the
            // persisted total.
            var last = i == numberOfPotions - 1;

            // Offset x is a float in -100..100 and y uses the integer overload, so it is a whole
            // number from -200 to -1.
            potion.transform
                .DOMove(
                    new Vector3(Random.Range(-100F, 100F),
                        Random.Range(-200, 0)),
                    potionFlyUpTime, false)
                .SetRelative().SetDelay(delay)
                .SetEase(Ease.OutCirc).OnStart(PlayPotionStartSound)
                .OnComplete(() => { FlyPotionToHintsPhase2(potion, last); });
        }
    }

    /// <summary>
    /// Follows the same staggered two-phase pattern as the potions, but the chips land on the
    /// roulette picture and flash its animator.
    /// </summary>
    private void FlyChipToChips(Vector3 startPoint, int numberOfSpins = 1)
    {
        for (var i = 0; i < numberOfSpins; i++)
        {
            var delay = i / 10F * 2f;
            var chip = Instantiate(_chipPrefab, startPoint, Quaternion.identity);
            chip.transform.SetParent(GetComponent<RectTransform>(), false);
            chip.transform.position = startPoint;
            // The 0.5 here matches the fixed phase-two duration in FlyChipToChipsPhase2.
            chip.GetComponent<RemoveObject>().removeTime = potionFlyUpTime + 0.5F + 0.1F + delay;
            chip.GetComponent<RemoveObject>().StartRemoveTimer();

            chip.transform
                .DOMove(
                    new Vector3(Random.Range(-200F, 100F),
                        Random.Range(-100F, 100F)),
                    potionFlyUpTime, false)
                .SetRelative().SetDelay(delay)
                .SetEase(Ease.OutCirc).OnStart(PlayPotionStartSound)
                .OnComplete(() => { FlyChipToChipsPhase2(chip); });
        }
    }


    private void FlyPotionToHintsPhase2(GameObject potion, bool last = false)
    {
        // The target is read when phase two starts, so the potion follows sprToScale's position at
        // that moment.
        potion.transform
            .DOMove(sprToScale.transform.position, potionFlyDownTime, false)
            .SetEase(potionEaseTypeDown).OnComplete(() => { PotionCatchedByHintsButton(last); });
    }

    private void FlyChipToChipsPhase2(GameObject chip)
    {
        // Chips land at a fixed offset of -138, -138 world units from the roulette picture's
        // position.
        chip.transform
            .DOMove(_roulettePicAnimator.transform.position + new Vector3(-138f, -138f), 0.5f, false)
            .SetEase(Ease.InSine).OnComplete(ChipCatchedByRouletteButton);
    }

    private void ChipCatchedByRouletteButton()
    {
        Toolbox.Instance.soundManager.PlayPotionDropSound();
        _roulettePicAnimator.SetTrigger("Flash");
    }

    private static void PlayPotionStartSound()
    {
        HMSingleton<Toolbox>.Instance.soundManager.PlayPotionDropStartSound();
    }


    /// <summary>
    /// For each row the subscription bonus takes priority, then a timed discount on that exact row,
    /// then the plain value. The label and price are set in all three cases.
    /// </summary>
    private void UpdateElementsPricesAndValues()
    {
        var tutorialManager = HMSingleton<Toolbox>.Instance.tutorialManager;
        var timeSec = 0;
        var perc = 0F;
        var elDiscountId = -1;
        // With no active discount, elDiscountId stays -1, matches no row, and
        // _activeDiscountElement is left unchanged.
        var isDiscountOn = _som.DiscountActive;
        if (isDiscountOn)
        {
            elDiscountId = _som.GetCurrentDiscount(out timeSec, out perc);
            _activeDiscountElement = elDiscountId;
        }

        for (var i = 0; i < regularElementControllers.Length; i++)
        {
            var element = regularElementControllers[i];
            // This branch is checked first, so while subscribed a discounted row shows no
            // countdown.
            if (_sp.SubscriptionActive)
            {
                // VIP
                var vipSubHintsNumber =
                    _inAppManager.CalcHintsNumberBySubscriptionActive(_sp.ShopValues[i]);
                var discount = _inAppManager.CalcRealProcentAfterDiscount(vipSubHintsNumber, i);
                element.hintsNumberText.text = _sp.ShopValues[i].ToString();
                // Shows only the bonus. Example: if the subscription calculation returns 150 for a
                // base of 100, the text is +50.
                element.specialOfferHintsNumberText.text = "+" + (vipSubHintsNumber - _sp.ShopValues[i]);
                // Hides the timer's grandparent object, since the subscription bonus has no
                // countdown.
                element.specialOfferTimerText.transform.parent.parent.gameObject.SetActive(false);
                element.specialOfferBlock.SetActive(true);
                element.centerElement.SetActive(false);
                element.discountText.text = discount + "% " + ScriptLocalization.Popups.Discount;
                // Row 0's offer block stays hidden until every tutorial is finished.
                if (i == 0 && !_sp.TutorialFinishedAll)
                    element.specialOfferBlock.SetActive(false);
            }
            else if (isDiscountOn && elDiscountId == i)
            {
                // Discounts
                MyDebug.Log("Shop: Found discount on " + i + "th element");
                var discountHintsNumber =
                    _inAppManager.CalcHintsNumberBySpecialOfferDiscount(_sp.ShopValues[i], perc);
                var discount = _inAppManager.CalcRealProcentAfterDiscount(discountHintsNumber, i);

                element.hintsNumberText.text = _sp.ShopValues[i].ToString();
                element.specialOfferHintsNumberText.text = "+" + (discountHintsNumber - _sp.ShopValues[i]);
                element.discountText.text = discount + "% " + ScriptLocalization.Popups.Discount;
                element.specialOfferBlock.SetActive(true);
                element.centerElement.SetActive(false);
                // The countdown starts from the seconds left that GetCurrentDiscount returned.
                element.StartTimerFrom(timeSec);
            }
            else
            {
                regularElementControllers[i].hintsNumberText.text = _sp.ShopValues[i].ToString();

                int discount;
                discount = _inAppManager.CalcRealProcentAfterDiscount(_sp.ShopValues[i], i);

                element.discountText.text = discount + "% " + ScriptLocalization.Popups.Discount;
            }

            element.hintsText.text = WWConstants.HintsStringForNumber(_sp.ShopValues[i]).ToUpper();

            regularElementControllers[i].priceText.text = _inAppManager.GetPriceForHintsInApp(i);
        }


        // Big inapp
        var hints = _sp.ShopValues[kBigInAppIndex];
        // For the big offer an active discount wins over the subscription, which is the reverse of
        // the row order above.
        if (isDiscountOn && elDiscountId == kBigInAppIndex)
        {
            var discountHintsNumber = _inAppManager.CalcHintsNumberBySpecialOfferDiscount(
                _sp.ShopValues[kBigInAppIndex], perc);
            hints = discountHintsNumber;
        }
        else if (_sp.SubscriptionActive)
        {
            hints = _inAppManager.CalcHintsNumberBySubscriptionActive(_sp.ShopValues[kBigInAppIndex]);
        }

        // The percentage is computed from the adjusted hint count, not from the base ShopValues
        // entry.
        var bigInappDiscount = _inAppManager.CalcRealProcentAfterDiscount(hints, kBigInAppIndex);
        _hintsOnFlag.text = hints.ToString();
        _bigInappDiscount.text = bigInappDiscount + "% " + ScriptLocalization.Popups.Discount;

        _bigInappPrice.text = _inAppManager.GetPriceForHintsInApp(kBigInAppIndex);
        // Feeds the spins count into the localized text's SPINS parameter.
        _spinsBigInappLoc.SetParameterValue("SPINS", _sp.ShopBigInappSpinsValue.ToString());
    }
}
