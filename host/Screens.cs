// The host's screen prefabs that the scenes' button managers instantiate (shop, settings, missions, inbox, Facebook
// leaderboard) and the small prefabs these screens make (potions, chips, friends' rows): what the game's
// prefab files hold, built in code (see Scenes.cs). Each screen closes itself (its back button's Disappear, then
// ExitNow destroys it), and its OnDestroy tells StatePersister.SpecialScreenClosed, so the scene returns to WaitingTurn.
using System;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Each public method returns a screen prefab built once through Scenes.Prefab under its name,
    /// so later calls give back the same object. The scenes' button managers keep these objects as
    /// templates.
    /// </summary>
    public static class Screens
    {
        static readonly Type RT = typeof(RectTransform);

        /// <summary>
        /// Every screen root carries an Animator because clip events are added to it, such as the
        /// shop's Appear event.
        /// </summary>
        static GameObject Root(string name)
        {
            return Scenes.Make(name, Runtime.PrefabRoot, RT, typeof(Animator));
        }

        /// <summary>
        /// Passing false makes the block start inactive, as the special offer block, the claim
        /// block and the send canvas do, until their controllers show them.
        /// </summary>
        static GameObject Block(string name, Transform parent, bool active = true)
        {
            var go = Scenes.Make(name, parent, RT);
            go.SetActive(active);
            return go;
        }

        static Text Label(string name, Transform parent)
        {
            return Scenes.Make(name, parent, RT, typeof(Text)).GetComponent<Text>();
        }

        static Image Picture(string name, Transform parent)
        {
            return Scenes.Make(name, parent, RT, typeof(Image)).GetComponent<Image>();
        }

        static AsyncImageLoader Userpic(Transform parent)
        {
            // The picture and its loader sit on one object named Userpic. The leaderboard makes
            // one per leader, each under a different parent.
            return Scenes.Make("Userpic", parent, RT, typeof(Image), typeof(AsyncImageLoader)).GetComponent<AsyncImageLoader>();
        }

        /// <summary>A text with a localized term and its parameters, as I2's Localize shows it.</summary>
        static GameObject Localized(string name, Transform parent, string term)
        {
            // The Text, the params manager and Localize share one object, so the params fill the
            // term's placeholders in that same Text.
            var go = Scenes.Make(name, parent, RT, typeof(Text), typeof(LocalizationParamsManager), typeof(Localize));
            // The term is set in Localize's mTerm field through Scenes.Set. An empty term leaves
            // the text for the owning controller to set later.
            Scenes.Set(go.GetComponent<Localize>(), "mTerm", term);
            return go;
        }

        /// <summary>A potion that flies to the hints image (its colour is an animator trigger); removed after its flight.
        /// The same prefab as the main scene's (Scenes.Prefab keeps one per name).</summary>
        static GameObject Potion()
        {
            // It is built under Runtime.PrefabRoot rather than under a screen, so the shop and
            // both missions screens get the same potion object as their template.
            return Scenes.Prefab("Potion", () => Scenes.Make("Potion", Runtime.PrefabRoot, typeof(Image), typeof(Animator), typeof(RemoveObject)));
        }

        /// <summary>A roulette chip that flies to the roulette picture; removed after its flight. The same prefab as the
        /// roulette popup's.</summary>
        static GameObject Chip()
        {
            // Like Potion, this is one shared object under Runtime.PrefabRoot, used by the shop
            // and both missions prefabs.
            return Scenes.Prefab("Chip", () => Scenes.Make("Chip", Runtime.PrefabRoot, typeof(RectTransform), typeof(Image), typeof(RemoveObject)));
        }

        #region Shop
        public static GameObject Shop()
        {
            return Scenes.Prefab("ShopCanvas", () =>
            {
                var root = Root("ShopCanvas");
                var shop = root.AddComponent<ShopCanvasController>();
                // At 0.3 seconds into the root's Appear clip, the animator calls OnRepositionEnd
                // on ShopCanvasController.
                root.GetComponent<Animator>().AddEvent("Appear", 0.3f, "OnRepositionEnd");
                var t = root.transform;
                Scenes.Set(shop, "_backButton", Scenes.MakeButton("BackButton", t, shop, "BackButtonPressed").transform);
                shop.sprToScale = Picture("HintsImage", t).gameObject;
                // The text is a child of HintsImage, so it moves and scales with sprToScale.
                shop.bottlesText = Label("BottlesText", shop.sprToScale.transform);
                Scenes.Set(shop, "_roulettePicAnimator", Scenes.Make("RoulettePic", t, RT, typeof(Image), typeof(Animator)).GetComponent<Animator>());
                Scenes.Set(shop, "_hintsStartCenterPoint", Block("HintsStartCenterPoint", t).transform);

                var table = Scenes.Make("Table", t, RT, typeof(VerticalLayoutGroup));
                Scenes.Set(shop, "_tableLayoutGroup", table.GetComponent<VerticalLayoutGroup>());
                // There are four hint-pack rows with a divider line after each of the first three.
                // In creation order, the vertical layout gets Element0, Line0, Element1, Line1,
                // Element2, Line2, Element3.
                shop.regularElementControllers = new ShopTableElementController[4];
                shop.regularElementButtons = new GameObject[4];
                var lines = new GameObject[3];
                for (int i = 0; i < 4; i++)
                {
                    shop.regularElementControllers[i] = ShopRow(shop, table.transform, i);
                    // Find looks for a direct child named BuyButton, which ShopRow creates. If
                    // that name changes, Find returns null and this line throws.
                    shop.regularElementButtons[i] = shop.regularElementControllers[i].transform.Find("BuyButton").gameObject;
                    // Only three lines are made, so the last row has none below it. The lines
                    // array therefore has length 3 while the row arrays have length 4.
                    if (i < 3) lines[i] = Picture("Line" + i, table.transform).gameObject;
                }
                Scenes.Set(shop, "_linesToDisableInLandscape", lines);

                var big = Block("BigInapp", t);
                Scenes.Set(shop, "_hintsOnFlag", Label("HintsOnFlag", big.transform));
                Scenes.Set(shop, "_spinsBigInappLoc", Localized("Spins", big.transform, "Popups/BigInappSpins").GetComponent<LocalizationParamsManager>());
                Scenes.Set(shop, "_bigInappDiscount", Label("Discount", big.transform));
                // The big pack's button passes 4, the index after rows 0 to 3. This lets the one
                // BuyHintsPressed handler tell the big pack apart from the rows.
                Scenes.Set(shop, "_bigInappPrice", Label("Price", Scenes.MakeButton("BuyButton", big.transform, shop, "BuyHintsPressed", 4).transform));

                Scenes.Set(shop, "_vipButton", Scenes.MakeButton("VIPButton", t, shop, "VIPButtonPressed").transform);
                shop.restoreButton = Scenes.MakeButton("RestoreButton", t, shop, "RestorePurchasesPressed").gameObject;
                shop.nowFreeBlock = Block("NowFreeBlock", t);
                shop.purchaseRemovesAds = Block("PurchaseRemovesAds", t);
                Scenes.Set(shop, "_potionPrefab", Potion());
                Scenes.Set(shop, "_chipPrefab", Chip());
                return root;
            });
        }

        /// <summary>A hint pack's row: its hints, price, discount and the special offer block with its countdown.</summary>
        static ShopTableElementController ShopRow(ShopCanvasController shop, Transform table, int index)
        {
            var row = Scenes.Make("Element" + index, table, RT).AddComponent<ShopTableElementController>();
            var t = row.transform;
            row.hintsNumberText = Label("HintsNumber", t);
            row.hintsText = Label("HintsText", t);
            row.commentText = Label("Comment", t);
            row.discountText = Label("Discount", t);
            // Each row's button passes its own index (0 to 3) to the shop's BuyHintsPressed.
            row.priceText = Label("Price", Scenes.MakeButton("BuyButton", t, shop, "BuyHintsPressed", index).transform);
            row.centerElement = Block("CenterElement", t);
            // The special offer block starts hidden, so a row shows only its regular pack until
            // the controller turns the block on.
            row.specialOfferBlock = Block("SpecialOfferBlock", t, false);
            row.specialOfferHintsNumberText = Label("PlusHints", row.specialOfferBlock.transform);
            // The countdown's container is two levels above its text: a subscription hides it.
            var timer = Block("Timer", row.specialOfferBlock.transform);
            row.specialOfferTimerText = Label("Time", Picture("TimerBG", timer.transform).transform);
            // When a row's countdown reaches zero, the shop's TimerFinishedOnElement is called.
            row.TimerZero.AddPersistentListener(shop, "TimerFinishedOnElement");
            return row;
        }
        #endregion

        #region Settings
        public static GameObject Settings()
        {
            return Scenes.Prefab("SettingsCanvas", () =>
            {
                var root = Root("SettingsCanvas");
                var s = root.AddComponent<SettingsCanvasController>();
                var t = root.transform;
                Scenes.MakeButton("BackButton", t, s, "BackButtonPressed");

                var language = Block("Language", t);
                // The arrow's state field tells each UILeftRightButtonController which side it
                // stands for.
                s.leftButton = Arrow("LeftButton", language.transform, s, "LeftButtonPressed", UILeftRightButtonController.ButtonState.LeftEnabled);
                s.rightButton = Arrow("RightButton", language.transform, s, "RightButtonPressed", UILeftRightButtonController.ButtonState.RightEnabled);
                s.flag = Picture("Flag", language.transform);

                // Switches send their messages to the root object, which is where
                // SettingsCanvasController sits.
                s.musicButton = Switch("MusicButton", t, root, "MusicOn", "MusicOff");
                s.soundButton = Switch("SoundButton", t, root, "SoundOn", "SoundOff");
                s.rotationButtonBlock = Block("Rotation", t);
                // The switch is on for a fixed orientation (UpdateSwitchedButtons): ScreenUnlocked fixes it, ScreenLocked sets Auto.
                s.screenButton = Switch("ScreenButton", s.rotationButtonBlock.transform, root, "ScreenUnlocked", "ScreenLocked");

                s.notifyGO = Block("Notifications", t);
                var notify = Scenes.MakeButton("NotificationsButton", s.notifyGO.transform, s, "NotificationEnableButtonPressed");
                // Both buttons have a child named Galka. Each is its own button's picture, stored
                // in a separate field.
                s.notifyGalka = Picture("Galka", notify.transform).gameObject;
                s.tapticGO = Block("Haptics", t);
                var taptic = Scenes.MakeButton("HapticsButton", s.tapticGO.transform, s, "TapticEnableButtonPressed");
                s.tapticGalka = Picture("Galka", taptic.transform).gameObject;

                s.fbConnectButton = Scenes.MakeButton("FBConnectButton", t, s, "FBConnectButtonPressed").gameObject;
                // The button's label and the red line's label are both named Text, but they hang
                // under different parents.
                s.fbConnectButtonText = Label("Text", s.fbConnectButton.transform);
                s.fbConnectRedLine = Picture("RedLine", s.fbConnectButton.transform).gameObject;
                s.fbConnectRedLineText = Label("Text", s.fbConnectRedLine.transform).gameObject;

                s.rateUsButton = Scenes.MakeButton("RateUsButton", t, s, "RateUsButtonPressed").gameObject;
                s.starsBlock = Picture("Stars", s.rateUsButton.transform).gameObject;
                Scenes.MakeButton("EmailButton", t, s, "EmailUsButtonPressed");
                Scenes.MakeButton("PrivacyButton", t, s, "PrivacyButtonPressed");
                Scenes.MakeButton("ResetProgressButton", t, s, "ResetProgressButtonPressed");
                return root;
            });
        }

        static UILeftRightButtonController Arrow(string name, Transform parent, SettingsCanvasController s, string method, UILeftRightButtonController.ButtonState state)
        {
            var arrow = Scenes.MakeButton(name, parent, s, method).gameObject.AddComponent<UILeftRightButtonController>();
            arrow.activeColor = Picture("ActiveColor", arrow.transform);
            Scenes.Set(arrow, "state", state);
            return arrow;
        }

        /// <summary>An on/off switch: a click flips it and sends its message to the settings screen.</summary>
        static UISwitchedButtonController Switch(string name, Transform parent, GameObject target, string messageOn, string messageOff)
        {
            // The button is made with no target or method. Its click goes to the switch's OnClick,
            // which can only be wired after the switch component exists.
            var button = Scenes.MakeButton(name, parent, null, null);
            var sw = button.gameObject.AddComponent<UISwitchedButtonController>();
            sw.spr = Picture("Spr", button.transform).gameObject;
            sw.targetObject = target;
            sw.targetMessageOn = messageOn;
            sw.targetMessageOff = messageOff;
            button.onClick.AddPersistentListener(sw, "OnClick");
            return sw;
        }
        #endregion

        #region Missions
        /// <summary>
        /// Portrait and landscape use different names, so Scenes.Prefab keeps a separate prefab for
        /// each.
        /// </summary>
        public static GameObject MissionsPortrait() { return Missions("MissionsCanvasPortrait"); }
        public static GameObject MissionsLandscape() { return Missions("MissionsCanvasLandscape"); }

        static GameObject Missions(string name)
        {
            return Scenes.Prefab(name, () =>
            {
                var root = Root(name);
                var m = root.AddComponent<MissionsCanvasController>();
                var t = root.transform;
                // MissionsCanvasController finds it by this name in the tutorial.
                Scenes.MakeButton("BackButton", t, m, "BackButtonPressed");
                m.hintToScale = Picture("HintsImage", t).gameObject;
                m.bottlesText = Label("BottlesText", m.hintToScale.transform);
                // ChipsImage has its own Animator, unlike HintsImage, which is a plain picture.
                m.chipToScale = Scenes.Make("ChipsImage", t, RT, typeof(Image), typeof(Animator));
                m.potionPrefab = Potion();
                m.chipPrefab = Chip();
                var list = Block("List", t);
                var cards = new MissionContainerController[6];
                // Six cards are made, and each card gets its index in the list.
                for (int i = 0; i < cards.Length; i++) cards[i] = MissionCard(m, list.transform, i);
                Scenes.Set(m, "missionControllers", cards);
                return root;
            });
        }

        /// <summary>A mission's card: its task, progress or claim button, and reward. It flies out on a swap and
        /// takes the next mission once off screen (OnOutOfScreen).</summary>
        static MissionContainerController MissionCard(MissionsCanvasController m, Transform list, int index)
        {
            var card = Scenes.Make("Mission" + index, list, RT, typeof(Animator)).AddComponent<MissionContainerController>();
            var t = card.transform;
            var anim = card.GetComponent<Animator>();
            // Both swap clips call OnOutOfScreen at 0.3 seconds. That is when the card takes its
            // next mission.
            anim.AddEvent("ChangeByLeft", 0.3f, "OnOutOfScreen");
            anim.AddEvent("ChangeByRight", 0.3f, "OnOutOfScreen");
            // Even cards leave to the left and odd cards to the right: cards 0, 2 and 4 go left,
            // cards 1, 3 and 5 go right.
            Scenes.Set(card, "whereToMove", index % 2 == 0 ? MissionContainerController.SideToMove.Left : MissionContainerController.SideToMove.Right);

            // The task term starts empty. The card gets the Localize itself through taskLocalize
            // to set the term for each mission.
            var task = Localized("Task", t, "");
            Scenes.Set(card, "taskText", task.GetComponent<Text>());
            Scenes.Set(card, "taskLocParams", task.GetComponent<LocalizationParamsManager>());
            Scenes.Set(card, "taskLocalize", task.GetComponent<Localize>());

            var progress = Block("Progress", t);
            Scenes.Set(card, "progressContainer", progress);
            Scenes.Set(card, "progressBar", Picture("Bar", progress.transform));
            Scenes.Set(card, "progressText", Label("Percent", progress.transform));
            // The claim block starts hidden while Progress shows.
            var claim = Block("Claim", t, false);
            // The claim button calls the screen's ClaimButtonPressed with the card's index, not a
            // handler on the card.
            Scenes.MakeButton("ClaimButton", claim.transform, m, "ClaimButtonPressed", index);
            Scenes.Set(card, "claimButtonContainer", claim);
            Scenes.Set(card, "selectSign", Picture("SelectSign", t).gameObject);

            var hints = Localized("HintsReward", t, "Missions/HintsForMission");
            var spins = Localized("SpinsReward", t, "Missions/SpinsForMission");
            Scenes.Set(card, "hintsLocParams", hints.GetComponent<LocalizationParamsManager>());
            Scenes.Set(card, "spinsLocParams", spins.GetComponent<LocalizationParamsManager>());
            Scenes.Set(card, "hintsRewardText", hints.GetComponent<Text>());
            Scenes.Set(card, "spinsRewardText", spins.GetComponent<Text>());
            Scenes.Set(card, "solvedColor", new Color(0.2f, 0.6f, 0.2f));
            Scenes.Set(card, "notSolvedColor", new Color(0.3f, 0.2f, 0.1f));
            return card;
        }
        #endregion

        #region Inbox
        public static GameObject Inbox()
        {
            return Scenes.Prefab("InboxCanvas", () =>
            {
                var root = Root("InboxCanvas");
                var ic = root.AddComponent<InboxCanvasController>();
                var t = root.transform;
                Scenes.MakeButton("BackButton", t, ic, "BackButtonPressed");
                // This is the only TextMeshPro text on the screen; the other labels are UI Text.
                Scenes.Set(ic, "_kettleText", Scenes.Make("KettleText", t, RT, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());

                var connect = Block("ConnectCanvas", t);
                Scenes.Set(ic, "_connectCanvas", connect);
                var redLine = Picture("RedLine", Scenes.MakeButton("FBConnectButton", connect.transform, ic, "FBConnectButtonPressed").transform);
                Scenes.Set(ic, "_fbConnectButtonRedLine", redLine.gameObject);
                Scenes.Set(ic, "_fbHintsText", Label("Text", redLine.transform));

                // SendCanvas starts inactive and ConnectCanvas starts active.
                var send = Block("SendCanvas", t, false);
                Scenes.Set(ic, "_sendCanvas", send);
                var st = send.transform;
                Scenes.Set(ic, "_sendButton", Scenes.MakeButton("SendButton", st, ic, "SendButtonPressed").gameObject);
                Scenes.Set(ic, "_askButton", Scenes.MakeButton("AskButton", st, ic, "AskButtonPressed").gameObject);
                var cantSend = Block("CantSendButton", st);
                var cantAsk = Block("CantAskButton", st);
                Scenes.Set(ic, "_cantSendButton", cantSend);
                Scenes.Set(ic, "_cantAskButton", cantAsk);
                // Both labels are named DownText under different buttons, and each goes to its own
                // field.
                Scenes.Set(ic, "_cantSendDownText", Label("DownText", cantSend.transform));
                Scenes.Set(ic, "_cantAskDownText", Label("DownText", cantAsk.transform));
                var selectAll = Scenes.MakeButton("SelectAllButton", st, ic, "SelectAllButtonPressed");
                // The select-all Galka starts hidden.
                Scenes.Set(ic, "_selectAllGalka", Block("Galka", selectAll.transform, false));
                Scenes.MakeButton("InviteButton", st, ic, "InviteMoreFriendsButtonPressed");
                // Content sits under Scroll. Its horizontal layout group lines up the friends the
                // screen makes from _userIconPrefab.
                var content = Scenes.Make("Content", Block("Scroll", st).transform, RT, typeof(LayoutElement), typeof(HorizontalLayoutGroup));
                Scenes.Set(ic, "_scrollContent", content.GetComponent<RectTransform>());
                Scenes.Set(ic, "_userIconPrefab", FriendToSelect());
                return root;
            });
        }

        /// <summary>A friend in the inbox: a tap flips the selection toggle.</summary>
        static GameObject FriendToSelect()
        {
            return Scenes.Prefab("FBUserSendLeaves", () =>
            {
                var go = Scenes.Make("FBUserSendLeaves", Runtime.PrefabRoot, RT, typeof(Image), typeof(Button));
                var friend = go.AddComponent<ScrollFBUserSendLeavesController>();
                // A tap on the friend's own button and a change of its child Toggle call different
                // methods: Tapped and OnValueChanged.
                go.GetComponent<Button>().onClick.AddPersistentListener(friend, "Tapped");
                Scenes.Set(friend, "_imageLoader", Userpic(go.transform));
                var toggle = Scenes.Make("Toggle", go.transform, RT, typeof(Toggle)).GetComponent<Toggle>();
                toggle.onValueChanged.AddPersistentListener(friend, "OnValueChanged");
                Scenes.Set(friend, "_toggle", toggle);
                return go;
            });
        }
        #endregion

        #region Facebook leaderboard
        /// <summary>
        /// As with missions, the two orientations use two names and so get two cached prefabs.
        /// </summary>
        public static GameObject LeaderboardPortrait() { return Leaderboard("FBLeaderboardPortrait"); }
        public static GameObject LeaderboardLandscape() { return Leaderboard("FBLeaderboardLandscape"); }

        static GameObject Leaderboard(string name)
        {
            return Scenes.Prefab(name, () =>
            {
                var root = Root(name);
                var lb = root.AddComponent<FBLeaderboardCanvasController>();
                var t = root.transform;
                Scenes.MakeButton("BackButton", t, lb, "BackButtonPressed");

                var connect = Block("ConnectCanvas", t);
                Scenes.Set(lb, "_connectCanvas", connect);
                // The handler is named by string as FbConnectButtonPressed here, while Settings
                // and Inbox use FBConnectButtonPressed. Each string has to match its own
                // controller's method.
                lb.fbConnectButtonRedLine = Picture("RedLine", Scenes.MakeButton("FBConnectButton", connect.transform, lb, "FbConnectButtonPressed").transform).gameObject;
                lb.fbHintsText = Label("Text", lb.fbConnectButtonRedLine.transform);

                // TopListCanvas starts inactive and ConnectCanvas starts active.
                var top = Block("TopListCanvas", t, false);
                Scenes.Set(lb, "_topListCanvas", top);
                // The four arrays run in parallel, so index i always refers to the same one of the
                // three leaders.
                lb.leaders = new GameObject[3];
                lb.leaderNames = new Text[3];
                lb.leaderUserpics = new AsyncImageLoader[3];
                lb.leaderScore = new Text[3];
                for (int i = 0; i < 3; i++)
                {
                    lb.leaders[i] = Block("Leader" + i, top.transform);
                    lb.leaderNames[i] = Label("Name", lb.leaders[i].transform);
                    lb.leaderUserpics[i] = Userpic(lb.leaders[i].transform);
                    lb.leaderScore[i] = Label("Score", lb.leaders[i].transform);
                }
                // Content under Scroll holds the rows below the top three, made from FriendRow.
                // Its LayoutElement is also handed to the controller.
                lb.scrollContentTopList = Scenes.Make("Content", Block("Scroll", top.transform).transform, RT, typeof(LayoutElement), typeof(VerticalLayoutGroup));
                lb.scrollTopListContentLayout = lb.scrollContentTopList.GetComponent<LayoutElement>();
                lb.scrollTopListUserPrefab = FriendRow();
                Scenes.MakeButton("InviteButton", top.transform, lb, "InviteMoreFriendsButtonPressed");
                // InviteContent has a LayoutElement but no layout group of its own.
                lb.scrollContentInviteList = Scenes.Make("InviteContent", top.transform, RT, typeof(LayoutElement));
                lb.scrollInviteContentLayout = lb.scrollContentInviteList.GetComponent<LayoutElement>();
                return root;
            });
        }

        /// <summary>A friend's row on the leaderboard below the top three: place, picture and score.</summary>
        static GameObject FriendRow()
        {
            return Scenes.Prefab("FBUserScroll", () =>
            {
                var row = Scenes.Make("FBUserScroll", Runtime.PrefabRoot, RT).AddComponent<ScrollFBUserController>();
                row.imageLoader = Userpic(row.transform);
                row.lpIndexBG = Picture("PositionBG", row.transform);
                row.lpIndex = Label("Position", row.lpIndexBG.transform);
                row.scoreText = Label("Score", row.transform);
                // The same-pack frame starts hidden.
                row.samePackFrame = Block("SamePackFrame", row.transform, false);
                // This colour stays unused in the prefab until the controller applies it to the
                // position background.
                row.lpIndexBGsamePackColor = new Color(1f, 0.8f, 0.2f);
                return row.gameObject;
            });
        }
        #endregion
    }
}
