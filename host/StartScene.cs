// The host's StartScene: what the game's scene file holds, built in code (see Scenes.cs).
using TMPro;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Builds the start scene's objects in code and wires them into the StartSceneButtonsManager on
    /// the main canvas. Fields are reached in two ways: Scenes.Set takes a field name as a string,
    /// and public fields are assigned directly.
    /// </summary>
    public static class StartScene
    {
        /// <summary>Seconds the main canvas's entry clip (it brings in the Play button) takes on load before its
        /// PlayFinishedAnimating event; until then only Play answers.</summary>
        public const float EntryTime = 1f;

        public static void Build()
        {
            // Unity's Camera.main looks up the camera tagged MainCamera, so this tag is needed for
            // that lookup to find the camera.
            Scenes.Make("MainCamera", null, typeof(Camera)).tag = "MainCamera";
            var rotation = Scenes.Make("RotationManager", null).AddComponent<RotationManager>();
            // Both orientation canvases come back through out parameters and are handed to the
            // manager below.
            Scenes.OrientationCanvases(out var portraitCanvas, out var landscapeCanvas);

            var canvas = Scenes.Make("MainCanvas", null, typeof(RectTransform), typeof(Canvas), typeof(Animator));
            var manager = canvas.AddComponent<StartSceneButtonsManager>();
            Scenes.Set(manager, "_shopPrefab", Screens.Shop());
            Scenes.Set(manager, "_settingsPrefab", Screens.Settings());
            Scenes.Set(manager, "_inboxSwapPrefab", Screens.Inbox());
            manager.missionsCanvasPortraitPrefab = Screens.MissionsPortrait();
            manager.missionsCanvasLandscapePrefab = Screens.MissionsLandscape();
            manager.portraitMainCanvas = portraitCanvas;
            manager.landscapeMainCanvas = landscapeCanvas;
            manager.mainCanvas = canvas.GetComponent<Canvas>();
            Buttons(manager, canvas.transform);

            // This must follow the assignment of manager.mainCanvas, because that field is passed
            // in here. Moved earlier, it would pass null.
            var down = DownUIBlock.Build(manager.mainCanvas, rotation, canvas);
            manager.downUIBlock = down.gameObject;
            // Both listeners are named by string. When the RotationManager raises onRotateNow, the
            // manager and the down block each reposition, so renaming RepositionNow breaks them
            // without a compile error.
            rotation.onRotateNow.AddPersistentListener(manager, "RepositionNow");
            rotation.onRotateNow.AddPersistentListener(down, "RepositionNow");

            var gdpr = Scenes.Make("GDPRText", null, typeof(RectTransform), typeof(TextMeshPro));
            // An alpha of zero means the GDPR text exists from the start but cannot be seen.
            gdpr.GetComponent<TextMeshPro>().color = new Color(1f, 1f, 1f, 0f);
            Scenes.Set(manager, "_gdprTextBlock", gdpr);
            var mage = Scenes.Make("Mage", null);
            mage.SetActive(false);
            Scenes.Set(manager, "_mage", mage);

            // The canvas's default clip plays as the scene loads; its last frame calls PlayFinishedAnimating.
            var entry = canvas.GetComponent<Animator>();
            // The event sits at EntryTime seconds, so the clip's length and that constant must
            // agree for the call to land on the clip's last frame.
            entry.AddEvent("Appear", EntryTime, "PlayFinishedAnimating");
            // The trigger is set only after the event is added, so the first run of the clip
            // already carries it.
            entry.SetTrigger("Appear");
        }

        /// <summary>
        /// Each button's click is bound by method name to a handler on the manager. The buttons are
        /// stored either through a public field or through Set.
        /// </summary>
        static void Buttons(StartSceneButtonsManager manager, Transform canvas)
        {
            manager.playButton = Scenes.MakeButton("PlayButton", canvas, manager, "PlayButtonPressed").gameObject;
            Scenes.Set(manager, "settingsButton", Scenes.MakeButton("SettingsButton", canvas, manager, "SettingsButtonPressed").gameObject);
            var roulette = Scenes.MakeButton("RouletteButton", canvas, manager, "RouletteButtonPressed").gameObject;
            // Only the roulette and missions buttons get an indicator component, each filled by
            // Scenes.Fill.
            Scenes.Fill(roulette.AddComponent<RouletteButtonIndicator>());
            Scenes.Set(manager, "rouletteButton", roulette);
            var missions = Scenes.MakeButton("MissionsButton", canvas, manager, "MissionButtonPressed").gameObject;
            Scenes.Fill(missions.AddComponent<MissionsButtonIndicator>());
            // The Facebook connect button is not stored on the manager; only its click is wired.
            Scenes.MakeButton("FBConnectButton", canvas, manager, "FbConnectButtonPressed");
        }
    }
}
