// The host's MainScene: what the game's scene file holds, built in code (see Scenes.cs). The board's tiles are
// made by MainGameManager under Bones (Bones/Bone_N); the words view, score and buttons are on Canvas; the win
// screen is WinScreen and the unlock screen Canvas/UnlockScreen.
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using P = Host.MainScenePrefabs;

namespace Host
{
    public static class MainScene
    {
        /// <summary>
        /// Order matters. Buttons sets game.buttonsManager, which UnlockScreen reads. The two
        /// orientation canvases must exist before Buttons looks them up by name. WordsView sets
        /// game.wordsView before the rotation listener uses it.
        /// </summary>
        public static void Build()
        {
            var camera = Scenes.Make("MainCamera", null, typeof(Camera));
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0f, 0f, -10f);
            var game = Scenes.Make("MainGameManager", null, typeof(MainGameManager)).GetComponent<MainGameManager>();
            game.bonesContainer = Scenes.Make("Bones", null).transform;
            // The board's container sits one unit below the origin.
            game.bonesContainer.position = new Vector3(0f, -1f, 0f);
            // All board prefabs come from MainScenePrefabs through the alias P.
            game.bonePrefab = P.Bone();
            game.flyingOnlyBonePrefab = P.FlyingBone();
            game.lightArrowPrefab = P.LightArrow();
            game.waterdropPrefab = P.Waterdrop();
            Scenes.Set(game, "leafPrefab", P.Leaf());

            var canvas = Scenes.Make("Canvas", null, typeof(Canvas), typeof(Animator)).GetComponent<RectTransform>();
            // The canvas is sized to the screen in pixels and centred at (Screen.width / 2,
            // Screen.height / 2). Its children's positions are therefore screen pixels, which
            // GameHost.ScreenPoint uses as is for objects under a Canvas.
            canvas.sizeDelta = new Vector2(Screen.width, Screen.height);
            canvas.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            Scenes.Make("PortraitCanvas", canvas, typeof(RectTransform));
            // Only the portrait canvas starts active.
            Scenes.Make("LandscapeCanvas", canvas, typeof(RectTransform)).SetActive(false);
            WordsView(game, canvas);
            Score(game, canvas);
            Buttons(game, canvas);
            UnlockScreen(game, canvas);
            BlackRestartPanel(game, canvas);
            WinScreen(game);
            Background();

            var rotation = Scenes.Make("RotationManager", null, typeof(RotationManager)).GetComponent<RotationManager>();
            rotation.onRotateNow.AddPersistentListener(game, "RepositionNow");
            rotation.onRotateNow.AddPersistentListener(game.wordsView, "RepositionNow");
        }

        static void WordsView(MainGameManager game, RectTransform canvas)
        {
            var view = Scenes.Make("WordsView", canvas, typeof(RectTransform), typeof(WordsViewController)).GetComponent<WordsViewController>();
            // Placed 700 px above the canvas centre in a 1000 x 300 rect. The score is built at
            // 880, the chars stack at 400 and the buttons at -860.
            view.transform.localPosition = new Vector3(0f, 700f, 0f);
            view.GetComponent<RectTransform>().sizeDelta = new Vector2(1000f, 300f);
            var moving = Scenes.Make("MovingContainer", view.transform, typeof(RectTransform));
            var lines = new GameObject[3];
            for (int i = 0; i < lines.Length; i++)
            {
                lines[i] = Scenes.Make("Line" + i, moving.transform, typeof(HorizontalLayoutGroup));
                // The three lines step down by 100 px: local y 0, -100 and -200.
                lines[i].transform.localPosition = new Vector3(0f, -100f * i, 0f);
            }
            Scenes.Set(view, "_movingContainer", moving.GetComponent<RectTransform>());
            Scenes.Set(view, "_lineObjects", lines);
            Scenes.Set(view, "_wordPrefab", P.Word());
            Scenes.Set(view, "_framePrefab", P.Frame());
            var particle = P.WordParticle();
            // All five entries refer to the same particle prefab object.
            Scenes.Set(view, "_particles", new[] { particle, particle, particle, particle, particle });
            Scenes.Set(view, "_mainGameManager", game);
            Scenes.Set(view, "_timeToHide", 0.3f);
            Scenes.Set(view, "_timeToPauseHide", 0.3f);
            // When the view's show animation ends, the game's OnWordsShowAnimationEnded runs.
            view.OnWordsShowAnimationEnded.AddPersistentListener(game, "OnWordsShowAnimationEnded");
            game.wordsView = view;
        }

