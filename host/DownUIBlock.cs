// The host's bottom button block (DownUIBlockController) that StartScene and LevelsScene hold, built in code.
using Spine.Unity;
using UnityEngine;

namespace Host
{
    public static class DownUIBlock
    {
        /// <summary>
        /// The block with its four buttons (BonusPuzzleButton, BagButton, VideoADButton, BuyHintsButton), their
        /// timers, dividers and potions, on the scene's main canvas and rotation manager; BuyHintsButton's
        /// ButtonReaction sends ShopButtonPressed to shopTarget (the scene's buttons manager).
        /// </summary>
        public static DownUIBlockController Build(Canvas mainCanvas, RotationManager rotation, GameObject shopTarget)
        {
            var block = Scenes.Make("DownUIBlock", null, typeof(ObjectAppear));
            block.transform.localPosition = new Vector3(0f, -4f, 0f);
            var down = block.AddComponent<DownUIBlockController>();
            down.mainCanvas = mainCanvas;
            down.rotationManager = rotation;
            down.bonusPuzzleButton = Button(down, "BonusPuzzleButton", -3.75f, "BonusPuzzleButtonPressed");
            down.bagButton = Button(down, "BagButton", -1.25f, "BagButtonPressed");
            down.videoADButton = Button(down, "VideoADButton", 1.25f, "VideoADButtonPressed");
            down.buyHintsButton = Button(down, "BuyHintsButton", 3.75f, null);
            down.bonusPuzzleButtonTimer = Timer(down.bonusPuzzleButton, "BonusPuzzleButtonTimerFinished");
            down.bagButtonTimer = Timer(down.bagButton, "BagButtonTimerFinished");
            down.videoADButtonTimer = Timer(down.videoADButton, "VideoADButtonTimerFinished");
            down.videoAdButtonSign = Scenes.Make("VideoAdButtonSign", down.videoADButton.transform);
            down.videoSAnim = down.videoADButton.AddComponent<SkeletonAnimation>();
            Scenes.Fill(down.buyHintsButton.AddComponent<ShopHintsButtonController>(), 1);
            down.sprToScale = Scenes.Make("Bulb", down.buyHintsButton.transform);
            Scenes.Fill(down, 0);
            down.potionPrefab = Scenes.Prefab("HintPotion", () => Scenes.Make("HintPotion", Runtime.PrefabRoot, typeof(Animator), typeof(RemoveObject)));
            down.potionPrefabUI = Scenes.Prefab("HintPotionUI", () => Scenes.Make("HintPotionUI", Runtime.PrefabRoot, typeof(RectTransform), typeof(Animator), typeof(RemoveObject)));
            var shop = down.buyHintsButton.GetComponent<ButtonReaction>();
            shop.targetObject = shopTarget;
            shop.targetMessage = "ShopButtonPressed";
            return down;
        }

        /// <summary>A collider button whose ButtonReaction sends message to the block; a tap is its pointer's
        /// down and up, as the scene's pointer events call them.</summary>
        static GameObject Button(DownUIBlockController down, string name, float x, string message)
        {
            var button = Scenes.MakeButton(name, down.transform, null, null);
            button.gameObject.AddComponent<BoxCollider2D>();
            var reaction = button.gameObject.AddComponent<ButtonReaction>();
            reaction.targetObject = down.gameObject;
            reaction.targetMessage = message;
            button.onClick.AddPersistentListener(reaction, "PointerDown");
            button.onClick.AddPersistentListener(reaction, "PointerUp");
            button.transform.localPosition = new Vector3(x, 0f, 0f);
            return button.gameObject;
        }

        /// <summary>A button's countdown: its time shows on the clock, which a ready button (the scene's start
        /// look) hides.</summary>
        static ButtonTimerController Timer(GameObject button, string finished)
        {
            var timer = Scenes.Make("Timer", button.transform).AddComponent<ButtonTimerController>();
            timer.clockIndicator = Scenes.Make("Clock", timer.transform);
            timer.timeText = Scenes.Make("Time", timer.clockIndicator.transform, typeof(TextMesh)).GetComponent<TextMesh>();
            Scenes.Fill(timer, 1);
            foreach (var clock in new[] { timer.clockIndicator, timer.clockArrow, timer.orangeLine }) clock.SetActive(false);
            timer.whoToNotify = new[] { button.transform.parent.gameObject };
            timer.notifyCommmand = finished;
            return timer;
        }
    }
}
