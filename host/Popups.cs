// The host's popups and tutorial pieces that the kept managers show (PopupManager's popup prefabs, TutorialManager's
// comments, hands and light): what the game's prefab files hold, built in code (see Scenes.cs).
using System;
using EZObjectPools;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>A popup's entry clip: it plays when the popup is enabled, and the host declares its end event
    /// (JustAppeared) on the "Appear" parameter with Animator.AddEvent.</summary>
    public class AppearClip : MonoBehaviour
    {
        /// <summary>
        /// Runs on every enable, not only the first. A popup that is hidden and shown again replays
        /// its Appear transition and, through Root's events, raises JustAppeared again.
        /// </summary>
        void OnEnable()
        {
            GetComponent<Animator>().SetTrigger("Appear");
        }
    }

    /// <summary>
    /// Builds each popup through Scenes.Prefab under its own name; Wire is the entry point that
    /// hands the results to the managers.
    /// </summary>
    public static class Popups
    {
        /// <summary>
        /// The time passed to AddEvent for both the Appear and the Disappear event, so both fire at
        /// the same point, 0.4, in their clips.
        /// </summary>
        const float kClipTime = 0.4f;

        /// <summary>
        /// A property, so each read calls Scenes.BlankSprite() again. Bottle reads it five times,
        /// and WeekElement reads it once per element.
        /// </summary>
        static Sprite Blank { get { return Scenes.BlankSprite(); } }

        /// <summary>Gives the kept managers their prefabs and objects, as the first scene's file does.</summary>
        public static void Wire(GameObject managers)
        {
            // GetComponent expects the managers object to already carry PopupManager, and
            // TutorialManager for the last step.
            var pm = managers.GetComponent<PopupManager>();
            // These nine share the Plain builder and differ only in name, popup type, caption and
            // yes-button name. Each distinct name gives its own prefab.
            pm.notifyPopupPrefab = Plain("NotifyPopup", PopupManager.PopupType.Notification, "Allow notifications?", "AllowButton");
            pm.ratePopupPrefab = Plain("RatePopup", PopupManager.PopupType.Rate, "Enjoying the game? Rate us!", "RateButton");
            pm.facebookSignInPopupPrefab = Plain("FacebookSignInPopup", PopupManager.PopupType.FacebookSignIn, "Sign in with Facebook", "SignInButton");
            pm.failedToConnectPopupPrefab = Plain("FailedToConnectPopup", PopupManager.PopupType.FailedToConnectToFB, "Failed to connect to Facebook", "OkButton");
            pm.friendsMessageSentPopupPrefab = Plain("FriendsMessageSentPopup", PopupManager.PopupType.FriendsMessageSent, "Sent to your friends", "OkButton");
            pm.friendsMesssageNotSendPopupPrefab = Plain("FriendsMessageNotSentPopup", PopupManager.PopupType.FriendsMessageNotSent, "Not sent", "OkButton");
            pm.resetProgressPopupPrefab = Plain("ResetProgressPopup", PopupManager.PopupType.ResetProgress, "Reset all progress?", "YesButton");
            pm.noInternetPopupPrefab = Plain("NoInternetPopup", PopupManager.PopupType.NoInternet, "No internet connection", "OkButton");
            pm.wentWrongPopupPrefab = Plain("WentWrongPopup", PopupManager.PopupType.WentWrong, "Something went wrong", "OkButton");
            pm.roulettePopupPrefab = Roulette();
            // Portrait and landscape variants come from one builder with different names, so their
            // layouts are identical here; NewHints below does the same.
            pm.dailyPuzzlePortraitPopupPrefab = DailyPuzzle("DailyPuzzlePortraitPopup");
            pm.dailyPuzzleLandscapePopupPrefab = DailyPuzzle("DailyPuzzleLandscapePopup");
            pm.newHintsPopupPrefabPortrait = NewHints("NewHintsPortraitPopup");
            pm.newHintsPopupPrefabLandscape = NewHints("NewHintsLandscapePopup");
            pm.potPopupPrefab = Pot();
            // The second argument adds a framed background and leaves out the vertical layout
            // group; see Vip.
            pm.vipPopupPrefab = Vip("VipPopup", false);
            pm.vipPopupFramePrefab = Vip("VipFramePopup", true);
            pm.offerPopupPrefab = Offer();
            pm.newsPopupPrefab = News();
            pm.languagePopupPrefab = Language();
            pm.gotFriendsLeavesAndAskForPopupPrefab = GotFriends();
            // Tutorial adds a RectTransform and a Canvas to the managers object itself and parents
            // the tutorial pieces under it.
            Tutorial(managers);
        }

        #region Parts
        /// <summary>
        /// Every UI part starts with a RectTransform and then gets the extra components. Because
        /// active comes before the params list, any call that passes components also passes active,
        /// true or false, explicitly. The object is switched off only after all its components are
        /// added.
        /// </summary>
        static GameObject Go(string name, Transform parent, bool active = true, params Type[] components)
        {
            var go = Scenes.Make(name, parent, typeof(RectTransform));
            foreach (var t in components) go.AddComponent(t);
            go.SetActive(active);
            return go;
        }

        /// <summary>
        /// Uses the legacy UI Text component. The text defaults to empty, which suits timers and
        /// numbers that are filled later.
        /// </summary>
        static Text Label(string name, Transform parent, string text = "")
        {
            var label = Go(name, parent, true, typeof(Text)).GetComponent<Text>();
            label.text = text;
            return label;
        }

        /// <summary>A text showing an I2 term, with the parameters manager the code fills.</summary>
        static LocalizationParamsManager Term(string name, Transform parent, string term, Type textType = null)
        {
            // A null textType falls back to Text; Vip passes TextMeshProUGUI instead. The text,
            // the Localize and the parameters manager share one object, so callers reach the
            // Localize or the text with GetComponent on the returned manager.
            var go = Go(name, parent, true, textType ?? typeof(Text), typeof(Localize), typeof(LocalizationParamsManager));
            // The term goes into Localize's mTerm by field name, for example "Popups/YouHaveSpins"
            // for the roulette.
            Scenes.Set(go.GetComponent<Localize>(), "mTerm", term);
            return go.GetComponent<LocalizationParamsManager>();
        }

        static Button Button(string name, Transform parent, UnityEngine.Object target, string method)
        {
            // Forwards to Scenes.MakeButton. The method argument names the handler on the target
            // as a string, such as "YesPressed" on a PopupController.
            return Scenes.MakeButton(name, parent, target, method);
        }

        /// <summary>A popup's root: its Animator raises JustAppeared at the end of the entry clip and, when
        /// disappearEvent, DisappearAnimationComplete at the end of the Disappear clip.</summary>
        static GameObject Root(string name, bool disappearEvent, params Type[] components)
        {
            // AppearClip goes on every root built here, so each such popup triggers Appear
            // whenever it is enabled. Extra components are added after it, in the order given.
            var go = Scenes.Make(name, Runtime.PrefabRoot, typeof(RectTransform), typeof(Animator), typeof(AppearClip));
            foreach (var t in components) go.AddComponent(t);
            var animator = go.GetComponent<Animator>();
            // Both events sit at kClipTime. With disappearEvent false, only JustAppeared is
            // declared.
            animator.AddEvent("Appear", kClipTime, "JustAppeared");
            if (disappearEvent) animator.AddEvent("Disappear", kClipTime, "DisappearAnimationComplete");
            return go;
        }

        static PopupController Controller(GameObject root, PopupManager.PopupType type)
        {
            // Adds a PopupController beside whatever controller the root already has. GotFriends
            // ends up with both its own controller and this one.
            var pc = root.AddComponent<PopupController>();
            pc.popupType = type;
            return pc;
        }
        #endregion

        #region Popups
        /// <summary>A PopupController popup: a caption, a yes button and a close button.</summary>
        static GameObject Plain(string name, PopupManager.PopupType type, string caption, string yesName)
        {
            return Scenes.Prefab(name, () =>
            {
                // Plain popups always declare the Disappear event. Only the caption is kept on the
                // controller, as upText, and both buttons call the PopupController's YesPressed
                // and ClosePressed.
                var root = Root(name, true);
                var pc = Controller(root, type);
                pc.upText = Label("Caption", root.transform, caption).gameObject;
                Button(yesName, root.transform, pc, "YesPressed");
                Button("CloseButton", root.transform, pc, "ClosePressed");
                return root;
            });
        }

        static GameObject Roulette()
        {
            return Scenes.Prefab("RoulettePopup", () =>
            {
                var root = Root("RoulettePopup", true, typeof(PopupRouletteController));
                var rc = root.GetComponent<PopupRouletteController>();
                // Spin tuning: the wheel starts at 4000 with a drag of 1.5. speedToStartKick, at
                // 1000, lies between the start speed and speedToStop at 100, and
                // maxRangeToMoveElement is 30.
                rc.startSpeed = 4000f;
                rc.drag = 1.5f;
                rc.speedToStop = 100f;
                rc.speedToStartKick = 1000f;
                rc.maxRangeToMoveElement = 30f;
                rc.container = Go("Container", root.transform).transform;
                // One entry per wheel element, giving its hint count. Zeros show empty text, so
                // element 2 reads "2" while elements 1, 3, 5 and 6 read nothing.
                int[] hints = { 1, 0, 2, 0, 3, 0, 0 };
                rc.rouletteElements = new RectTransform[hints.Length];
                // The loop length comes from hints, so rouletteElements always has one slot per
                // entry.
                for (int i = 0; i < hints.Length; i++)
                {
                    // Each element nests Pic, then Drop, then Text. The controller gets the drop
                    // image and its text by field name, with a green drop color and white text.
                    var el = Go("Element" + i, rc.container, true, typeof(ElementController));
                    var ec = el.GetComponent<ElementController>();
                    ec.hints = hints[i];
                    ec.elementPic = Go("Pic", el.transform, true, typeof(Image)).transform;
                    var drop = Go("Drop", ec.elementPic, true, typeof(Image));
                    var text = Label("Text", drop.transform, hints[i] > 0 ? hints[i].ToString() : "");
                    Scenes.Set(ec, "_drop", drop.GetComponent<Image>());
                    Scenes.Set(ec, "_dropText", text);
                    Scenes.Set(ec, "_goodDropColor", new Color(0.4f, 0.8f, 0.2f));
                    Scenes.Set(ec, "_goodTextColor", new Color(1f, 1f, 1f));
                    ((RectTransform)el.transform).anchoredPosition = new Vector2(i * rc.elementWidth, 0f);
                    // Elements are placed elementWidth apart along x, so element 3 sits three
                    // widths from element 0.
                    rc.rouletteElements[i] = (RectTransform)el.transform;
                    // The last two elements, both with 0 hints, double as the two coin slots and
                    // hand their texts to coin1text and coin2text.
                    if (i == 5) { rc.coin1controller = ec; rc.coin1text = text; }
                    if (i == 6) { rc.coin2controller = ec; rc.coin2text = text; }
                }
                // The spin button holds the SPIN label, an inactive sand clock and a hidden timer
                // text, so all three move with the button.
                rc.spinButton = Button("SpinButton", root.transform, rc, "SpinButtonPressed");
                rc.spinText = Label("SpinText", rc.spinButton.transform, "SPIN").gameObject;
                rc.sandClock = Go("SandClock", rc.spinButton.transform, false, typeof(Image));
                rc.timerText = Label("Timer", rc.spinButton.transform);
                rc.timerText.gameObject.SetActive(false);
                rc.closeButton = Button("CloseButton", root.transform, rc, "CloseButtonPressed").gameObject;
                // The spins line is a localized term, while the no-spins line is fixed English
                // text.
                rc.youHaveText = Term("YouHaveText", root.transform, "Popups/YouHaveSpins").gameObject;
                rc.youDontHaveText = Label("YouDontHaveText", root.transform, "No free spins").gameObject;
                // Chips are a separate prefab with RemoveObject, not children of the popup.
                rc.chipPrefab = Scenes.Prefab("Chip", () => Scenes.Make("Chip", Runtime.PrefabRoot, typeof(RectTransform), typeof(Image), typeof(RemoveObject)));
                return root;
            });
        }

        /// <summary>The daily puzzle view: it plays its own closing (Invoke), so its Animator declares no
        /// Disappear event.</summary>
        static GameObject DailyPuzzle(string name)
        {
            return Scenes.Prefab(name, () =>
            {
                // Passing false means this view declares only the JustAppeared event.
                var root = Root(name, false, typeof(DailyPuzzleViewController));
                var dp = root.GetComponent<DailyPuzzleViewController>();
                var week = Go("Week", root.transform);
                // One WeekParticle prefab is built and shared by all seven day elements.
                var particle = Scenes.Prefab("WeekParticle", () => Scenes.Make("WeekParticle", Runtime.PrefabRoot, typeof(RectTransform), typeof(ParticleSystem)));
                dp.elementControllers = new WeekElementController[7];
                // Days are named Day1 to Day7, using i + 1 for index i.
                for (int i = 0; i < 7; i++) dp.elementControllers[i] = WeekElement("Day" + (i + 1), week.transform, particle);
                dp.backButton = Button("BackButton", root.transform, dp, "BackButtonPressed").gameObject;

                // The last-day, solved and soon containers all start inactive, each with its own
                // caption terms and buttons, for the controller to switch on.
                dp.lastDayContainer = Go("LastDayContainer", root.transform, false);
                dp.lastDayStringParams = Term("Caption", dp.lastDayContainer.transform, "UI/LastDayGift");
                // The OK buttons of the last-day and solved containers both call OkButtonPressed.
                Button("OkButton", dp.lastDayContainer.transform, dp, "OkButtonPressed");

                dp.solvedContainer = Go("SolvedContainer", root.transform, false);
                dp.solvedCaptionParams = Term("Caption", dp.solvedContainer.transform, "UI/YouWinHints");
                // solvedLocalize, like soonLocalize below, is the Localize on the caption object
                // that Term built, since Term keeps the Localize and the parameters manager on one
                // object.
                dp.solvedLocalize = dp.solvedCaptionParams.GetComponent<Localize>();
                dp.solvedSubCaptionParams = Term("SubCaption", dp.solvedContainer.transform, "UI/TomorrowYouWin");
                Button("OkButton", dp.solvedContainer.transform, dp, "OkButtonPressed");

                dp.soonContainer = Go("SoonContainer", root.transform, false);
                dp.soonCaptionParams = Term("Caption", dp.soonContainer.transform, "UI/WaitUntil");
                dp.soonLocalize = dp.soonCaptionParams.GetComponent<Localize>();
                dp.soonSubCaptionParams = Term("SubCaption", dp.soonContainer.transform, "UI/TomorrowYouWin");
                dp.soonTimerText = Label("Timer", dp.soonContainer.transform);
                // soonButton and the hidden soonOkButton both call BackButtonPressed; both are
                // stored by field name.
                Scenes.Set(dp, "soonButton", Button("SoonButton", dp.soonContainer.transform, dp, "BackButtonPressed").gameObject);
                var soonOk = Button("SoonOkButton", dp.soonContainer.transform, dp, "BackButtonPressed").gameObject;
                soonOk.SetActive(false);
                Scenes.Set(dp, "soonOkButton", soonOk);

                // The box's animator and the particle system each live on their own active child.
                dp.boxAnimator = Go("Box", root.transform, true, typeof(Image), typeof(Animator)).GetComponent<Animator>();
                dp.particleEmitter = Go("Particles", root.transform, true, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
                return root;
            });
        }

        static WeekElementController WeekElement(string name, Transform parent, GameObject particle)
        {
            // The same object carries the Image and the controller, so selfImage is the element's
            // own image. The particle may be null, as NewHints passes it.
            var el = Go(name, parent, true, typeof(Image), typeof(WeekElementController)).GetComponent<WeekElementController>();
            el.selfImage = el.GetComponent<Image>();
            el.drop = Go("Drop", el.transform, true, typeof(Image));
            // The drop text sits under the drop image; NewHints reuses it for its dropsText array.
            el.dropText = Label("Text", el.drop.transform);
            el.openedPic = Blank;
            el.particle = particle;
            return el;
        }

        /// <summary>The free hints (or spins) popup: it plays its own closing (Invoke), so its Animator declares
        /// no Disappear event and no entry clip runs (PopupManager sets Appear itself).</summary>
        static GameObject NewHints(string name)
        {
            return Scenes.Prefab(name, () =>
            {
                // Built with Scenes.Make rather than Root, so neither AppearClip nor any animator
                // event is attached.
                var root = Scenes.Make(name, Runtime.PrefabRoot, typeof(RectTransform), typeof(Animator), typeof(NewHintsCanvasController));
                var nh = root.GetComponent<NewHintsCanvasController>();
                nh.freeHintsBlock = Go("FreeHintsBlock", root.transform);
                nh.freeHints = Label("FreeHints", nh.freeHintsBlock.transform);
                nh.subCaption = Label("SubCaption", root.transform);
                var bottles = Go("Bottles", root.transform);
                // The bottle container, both bottles and the chips are set by field name, and the
                // chips start inactive.
                Scenes.Set(nh, "bottlesContainer", bottles);
                Scenes.Set(nh, "bottle1Controller", Bottle("Bottle1", bottles.transform));
                Scenes.Set(nh, "bottle2Controller", Bottle("Bottle2", bottles.transform));
                Scenes.Set(nh, "chipsContainer", Go("Chips", root.transform, false, typeof(Image)));
                nh.videoLabelContainer = Go("VideoLabels", root.transform, false);
                // Five video labels reuse WeekElement with no particle. dropsText takes the same
                // Text objects, so writing through either array changes the same label.
                nh.videoLabelsControllers = new WeekElementController[5];
                nh.dropsText = new Text[5];
                for (int i = 0; i < 5; i++)
                {
                    nh.videoLabelsControllers[i] = WeekElement("Video" + (i + 1), nh.videoLabelContainer.transform, null);
                    nh.dropsText[i] = nh.videoLabelsControllers[i].dropText;
                }
                // The timer is a child of the inactive sand clock, so it stays hidden until the
                // clock is switched on.
                nh.sandClockImage = Go("SandClock", root.transform, false, typeof(Image));
                nh.timerText = Label("Timer", nh.sandClockImage.transform);
                nh.okButton = Button("OkButton", root.transform, nh, "OkButtonPressed").gameObject;
                nh.backButton = Button("BackButton", root.transform, nh, "BackButtonPressed").gameObject;
                return root;
            });
        }

        static NewHintsBottleController Bottle(string name, Transform parent)
        {
            var bottle = Go(name, parent, true, typeof(NewHintsBottleController)).GetComponent<NewHintsBottleController>();
            // The bottle gets one fluid image, plus five blank sprites for fluidImagesArray.
            Scenes.Set(bottle, "fluidImage", Go("Fluid", bottle.transform, true, typeof(Image)).GetComponent<Image>());
            Scenes.Set(bottle, "fluidImagesArray", new[] { Blank, Blank, Blank, Blank, Blank });
            return bottle;
        }

        static GameObject Pot()
        {
            return Scenes.Prefab("PotPopup", () =>
            {
                var root = Root("PotPopup", true, typeof(PotPopupController));
                var pot = root.GetComponent<PotPopupController>();
                // popupType is set on the pot's own controller, since this root gets no separate
                // PopupController.
                pot.popupType = PopupManager.PopupType.Pot;
                // Page 1 starts active and page 2 starts inactive. The left and right page buttons
                // below call the pot's handlers.
                var page1 = Go("Page1", root.transform);
                var page2 = Go("Page2", root.transform, false);
                Scenes.Set(pot, "_page1", page1);
                Scenes.Set(pot, "_page2", page2);
                Scenes.Set(pot, "_numberText", Go("Number", page1.transform, true, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
                // The bonus texts are fixed English and are stored by field name, like the number
                // text and the yes button.
                Scenes.Set(pot, "_bonusReadyText", Label("BonusReadyText", page1.transform, "Bonus is ready!").gameObject);
                Scenes.Set(pot, "_bonusFilledText", Label("BonusFillText", page1.transform, "Collect leaves to fill the pot").gameObject);
                var yes = Button("YesButton", page1.transform, pot, "YesPressed");
                var yesText = Label("Text", yes.transform, "GET HINTS");
                // The mover gets the button's label as its only object to move, with an offset of
                // (0, -8).
                var mover = yes.gameObject.AddComponent<ButtonObjectsMover>();
                mover.objectsToMove = new[] { yesText.gameObject };
                mover.offset = new Vector2(0f, -8f);
                Scenes.Set(pot, "_yesButton", yes);
                Scenes.Set(pot, "_yesButtonText", yesText);
                Scenes.Set(pot, "_yesButtonTextMover", mover);
                // The disk starts inactive.
                Scenes.Set(pot, "_disk", Go("Disk", page1.transform, false, typeof(Image)));
                Label("Caption", page2.transform, "Swap leaves with your friends");
                Button("SwapButton", page2.transform, pot, "SwapButtonPressed");
                Scenes.Set(pot, "_leftButtonController", PageButton("LeftButton", root.transform, pot, "LeftButtonPressed"));
                Scenes.Set(pot, "_rightButtonController", PageButton("RightButton", root.transform, pot, "RightButtonPressed"));
                // The close button calls ClosePressed, as in the other popups.
                Button("CloseButton", root.transform, pot, "ClosePressed");
                return root;
            });
        }

        static LeftRightButtonUIController PageButton(string name, Transform parent, UnityEngine.Object target, string method)
        {
            // The page-turn controller sits on the button's own object and gets that button and a
            // Mark image child.
            var button = Button(name, parent, target, method);
            var lr = button.gameObject.AddComponent<LeftRightButtonUIController>();
            Scenes.Set(lr, "_button", button);
            Scenes.Set(lr, "_buttonMark", Go("Mark", button.transform, true, typeof(Image)));
            return lr;
        }

        /// <summary>The subscription popup; the frameless one (shown at start) stacks its buttons in a layout
        /// group.</summary>
        static GameObject Vip(string name, bool frame)
        {
            return Scenes.Prefab(name, () =>
            {
                var root = Root(name, true, typeof(VipPopupController));
                var vip = root.GetComponent<VipPopupController>();
                // Only the framed variant gets a Frame image.
                if (frame) Go("Frame", root.transform, true, typeof(Image));
                Scenes.Set(vip, "_hintsPerDayParams", Term("HintsPerDay", root.transform, "Popups/VipHintsPerDay"));
                // An empty Type array gives a container with only a RectTransform. The layout
                // group, and the field that points at it, exist only in the frameless variant, so
                // the framed one leaves _buttonsContainerLayoutGroup unset here.
                var buttons = Go("Buttons", root.transform, true, frame ? new Type[0] : new[] { typeof(VerticalLayoutGroup) });
                if (!frame) Scenes.Set(vip, "_buttonsContainerLayoutGroup", buttons.GetComponent<VerticalLayoutGroup>());
                var week = Button("WeekButton", buttons.transform, vip, "BuyWeeekPressed");
                var month = Button("MonthButton", buttons.transform, vip, "BuyMonthPressed");
                var year = Button("YearButton", buttons.transform, vip, "BuyYearPressed");
                Scenes.Set(vip, "_weekSubscrButton", week);
                Scenes.Set(vip, "_monthSubscrButton", month);
                Scenes.Set(vip, "_yearSubscrButton", year);
                Scenes.Set(vip, "_weekButtonText", Go("Text", week.transform, true, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
                Scenes.Set(vip, "_monthButtonText", Go("Text", month.transform, true, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
                Scenes.Set(vip, "_yearButtonText", Go("Text", year.transform, true, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
                // The week button's sub text is a TextMeshProUGUI term, and the controller gets
                // both its text and its parameters manager.
                var sub = Term("SubText", week.transform, "Popups/VipTrial", typeof(TextMeshProUGUI));
                Scenes.Set(vip, "_weekButtonSubText", sub.GetComponent<TextMeshProUGUI>());
                Scenes.Set(vip, "_weekButtonSubtextLocalization", sub);
                Scenes.Set(vip, "_ded", Go("Ded", root.transform, true, typeof(Image)));
                Button("CloseButton", root.transform, vip, "ClosePressed");
                return root;
            });
        }

        static GameObject Offer()
        {
            return Scenes.Prefab("OfferPopup", () =>
            {
                var root = Root("OfferPopup", true, typeof(OfferPopupController));
                var offer = root.GetComponent<OfferPopupController>();
                offer.popupType = PopupManager.PopupType.Offer;
                Scenes.Set(offer, "_discountText", Label("Discount", root.transform));
                Scenes.Set(offer, "_numberOfHintsText", Label("NumberOfHints", root.transform));
                Scenes.Set(offer, "_plusText", Label("Plus", root.transform));
                // The buy button and its label go to the controller by field name.
                var buy = Button("BuyButton", root.transform, offer, "BuyButtonPressed");
                Scenes.Set(offer, "_buyButton", buy);
                Scenes.Set(offer, "_buyButtonText", Label("Text", buy.transform));
                var timer = Go("Timer", root.transform, true, typeof(TimerController)).GetComponent<TimerController>();
                Scenes.Set(timer, "_timerText", Label("Text", timer.transform));
                // A persistent listener ties the timer's onTimerZero to the offer's OnTimerEnded,
                // so the offer is called when its countdown reaches zero.
                timer.onTimerZero.AddPersistentListener(offer, "OnTimerEnded");
                Scenes.Set(offer, "_timerController", timer);
                Button("CloseButton", root.transform, offer, "ClosePressed");
                return root;
            });
        }

        static GameObject News()
        {
            return Scenes.Prefab("NewsPopup", () =>
            {
                var root = Root("NewsPopup", true, typeof(NewsPopupController));
                var news = root.GetComponent<NewsPopupController>();
                news.popupType = PopupManager.PopupType.News;
                Scenes.Set(news, "mainText", Label("Text", root.transform));
                // The OK button calls YesPressed, the same handler Plain's yes button uses.
                Button("OkButton", root.transform, news, "YesPressed");
                Button("CloseButton", root.transform, news, "ClosePressed");
                return root;
            });
        }

        static GameObject Language()
        {
            return Scenes.Prefab("LanguagePopup", () =>
            {
                var root = Root("LanguagePopup", true, typeof(LanguagePopupController));
                var lang = root.GetComponent<LanguagePopupController>();
                lang.popupType = PopupManager.PopupType.Language;
                // The left arrow starts in LeftEnabled and the right arrow in RightEnabled.
                Scenes.Set(lang, "_leftButton", Arrow("LeftButton", root.transform, lang, "LeftButtonPressed", UILeftRightButtonController.ButtonState.LeftEnabled));
                Scenes.Set(lang, "_rightButton", Arrow("RightButton", root.transform, lang, "RightButtonPressed", UILeftRightButtonController.ButtonState.RightEnabled));
                Button("YesButton", root.transform, lang, "YesPressed");
                Button("CloseButton", root.transform, lang, "ClosePressed");
                return root;
            });
        }

        static UILeftRightButtonController Arrow(string name, Transform parent, UnityEngine.Object target, string method, UILeftRightButtonController.ButtonState state)
        {
            // The arrow controller sits on the button's object. Its active color is an Image
            // child, and its state is set by field name.
            var lr = Button(name, parent, target, method).gameObject.AddComponent<UILeftRightButtonController>();
            lr.activeColor = Go("ActiveColor", lr.transform, true, typeof(Image)).GetComponent<Image>();
            Scenes.Set(lr, "state", state);
            return lr;
        }

        static GameObject GotFriends()
        {
            return Scenes.Prefab("GotFriendsLeavesAndAskForPopup", () =>
            {
                var root = Root("GotFriendsLeavesAndAskForPopup", true, typeof(GotFriendsLeavesAndAskForController));
                var gf = root.GetComponent<GotFriendsLeavesAndAskForController>();
                // This popup carries its own controller and a PopupController, linked through
                // _popupController. The yes button goes to its own controller, while close and
                // inbox go to the PopupController.
                var pc = Controller(root, PopupManager.PopupType.GotFriendsLeavesAndAskFor);
                Scenes.Set(gf, "_popupController", pc);
                var avas = Go("Avas", root.transform, true, typeof(HorizontalLayoutGroup), typeof(FBPopupLeavesAvasContainerController));
                var ac = avas.GetComponent<FBPopupLeavesAvasContainerController>();
                var slots = new GameObject[5];
                for (int i = 0; i < slots.Length; i++)
                {
                    // Five avatar slots, each inactive, with its loader and three inactive marks
                    // for send, ask and both.
                    slots[i] = Go("Ava" + i, avas.transform, false, typeof(Image), typeof(AsyncImageLoader), typeof(PopupFBAvaController));
                    var ava = slots[i].GetComponent<PopupFBAvaController>();
                    Scenes.Set(ava, "_loader", slots[i].GetComponent<AsyncImageLoader>());
                    Scenes.Set(ava, "_sendPic", Go("SendPic", slots[i].transform, false, typeof(Image)));
                    Scenes.Set(ava, "_askPic", Go("AskPic", slots[i].transform, false, typeof(Image)));
                    Scenes.Set(ava, "_sendaskPic", Go("SendAskPic", slots[i].transform, false, typeof(Image)));
                }
                Scenes.Set(ac, "_avas", slots);
                Scenes.Set(ac, "_layGroup", avas.GetComponent<HorizontalLayoutGroup>());
                // Five spacings, from 0 down to -80 in steps of 20, as many as there are slots.
                Scenes.Set(ac, "_spacings", new[] { 0f, -20f, -40f, -60f, -80f });
                Scenes.Set(gf, "_avasContainerCtrl", ac);
                // The send and ask blocks each get a layout group and a number text, all handed
                // over by field name.
                var send = Go("SendBlock", root.transform, true, typeof(HorizontalLayoutGroup));
                var ask = Go("AskBlock", root.transform, true, typeof(HorizontalLayoutGroup));
                Scenes.Set(gf, "_sendBlock", send);
                Scenes.Set(gf, "_askBlock", ask);
                Scenes.Set(gf, "_sendBlockLay", send.GetComponent<HorizontalLayoutGroup>());
                Scenes.Set(gf, "_askBlockLay", ask.GetComponent<HorizontalLayoutGroup>());
                Scenes.Set(gf, "_sendNumber", Go("Number", send.transform, true, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
                Scenes.Set(gf, "_askNumber", Go("Number", ask.transform, true, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
                Scenes.Set(gf, "_yesButton", Button("YesButton", root.transform, gf, "YesButtonPressed"));
                Scenes.Set(gf, "_closeButton", Button("CloseButton", root.transform, pc, "ClosePressed"));
                Button("InboxButton", root.transform, pc, "AboutPressed");
                return root;
            });
        }
        #endregion

        #region Tutorial
        /// <summary>The managers' object is also the tutorial's overlay canvas: TutorialManager keeps its screen
        /// comments, hand and light under its own RectTransform.</summary>
        static void Tutorial(GameObject managers)
        {
            // Adding a RectTransform replaces the object's Transform, and the Canvas turns it into
            // a canvas, so the UI pieces built with Go below sit under it.
            managers.AddComponent<RectTransform>();
            managers.AddComponent<Canvas>();
            var tm = managers.GetComponent<TutorialManager>();
            Scenes.Set(tm, "_tutorialLight", (RectTransform)Go("TutorialLight", managers.transform, true, typeof(Image), typeof(Animator)).transform);
            // The error comment uses a red of (0.9, 0.3, 0.3) with white text.
            Scenes.Set(tm, "_errorCommentColor", new Color(0.9f, 0.3f, 0.3f));
            Scenes.Set(tm, "_errorTextColor", new Color(1f, 1f, 1f));
            // The two UI comments are canvas bubbles and the other two are world bubbles; see
            // Comment.
            tm.upCommentUI = Comment("UpCommentUI", true);
            tm.downCommentUI = Comment("DownCommentUI", true);
            tm.upComment = Comment("UpComment", false);
            tm.downComment = Comment("DownComment", false);

            var disk = Scenes.Prefab("LightDisk", () => Scenes.Make("LightDisk", Runtime.PrefabRoot, typeof(SpriteRenderer), typeof(TimedDisable), typeof(LightDiskController)));
            // The pool lives under the managers object and copies the LightDisk prefab as its
            // template.
            tm.lightDiskPool = Scenes.Make("LightDiskPool", managers.transform, typeof(EZObjectPool)).GetComponent<EZObjectPool>();
            tm.lightDiskPool.Template = disk;

            tm.handPrefabWorld = Scenes.Prefab("MovingHand", () =>
            {
                var hand = Scenes.Make("MovingHand", Runtime.PrefabRoot, typeof(SpriteRenderer), typeof(Animator), typeof(TutorialMovingHandController));
                Scenes.Set(hand.GetComponent<TutorialMovingHandController>(), "_selfAnimator", hand.GetComponent<Animator>());
                // The hand's own LightDisk child is a plain inactive sprite, not a copy of the
                // pooled prefab.
                Scenes.Make("LightDisk", hand.transform, typeof(SpriteRenderer)).SetActive(false);
                return hand;
            });
            // The indefinite hand is a UI image with an animator.
            tm.handIndefinitePrefabUI = Scenes.Prefab("IndefiniteHand", () => Scenes.Make("IndefiniteHand", Runtime.PrefabRoot, typeof(RectTransform), typeof(Image), typeof(Animator)));
        }

        /// <summary>A speech bubble: on a canvas (Image and Text) or in the world (SpriteRenderer and TextMesh).</summary>
        static GameObject Comment(string name, bool screen)
        {
            return Scenes.Prefab(name, () =>
            {
                // The screen bubble gets a RectTransform and its Body is a Go part. The world
                // bubble and its Body are plain objects.
                var root = screen ? Scenes.Make(name, Runtime.PrefabRoot, typeof(RectTransform), typeof(CommentController))
                    : Scenes.Make(name, Runtime.PrefabRoot, typeof(CommentController));
                var cc = root.GetComponent<CommentController>();
                var body = screen ? Go("Body", root.transform) : Scenes.Make("Body", root.transform);
                Scenes.Set(cc, "_body", body.transform);
                if (screen)
                {
                    Scenes.Set(cc, "_bubbleImage", Go("Bubble", body.transform, true, typeof(Image)).GetComponent<Image>());
                    Scenes.Set(cc, "_textUI", Label("Text", body.transform));
                    // The same _sideOffset field takes 120 for the canvas bubble and 1.2 for the
                    // world bubble.
                    Scenes.Set(cc, "_sideOffset", 120f);
                    // The dots and cross signs start inactive in both variants.
                    Scenes.Set(cc, "_dotsSign", Go("Dots", body.transform, false, typeof(Image)));
                    Scenes.Set(cc, "_crossSign", Go("Cross", body.transform, false, typeof(Image)));
                }
                else
                {
                    Scenes.Set(cc, "_bubbleSprite", Scenes.Make("Bubble", body.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>());
                    // The world text is a TextMesh together with its MeshRenderer.
                    Scenes.Set(cc, "_textWorld", Scenes.Make("Text", body.transform, typeof(MeshRenderer), typeof(TextMesh)).GetComponent<TextMesh>());
                    Scenes.Set(cc, "_sideOffset", 1.2f);
                    var dots = Scenes.Make("Dots", body.transform, typeof(SpriteRenderer));
                    var cross = Scenes.Make("Cross", body.transform, typeof(SpriteRenderer));
                    dots.SetActive(false);
                    cross.SetActive(false);
                    Scenes.Set(cc, "_dotsSign", dots);
                    Scenes.Set(cc, "_crossSign", cross);
                }
                return root;
            });
        }
        #endregion
    }
}