        static void Score(MainGameManager game, RectTransform canvas)
        {
            var score = Scenes.Make("Score", canvas, typeof(RectTransform), typeof(ELBELIA.TextField), typeof(UIRectRotationChangerButton)).GetComponent<ELBELIA.TextField>();
            score.transform.localPosition = new Vector3(0f, 880f, 0f);
            score.charsContainer = Scenes.Make("Chars", score.transform, typeof(RectTransform)).GetComponent<RectTransform>();
            Scenes.Set(game, "scoreText", score);
            Scenes.Set(game, "scoreStar", Scenes.Make("ScoreStar", canvas, typeof(Image)));

            var stack = Scenes.Make("CharsStack", canvas, typeof(RectTransform), typeof(CharsStackViewController));
            stack.transform.localPosition = new Vector3(0f, 400f, 0f);
            Scenes.Fill(stack.GetComponent<CharsStackViewController>());
            stack.SetActive(false);
            Scenes.Set(game, "_charsStackViewController", stack.GetComponent<CharsStackViewController>());

            var lightings = Scenes.Make("ScoreLightings", canvas, typeof(RectTransform), typeof(ScoreLightingsController)).GetComponent<ScoreLightingsController>();
            // The lightings are parented to the canvas. Their pool copies the ScoreLighting prefab
            // as its template.
            Scenes.Set(lightings, "parent", canvas);
            lightings.objectPool = Scenes.Make("Pool", lightings.transform, typeof(EZObjectPools.EZObjectPool)).GetComponent<EZObjectPools.EZObjectPool>();
            lightings.objectPool.Template = P.ScoreLighting();
            game.scoreLightingsController = lightings;
        }

        static void Buttons(MainGameManager game, RectTransform canvas)
        {
            var buttons = Scenes.Make("Buttons", canvas, typeof(RectTransform), typeof(MainSceneButtonsManager), typeof(RewardPotButtonAppearVer1_1)).GetComponent<MainSceneButtonsManager>();
            buttons.transform.localPosition = new Vector3(0f, -860f, 0f);
            buttons.mainGameManager = game;
            buttons.mainSceneMainCanvas = canvas.GetComponent<Canvas>();
            // canvas.Find looks up the children that Build made by these names, so Build must
            // create them before calling Buttons.
            Scenes.Set(buttons, "_portraitMainCanvas", canvas.Find("PortraitCanvas").gameObject);
            Scenes.Set(buttons, "_landscapeMainCanvas", canvas.Find("LandscapeCanvas").gameObject);
            Scenes.Set(buttons, "_shopPrefab", Screens.Shop());
            Scenes.Set(buttons, "_inboxSwapPrefab", Screens.Inbox());
            buttons.imageToShare = new Texture2D(512, 512);
            buttons.homebookButton = Scenes.MakeButton("HomeBookButton", buttons.transform, buttons, "HomeBookButtonPressed").gameObject;
            buttons.unlockSceneBackButton = Scenes.MakeButton("BackButton", buttons.transform, buttons, "UnlockSceneBackButtonPressed").gameObject;

            buttons.restartButtonContainer = Scenes.Make("RestartContainer", buttons.transform, typeof(RectTransform), typeof(Animator), typeof(ObjectAppear));
            buttons.restartButton = Scenes.MakeButton("RestartButton", buttons.restartButtonContainer.transform, buttons, "RestartButtonPressed").gameObject;
            // The restart container and button are shared: the buttons manager and the game hold
            // the same objects.
            game.restartButtonContainer = buttons.restartButtonContainer;
            game.restartButton = buttons.restartButton;

            buttons.hintsButtonContainer = Scenes.Make("HintsContainer", buttons.transform, typeof(RectTransform));
            var hints = Scenes.MakeButton("HintsButton", buttons.hintsButtonContainer.transform, buttons, "HintsButtonPressed");
            var hintsUI = hints.gameObject.AddComponent<HintsButtonManagerUI>();
            hints.gameObject.AddComponent<ObjectAppear>();
            // Four empty sprite slots.
            hintsUI.stateSprites = new Sprite[4];
            Scenes.Fill(hintsUI);
            buttons.hintsButton = hints.gameObject;
            game.hintButton = hintsUI;

            Scenes.MakeButton("InboxButton", buttons.transform, buttons, "ShowInboxCanvasScreen");
            buttons.solveButton = Scenes.MakeButton("SolveButton", buttons.transform, buttons, "SolveButtonPressed").gameObject;
            buttons.solveButtonText = Scenes.Make("Text", buttons.solveButton.transform, typeof(Text)).GetComponent<Text>();

            // Made with no target or message. Its single onClick listener is added by hand and
            // goes to PotButtonController.PotButtonPressed.
            var pot = Scenes.MakeButton("Pot", buttons.transform, null, null).gameObject;
            var potCtrl = pot.AddComponent<PotButtonController>();
            pot.GetComponent<Button>().onClick.AddPersistentListener(potCtrl, "PotButtonPressed");
            pot.AddComponent<UIRectRotationChangerButton>();
            Scenes.Set(potCtrl, "_hintsButtonSpr", hints.transform);
            Scenes.Set(potCtrl, "_hintsButtonContainer", hints.transform);
            Scenes.Set(potCtrl, "_btnManager", buttons);
            Scenes.Set(potCtrl, "_potionPrefab", P.Potion());
            Scenes.Fill(potCtrl);
            // The same pot object goes to RewardPotButtonAppearVer1_1 on Buttons and to the game,
            // as both a transform and a controller.
            Scenes.Set(buttons.GetComponent<RewardPotButtonAppearVer1_1>(), "_potButton", pot);
            Scenes.Set(game, "_potTr", pot.transform);
            Scenes.Set(game, "_potCtrl", potCtrl);

            // Filled last, after every field set explicitly above.
            Scenes.Fill(buttons);
            game.buttonsManager = buttons;
        }

