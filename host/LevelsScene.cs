// The host's LevelsScene: what the game's scene file holds, built in code (see Scenes.cs). The book of level packs
// (Book: page corners, paths, page-turn sheet, side buttons, swipe area, page indicator), the bookmark at the top
// (Bookmark), the buttons (MainCanvas) and the bottom block; LevelsSceneManager makes the six pack views at start
// (the root "LevelPackViews Container", views "LevelPackView N").
using ELBELIA;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    /// <summary>The scene's drag entries (an EventTrigger's BeginDrag, Drag and EndDrag) on a collider: a press on
    /// it begins a drag, each frame the mouse stays down continues it, the release ends it.</summary>
    public class DragEvents : MonoBehaviour
    {
        /// <summary>
        /// The three events fire in a fixed order: beginDrag once on the press, drag on each
        /// following frame while the button is held, and endDrag once on the release. Book adds the
        /// listeners that forward them to the SwipeDetector.
        /// </summary>
        public UnityEvent beginDrag = new UnityEvent();
        public UnityEvent drag = new UnityEvent();
        public UnityEvent endDrag = new UnityEvent();

        /// <summary>
        /// Only OnMouseDown on this collider sets the flag. A release with no press here, or frames
        /// before any press, fire nothing.
        /// </summary>
        bool _dragging;

        void OnMouseDown() { _dragging = true; beginDrag.Invoke(); }
        /// <summary>
        /// The flag and the held button are both checked, so drag stops on the frame the button
        /// goes up, even before OnMouseUp clears the flag.
        /// </summary>
        void Update() { if (_dragging && Input.GetMouseButton(0)) drag.Invoke(); }
        /// <summary>
        /// The guard keeps endDrag from firing for a release that had no matching press on this
        /// collider. It also keeps endDrag from firing twice.
        /// </summary>
        void OnMouseUp() { if (!_dragging) return; _dragging = false; endDrag.Invoke(); }
    }

    public static class LevelsScene
    {
        /// <summary>Seconds the book's opening clip takes on load; its last frame draws the packs of the page.</summary>
        public const float OpenTime = 0.3f;

        /// <summary>
        /// A property rather than a field, so Scenes.BlankSprite() is called at each use instead of
        /// once for the class.
        /// </summary>
        static Sprite Blank { get { return Scenes.BlankSprite(); } }

        /// <summary>
        /// The managers, the bottom block, the book and the bookmark point at each other through
        /// fields. Each object must therefore exist before a field or listener below refers to it.
        /// </summary>
        public static void Build()
        {
            var camera = Scenes.Make("MainCamera", null, typeof(Camera));
            // The tag makes this the Camera.main that GameHost.ScreenPoint uses to turn the book's
            // world positions into screen points for taps and drags.
            camera.tag = "MainCamera";
            // Puts the camera 10 units back from the z = 0 plane on which the book, its buttons
            // and the bookmark are placed.
            camera.transform.position = new Vector3(0f, 0f, -10f);
            var rotation = Scenes.Make("RotationManager", null).AddComponent<RotationManager>();
            // Both canvases go to the scene manager as Canvas components and to the buttons
            // manager as GameObjects.
            Scenes.OrientationCanvases(out var portraitCanvas, out var landscapeCanvas);

            var lsm = Scenes.Make("LevelsSceneManager", null, typeof(Animator)).AddComponent<LevelsSceneManager>();
            // The template the manager copies for each pack view it makes at start. It is built
            // once through Scenes.Prefab.
            lsm.lpViewPrefab = LevelPackView();
            lsm.portraitCanvas = portraitCanvas.GetComponent<Canvas>();
            lsm.landscapeCanvas = landscapeCanvas.GetComponent<Canvas>();

            var canvas = Scenes.Make("MainCanvas", null, typeof(RectTransform), typeof(Canvas), typeof(Animator));
            var buttons = canvas.AddComponent<LevelsSceneButtonsManager>();
            lsm.sceneButtonsManager = buttons;
            lsm.mainCanvas = canvas.GetComponent<Canvas>();
            // The two managers point at each other. Both links are set here, before the scene runs
            // a frame.
            buttons.levelsSceneManager = lsm;
            buttons.levelsSceneMainCanvas = lsm.mainCanvas;
            buttons.portraitMainCanvas = portraitCanvas;
            buttons.landscapeMainCanvas = landscapeCanvas;
            buttons.imageToShare = new Texture2D(4, 4);
            ScreenPrefabs(buttons);
            Buttons(buttons, canvas.transform);

            // MainCanvas is passed as the shop target, so BuyHintsButton's ShopButtonPressed
            // reaches the LevelsSceneButtonsManager on it.
            var down = DownUIBlock.Build(lsm.mainCanvas, rotation, canvas);
            buttons.downUIBlock = down.gameObject;
            buttons.downUIBlockController = down;
            // The buttons manager's DownUIBlockAppeared runs when the block's ObjectAppear raises
            // onAppeared.
            down.GetComponent<ObjectAppear>().onAppeared.AddPersistentListener(buttons, "DownUIBlockAppeared");

            Book(lsm, buttons);
            // Must run before the rotation listeners below, which read buttons.bookmarkCtrl.
            // Bookmark is what sets that field, so without it the field would still be empty
            // there.
            Bookmark(lsm, buttons);

            // On a rotation the manager redraws the pack views, with true as its argument, and the
            // bottom block and bookmark reposition themselves.
            rotation.onRotateNow.AddPersistentListener(lsm, "UpdateLevelPackViewsOnPages", true);
            rotation.onRotateNow.AddPersistentListener(down, "RepositionNow");
            rotation.onRotateNow.AddPersistentListener(buttons.bookmarkCtrl, "RepositionNow");

            // The book's default clip plays as the scene loads; its last frame draws the current page's packs.
            var open = lsm.GetComponent<Animator>();
            // The event fires OpenTime (0.3 s) into the "Open" clip. GameHost.Wait(0.3) rounds 0.3
            // / (1/60) to 18 frames, which reaches it.
            open.AddEvent("Open", OpenTime, "UpdateLevelPackViewsOnPages");
            // The trigger is set while the scene is built, so the clip starts with the scene's
            // first frames and needs no player action.
            open.SetTrigger("Open");
        }

        static void ScreenPrefabs(LevelsSceneButtonsManager buttons)
        {
            Scenes.Set(buttons, "_settingsPrefab", Host.Screens.Settings());
            Scenes.Set(buttons, "_shopPrefab", Host.Screens.Shop());
            Scenes.Set(buttons, "_inboxSwapPrefab", Host.Screens.Inbox());
            buttons.missionsCanvasPortraitPrefab = Host.Screens.MissionsPortrait();
            buttons.missionsCanvasLandscapePrefab = Host.Screens.MissionsLandscape();
            buttons.FBLBCanvasPortraitPrefab = Host.Screens.LeaderboardPortrait();
            buttons.FBLBCanvasLandscapePrefab = Host.Screens.LeaderboardLandscape();
        }

        static void Buttons(LevelsSceneButtonsManager buttons, Transform canvas)
        {
            Scenes.Set(buttons, "backButton", Scenes.MakeButton("BackButton", canvas, buttons, "BackButtonPressed").gameObject);
            Scenes.Set(buttons, "settingsButton", Scenes.MakeButton("SettingsButton", canvas, buttons, "SettingsButtonPressed").gameObject);
            buttons.rouletteButton = Scenes.MakeButton("RouletteButton", canvas, buttons, "RouletteButtonPressed").gameObject;
            Scenes.Fill(buttons.rouletteButton.AddComponent<RouletteButtonIndicator>());
            var missions = Scenes.MakeButton("MissionsButton", canvas, buttons, "MissionButtonPressed").gameObject;
            Scenes.Fill(missions.AddComponent<MissionsButtonIndicator>());
            Scenes.Set(buttons, "missionsButton", missions);
        }

        /// <summary>The book in portrait: the right page spans x -2.5..2.5 and y -3..3.5 (the camera shows
        /// 5.6 x 10 units). Landscape uses the left page too.</summary>
        static void Book(LevelsSceneManager lsm, LevelsSceneButtonsManager buttons)
        {
            var book = Scenes.Make("Book", null);
            var cp = book.transform;
            // Corner points in world units. The right page spans x -2.5..2.5 and y 3.5 (top) to -3
            // (bottom), and its Iphone and Ipad top corners sit at the same spots. The left page's
            // corners are shifted one page width (5 units) left, to x -7.5..-2.5, so the two pages
            // meet at x -2.5.
            lsm.cpUpLeftRPIphone = Point("cpUpLeftRPIphone", cp, -2.5f, 3.5f);
            lsm.cpUpRightRPIphone = Point("cpUpRightRPIphone", cp, 2.5f, 3.5f);
            lsm.cpUpLeftRPIpad = Point("cpUpLeftRPIpad", cp, -2.5f, 3.5f);
            lsm.cpUpRightRPIpad = Point("cpUpRightRPIpad", cp, 2.5f, 3.5f);
            lsm.cpDownLeftRP = Point("cpDownLeftRP", cp, -2.5f, -3f);
            lsm.cpDownRightRP = Point("cpDownRightRP", cp, 2.5f, -3f);
            lsm.cpUpLeftLPIphone = Point("cpUpLeftLPIphone", cp, -7.5f, 3.5f);
            lsm.cpUpRightLPIpone = Point("cpUpRightLPIpone", cp, -2.5f, 3.5f);
            lsm.cpUpLeftLPIpad = Point("cpUpLeftLPIpad", cp, -7.5f, 3.5f);
            lsm.cpUpRightLPIpad = Point("cpUpRightLPIpad", cp, -2.5f, 3.5f);
            lsm.cpDownLeftLP = Point("cpDownLeftLP", cp, -7.5f, -3f);
            lsm.cpDownRightLP = Point("cpDownRightLP", cp, -2.5f, -3f);

            // The page-turn sheet lives on Book and starts hidden. When a turn finishes, its two
            // completion events call the manager's RightPageMoveComplete or LeftPageMoveComplete.
            var turn = book.AddComponent<PageListAnimator>();
            turn.pageList = Scenes.Make("PageList", cp, typeof(SpriteRenderer)).transform;
            turn.pageList.gameObject.SetActive(false);
            turn.onMoveRightToLeftComplete.AddPersistentListener(lsm, "RightPageMoveComplete");
            turn.onMoveLeftToRightComplete.AddPersistentListener(lsm, "LeftPageMoveComplete");
            lsm.pageListAnimator = turn;
            // The rebuilder gets the right page's upper-left and lower-left corners, which is the
            // edge at x -2.5 where the two pages meet.
            var edges = book.AddComponent<LevelsBookRebuilder>();
            edges.upControlPoint = lsm.cpUpLeftRPIphone;
            edges.downControlPoint = lsm.cpDownLeftRP;
            lsm.bookRebuilder = edges;

            var paths = Scenes.Make("Paths", cp).AddComponent<PathsController>();
            // Two vertical paths of six packs and one left and one right path of three. Each
            // offset array has one zero Vector2 per path, so the lengths match the path arrays.
            paths.vertPaths = new[] { Path("VertPath0", paths.transform, 6), Path("VertPath1", paths.transform, 6) };
            paths.vertPathsOffset = new Vector2[2];
            paths.leftPaths = new[] { Path("LeftPath0", paths.transform, 3) };
            paths.leftPathsOffset = new Vector2[1];
            paths.rightPaths = new[] { Path("RightPath0", paths.transform, 3) };
            paths.rightPathsOffset = new Vector2[1];
            lsm.pathsController = paths;

            // The swipe area sits at z 1, one unit farther from the camera than the objects built
            // at z 0.
            var swipe = Scenes.Make("SwipeDetector", cp, typeof(BoxCollider2D), typeof(SwipeDetector), typeof(DragEvents));
            swipe.transform.position = new Vector3(0f, 0f, 1f);
            var sd = swipe.GetComponent<SwipeDetector>();
            // The detector gets the right page's four corners and the left page's two outer
            // corners, all Iphone variants.
            sd.cpUpLeft = lsm.cpUpLeftRPIphone;
            sd.cpUpRight = lsm.cpUpRightRPIphone;
            sd.cpDownLeft = lsm.cpDownLeftRP;
            sd.cpDownRight = lsm.cpDownRightRP;
            sd.cpUpLeftLeftPage = lsm.cpUpLeftLPIphone;
            sd.cpDownLeftLeftPage = lsm.cpDownLeftLP;
            var drag = swipe.GetComponent<DragEvents>();
            // A host drag that presses on this collider reaches the detector as OnDragStart, then
            // one OnDragContinue per frame the mouse stays down, then OnDragEnd on release.
            drag.beginDrag.AddPersistentListener(sd, "OnDragStart");
            drag.drag.AddPersistentListener(sd, "OnDragContinue");
            drag.endDrag.AddPersistentListener(sd, "OnDragEnd");
            buttons.swipeDetecter = sd;
            lsm.swipeDetecters = new[] { swipe };

            // Arrows at the page edges, x -2.5 and 2.5, at y 0.25. They start with the left arrow
            // disabled and the right arrow enabled.
            buttons.leftPageButton = SideButton("LeftPageButton", cp, -2.5f, LeftRightBookButtonController.ButtonState.LeftDisabled);
            buttons.rightPageButton = SideButton("RightPageButton", cp, 2.5f, LeftRightBookButtonController.ButtonState.RightEnabled);

            var pages = Scenes.Make("PagesIndicator", cp).AddComponent<PagesIndicatorController>();
            // Half a unit below the page's bottom edge at y -3.
            pages.transform.position = new Vector3(0f, -3.5f, 0f);
            pages.pageText = Scenes.Make("PageText", pages.transform, typeof(Text)).GetComponent<Text>();
            // Scenes.Fill hands back the component it filled, which is why its result can be
            // assigned directly.
            lsm.pagesIndicatorController = Scenes.Fill(pages);
            lsm.peopleIndicatorController = Scenes.Fill(Scenes.Make("PeopleIndicator", cp, typeof(RectTransform)).AddComponent<PeopleIndicatorController>());
        }

        /// <summary>
        /// Sets the world position, not the local one, so the coordinates passed in are world units
        /// whatever the parent's placement.
        /// </summary>
        static Transform Point(string name, Transform parent, float x, float y)
        {
            var t = Scenes.Make(name, parent).transform;
            t.position = new Vector3(x, y, 0f);
            return t;
        }

        /// <summary>A path drawn down a page (a 5 x 6.5 unit sprite) with a PackPos point for each pack on it,
        /// zigzagging from the top.</summary>
        static GameObject Path(string name, Transform parent, int packs)
        {
            var path = Scenes.Make(name, parent, typeof(SpriteRenderer));
            path.GetComponent<SpriteRenderer>().sprite = Scenes.BlankSprite(500, 650);
            for (int i = 0; i < packs; i++)
                Scenes.Make("PackPos" + i, path.transform).transform.localPosition = new Vector3(i % 2 == 0 ? -1.2f : 1.2f, 2.5f - i * 5f / (packs - 1), 0f);
            path.SetActive(false);
            return path;
        }

        /// <summary>A book arrow: a sprite button whose tap is its pointer's down and up, as the scene's pointer
        /// events call them.</summary>
        static GameObject SideButton(string name, Transform parent, float x, LeftRightBookButtonController.ButtonState state)
        {
            // The Button component is what GameHost.Click looks for. With it, a tap holds the
            // mouse at the arrow for a frame and then invokes onClick.
            var go = Scenes.Make(name, parent, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(SimpleButtonController), typeof(LeftRightBookButtonController), typeof(Button));
            go.transform.position = new Vector3(x, 0.25f, 0f);
            // The collider is half a unit wide and one unit tall, centred on the arrow.
            go.GetComponent<BoxCollider2D>().size = new Vector2(0.5f, 1f);
            var lr = go.GetComponent<LeftRightBookButtonController>();
            Scenes.Set(lr, "state", state);
            lr.shadow = Scenes.Make("Shadow", go.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            lr.activeColor = Scenes.Make("ActiveColor", go.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            var sbc = go.GetComponent<SimpleButtonController>();
            var onClick = go.GetComponent<Button>().onClick;
            onClick.AddPersistentListener(sbc, "PointerDown");
            onClick.AddPersistentListener(sbc, "PointerUp");
            return go;
        }

        /// <summary>The bookmark hanging from the top right: tapping (or pulling) its lower part opens it with
        /// the leaderboard, share and inbox buttons and the completed-levels circle.</summary>
        static void Bookmark(LevelsSceneManager lsm, LevelsSceneButtonsManager buttons)
        {
            var bm = Scenes.Make("Bookmark", null).AddComponent<BookmarkController>();
            bm.normPosInPortrait = new Vector2(0.8f, 1f);
            bm.normPosInLandscape = new Vector2(0.8f, 1f);
            // The three parts hang down in half-unit steps: local y 0, -0.5 and -1. Only the
            // lowest one gets a collider.
            bm.upPart = Part("UpPart", bm.transform, 0f);
            bm.middlePart = Part("MiddlePart", bm.transform, -0.5f);
            bm.downPart = Part("DownPart", bm.transform, -1f);
            bm.downPart.AddComponent<BoxCollider2D>();
            // The lower part is pulled toward a point 4 units below. The mover's events go to the
            // bookmark: moving redraws the middle, heading down or up calls GoingDown or
            // GoingStart, and reaching either end calls BMDown or BMUp.
            var mover = bm.downPart.AddComponent<TouchMover>();
            mover.endLocalPoint = new Vector3(0f, -4f, 0f);
            mover.onMoving.AddPersistentListener(bm, "RedrawMiddle");
            mover.onGoingToEnd.AddPersistentListener(bm, "GoingDown");
            mover.onEndReached.AddPersistentListener(bm, "BMDown");
            mover.onGoingToStart.AddPersistentListener(bm, "GoingStart");
            mover.onStartReached.AddPersistentListener(bm, "BMUp");
            bm.bmSprite = Scenes.Make("ButtonSprite", bm.downPart.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();

            bm.buttonsContainer = Scenes.Make("Buttons", bm.transform, typeof(RectTransform));
            var container = bm.buttonsContainer.transform;
            // Only the GC button's Image is kept, in _gcImage. The other three buttons are reached
            // only through the messages they send to the buttons manager.
            Scenes.Set(bm, "_gcImage", Scenes.MakeButton("GCButton", container, buttons, "GCButtonPressed").GetComponent<Image>());
            Scenes.MakeButton("FBLeadersButton", container, buttons, "FBLeadersButtonPressed");
            Scenes.MakeButton("PublishButton", container, buttons, "PublishButtonPressed");
            Scenes.MakeButton("InboxSwapButton", container, buttons, "InboxSwapButtonPressed");
            bm.buttonsContainer.SetActive(false);

            var circle = Scenes.Make("CompletedCircle", bm.transform).AddComponent<CompletedCircleController>();
            circle.procentText = Scenes.Make("ProcentText", circle.transform, typeof(MeshRenderer), typeof(TextMesh)).GetComponent<TextMesh>();
            circle.fillingCircleScript = Scenes.Make("FillingCircle", circle.transform, typeof(RectTransform), typeof(SpriteAppear)).GetComponent<SpriteAppear>();
            bm.circleController = circle;

            // One TextField serves two roles: its object is the bookmark's scoreObject, and the
            // component is the manager's scoreText.
            var score = Scenes.Make("Score", bm.transform, typeof(RectTransform)).AddComponent<TextField>();
            score.charsContainer = Scenes.Make("Chars", score.transform, typeof(RectTransform)).GetComponent<RectTransform>();
            bm.scoreObject = score.gameObject;
            lsm.scoreText = score;

            bm.movingBlockContainer = Scenes.Make("MovingBlock", bm.transform);
            buttons.movingBlockCtrl = Scenes.Fill(bm.movingBlockContainer.AddComponent<BookmarkMovingBlockController>());
            Scenes.Fill(bm);
            // These sprites are assigned after Scenes.Fill(bm), so they replace whatever Fill left
            // in these fields.
            Scenes.Set(bm, "_andrGCSprite", Blank);
            bm.openedButtonSprite = Blank;
            bm.closedButtonSprite = Blank;

            lsm.bookmark = bm.gameObject;
            buttons.bookmarkCtrl = bm;
            buttons.bookmarkDown = bm.downPart;
        }

        static GameObject Part(string name, Transform parent, float y)
        {
            var go = Scenes.Make(name, parent, typeof(SpriteRenderer));
            go.GetComponent<SpriteRenderer>().sprite = Blank;
            go.transform.localPosition = new Vector3(0f, y, 0f);
            return go;
        }

        /// <summary>A pack on the book's path: its round play button (a tap starts the pack), logo, name, numbers,
        /// ten stars, selection and friends' avatars. Its Jump clip (the last opened pack) ends with
        /// AfterAnimateAction.</summary>
        static GameObject LevelPackView()
        {
            // The builder runs through Scenes.Prefab under the name "LevelPackView". Its root goes
            // under Runtime.PrefabRoot rather than the scene.
            return Scenes.Prefab("LevelPackView", () =>
            {
                var root = Scenes.Make("LevelPackView", Runtime.PrefabRoot, typeof(Animator));
                var lpv = root.AddComponent<LevelPackViewController>();
                // Half a second into the Jump clip, AfterAnimateAction is called on the root.
                root.GetComponent<Animator>().AddEvent("Jump", 0.5f, "AfterAnimateAction");

                var round = Scenes.Make("RoundButton", root.transform, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(LevelPackViewBlockPlayButtonController), typeof(Button));
                // A tap on the round button, through its Button's onClick, calls the view's
                // PressHandler.
                round.GetComponent<Button>().onClick.AddPersistentListener(lpv, "PressHandler");
                lpv.roundButton = round;
                lpv.packLogo = Scenes.Make("PackLogo", root.transform, typeof(SpriteRenderer));
                lpv.stars = Scenes.Make("Stars", root.transform);
                // Ten children, star0 to star9. The active and inactive sprite arrays each hold a
                // single blank sprite.
                for (int i = 0; i < 10; i++) Scenes.Make("star" + i, lpv.stars.transform, typeof(SpriteRenderer));
                lpv.activeStarsSprites = new[] { Blank };
                lpv.inactiveStarsSprites = new[] { Blank };
                lpv.packName = Label("PackName", root.transform);
                lpv.numberFront = Label("NumberFront", round.transform);
                lpv.numberFrontWhite = Label("NumberFrontWhite", round.transform);
                lpv.numberBack = Label("NumberBack", round.transform);
                var avas = Scenes.Make("Avas", root.transform, typeof(RectTransform), typeof(HorizontalLayoutGroup)).AddComponent<FBAvasContainerController>();
                // Three spacing values: 0, -0.2 and -0.4.
                avas.spacings = new[] { 0f, -0.2f, -0.4f };
                avas.fbAvaPrefab = Scenes.Prefab("BookFBAva", () =>
                {
                    // The avatar template is its own prefab. Its controller's loader field points
                    // at the AsyncImageLoader on the same object.
                    var ava = Scenes.Make("BookFBAva", Runtime.PrefabRoot, typeof(RectTransform), typeof(Image), typeof(AsyncImageLoader));
                    ava.AddComponent<BookFBAvaController>().loader = ava.GetComponent<AsyncImageLoader>();
                    return ava;
                });
                lpv.avasController = avas;
                Scenes.Fill(lpv, 0);
                // selectionFrame and selectionAnimation are not assigned above, so
                // Scenes.Fill(lpv, 0) has to run before these two calls.
                lpv.selectionFrame.SetActive(false);
                lpv.selectionAnimation.SetActive(false);
                return root;
            });
        }

        static TextMesh Label(string name, Transform parent)
        {
            // Labels are TextMesh components, one of the types GameHost.Show lists, so pack names
            // and numbers appear in `show` output.
            return Scenes.Make(name, parent, typeof(MeshRenderer), typeof(TextMesh)).GetComponent<TextMesh>();
        }
    }
}