        static void UnlockScreen(MainGameManager game, RectTransform canvas)
        {
            var screen = Scenes.Make("UnlockScreen", canvas, typeof(RectTransform), typeof(UnlockLevelScreenController));
            // Reads the manager that Buttons stored, so Buttons must run first.
            var buttons = game.buttonsManager;
            Scenes.MakeButton("LevelsButton", screen.transform, buttons, "LevelsButtonPressedFromUnlock");
            Scenes.MakeButton("ShareButton", screen.transform, buttons, "ShareButtonPressedFromUnlock");
            Scenes.MakeButton("ContinueButton", screen.transform, buttons, "ContinueButtonPressedFromUnlock");
            screen.SetActive(false);
            game.unlockLevelScreen = screen;
        }

        static void BlackRestartPanel(MainGameManager game, RectTransform canvas)
        {
            var panel = Scenes.Make("BlackRestartPanel", canvas, typeof(RectTransform), typeof(BlackRestartPanelController)).GetComponent<BlackRestartPanelController>();
            var text2 = Scenes.Make("Text2", panel.transform, typeof(Text), typeof(I2.Loc.Localize), typeof(I2.Loc.LocalizationParamsManager));
            // The panel's second text is localized under the term "Missions/RestartExplanation".
            Scenes.Set(text2.GetComponent<I2.Loc.Localize>(), "mTerm", "Missions/RestartExplanation");
            Scenes.Set(panel, "_text2LocalizationParamsManager", text2.GetComponent<I2.Loc.LocalizationParamsManager>());
            foreach (var field in new[] { "_charsLeftWord1", "_charsLeftWord2", "_charsRightWord1", "_charsRightWord2" })
            {
                // Each field gets a row named after it without the leading underscore, such as
                // "charsLeftWord1". Each row holds four TextMeshProUGUI children, Char0 to Char3.
                var row = Scenes.Make(field.TrimStart('_'), panel.transform, typeof(RectTransform));
                var chars = new TextMeshProUGUI[4];
                for (int i = 0; i < chars.Length; i++) chars[i] = Scenes.Make("Char" + i, row.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
                Scenes.Set(panel, field, chars);
            }
            panel.gameObject.SetActive(false);
            Scenes.Set(game, "_blackRestartPanel", panel.gameObject);
        }

        static void WinScreen(MainGameManager game)
        {
            var screen = Scenes.Make("WinScreen", null, typeof(WinSceneButtonsManager)).GetComponent<WinSceneButtonsManager>();
            screen.mainGameManager = game;
            screen.royallyObject = Scenes.Make("Cheer", screen.transform, typeof(TextMesh), typeof(MeshRenderer), typeof(WinScreenCheerWordController));
            var cheer = screen.royallyObject.GetComponent<WinScreenCheerWordController>();
            cheer.leftBullet = Scenes.Make("LeftBullet", cheer.transform, typeof(SpriteRenderer)).transform;
            cheer.rightBullet = Scenes.Make("RightBullet", cheer.transform, typeof(SpriteRenderer)).transform;
            screen.textLevelsInPack = Scenes.Make("LevelsInPack", screen.transform, typeof(TextMesh)).GetComponent<TextMesh>();
            Scenes.Set(screen, "_levelPackFlashes", Scenes.Make("Flashes", screen.transform));
            var next = Scenes.MakeButton("NextLevelButton", screen.transform, screen, "NextLevelButtonPressed");
            // Only the next-level button is listed among the objects to appear.
            screen._objectsToAppear = new[] { next.gameObject.AddComponent<ObjectAppear>() };
            // The levels button calls the game's StopLevel directly, not the win screen's manager.
            var levels = Scenes.MakeButton("LevelsButton", screen.transform, game, "StopLevel");
            Scenes.Fill(levels.gameObject.AddComponent<WinSceneLevelsButtonIndicator>());
            // The win screen is a root object, not under the canvas, and starts hidden.
            screen.gameObject.SetActive(false);
            Scenes.Set(game, "winLevelScreen", screen.gameObject);
        }

        static void Background()
        {
            var background = Scenes.Make("Background", null, typeof(BackgroundController)).GetComponent<BackgroundController>();
            Scenes.Set(background, "_upBGRenderer", Scenes.Make("Up", background.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>());
            Scenes.Set(background, "_downBGRenderer", Scenes.Make("Down", background.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>());
            foreach (var field in new[] { "_upBGSprites", "_downBGSprites", "_upBGDailySprites", "_downBGDailySprites" })
                Scenes.Set(background, field, new[] { Scenes.BlankSprite(1080, 960) });
        }
    }
}
