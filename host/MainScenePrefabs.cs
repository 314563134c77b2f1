// The host's MainScene prefabs: what the game's prefab files hold for the objects MainGameManager and
// WordsViewController instantiate (tiles, flying copies, arrows, word frames, effects), built in code (see Scenes.cs).
using EZObjectPools;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class MainScenePrefabs
    {
        /// <summary>
        /// Makes a named child under the parent's transform through Scenes.Make, with the given
        /// components. With no components it gives a bare object, which Bone uses as its Center
        /// point.
        /// </summary>
        static GameObject Child(string name, GameObject parent, params System.Type[] components)
        {
            return Scenes.Make(name, parent.transform, components);
        }

        /// <summary>A lettered tile: BoneController with the children it and MainGameManager look up.</summary>
        public static GameObject Bone()
        {
            // The builder lambda runs inside Scenes.Prefab under the key "Bone". Every part below
            // is added to the one object it returns, which sits under Runtime.PrefabRoot.
            return Scenes.Prefab("Bone", () =>
            {
                var go = Scenes.Make("Bone", Runtime.PrefabRoot, typeof(BoxCollider2D), typeof(Animator), typeof(ChangeSpriteController), typeof(BoneController));
                // The sprite is a blank 100 by 110, and the collider is sized separately at 0.8 by
                // 0.7, so the touch area and the drawn size are set independently.
                go.GetComponent<SpriteRenderer>().sprite = Scenes.BlankSprite(100, 110);
                go.GetComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.7f);
                var animator = go.GetComponent<Animator>();
                // Animation events call methods by name on the tile's components: BangEnded at
                // time 1 of Boom, and PlayVibroSound at 0.1 of Vibro.
                animator.AddEvent("Boom", 1f, "BangEnded");
                animator.AddEvent("Vibro", 0.1f, "PlayVibroSound");
                var bone = go.GetComponent<BoneController>();
                // _mainChar is filled through Scenes.Set by its field name, not by assignment, so
                // the string has to match the field BoneController declares. FlyingBone sets the
                // same name on its own controller.
                Scenes.Set(bone, "_mainChar", Child("Char", go, typeof(TextMeshPro)).GetComponent<TextMeshPro>());
                bone.shadow = Child("Shadow", go, typeof(ChangeSpriteController));
                bone.bigShadow = Child("BigShadow", go, typeof(SpriteRenderer));
                // The big shadow and the light box keep their renderers disabled, so both start
                // hidden until the tile's code turns them on.
                bone.bigShadow.GetComponent<SpriteRenderer>().enabled = false;
                bone.lightBox = Child("LightBox", go, typeof(ChangeSpriteController));
                bone.lightBox.GetComponent<SpriteRenderer>().enabled = false;
                bone.hotspot = Child("Hotspot", go, typeof(Animator));
                bone.centerObject = Child("Center", go).transform;
                // The particle child starts inactive. The explosion below is a separate prefab
                // held by reference, not a child of the tile.
                bone.pyhParticle = Child("PyhParticle", go, typeof(ParticleSystem));
                bone.pyhParticle.SetActive(false);
                bone.explosionParticle = Scenes.Prefab("Explosion", () => Scenes.Make("Explosion", Runtime.PrefabRoot, typeof(ParticleSystem)));
                bone.fogRenderer = Child("Fog", go, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
                // Alpha 0 leaves the fog fully transparent while its renderer stays enabled.
                bone.fogRenderer.color = new Color(1f, 1f, 1f, 0f);
                bone.boneIce = Child("Ice", go, typeof(SpriteRenderer), typeof(Animator));
                bone.boneIce.SetActive(false);

                // The bomb timer is a child with its own text, background and a low-time color of
                // (1, 0.3, 0.3). It is built inactive, so an ordinary tile shows no timer.
                var timer = Child("BombTimer", go, typeof(Animator), typeof(BombTimerController)).GetComponent<BombTimerController>();
                Scenes.Set(timer, "timerText", Child("TimerText", timer.gameObject, typeof(TextMesh), typeof(Animator)).GetComponent<TextMesh>());
                Scenes.Set(timer, "bgSprite", Child("Bg", timer.gameObject, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>());
                Scenes.Set(timer, "lowTimeColor", new Color(1f, 0.3f, 0.3f));
                // A persistent listener wires the timer's onTimeEnd to this tile's BombBang, so
                // when the timer runs out the same tile handles its own blast.
                var onTimeEnd = new UnityEngine.Events.UnityEvent();
                onTimeEnd.AddPersistentListener(bone, "BombBang");
                Scenes.Set(timer, "onTimeEnd", onTimeEnd);
                timer.gameObject.SetActive(false);
                bone.bombTimerController = timer;

                // Both number texts sit under the Corner child, so hiding Corner hides the shadow
                // and the white number together while the controller object stays active.
                var corner = Child("WoodCorner", go, typeof(Animator), typeof(WoodCornerController)).GetComponent<WoodCornerController>();
                corner.woodCorner = Child("Corner", corner.gameObject);
                corner.numberShadow = Child("NumberShadow", corner.woodCorner, typeof(TextMesh)).GetComponent<TextMesh>();
                corner.numberWhite = Child("NumberWhite", corner.woodCorner, typeof(TextMesh)).GetComponent<TextMesh>();
                corner.woodCorner.SetActive(false);
                bone.woodCornerCtrl = corner;
                return go;
            });
        }

        /// <summary>The copy a stacked tile sends flying while the tile stays on the board.</summary>
        public static GameObject FlyingBone()
        {
            // The flying copy carries only the animator, the sprite controller and the letter
            // text, with no collider and none of the tile's other children.
            return Scenes.Prefab("FlyingBone", () =>
            {
                var go = Scenes.Make("FlyingBone", Runtime.PrefabRoot, typeof(Animator), typeof(ChangeSpriteController), typeof(FlyingBoneController));
                Scenes.Set(go.GetComponent<FlyingBoneController>(), "_mainChar", Child("Char", go, typeof(TextMeshPro)).GetComponent<TextMeshPro>());
                return go;
            });
        }

        public static GameObject LightArrow()
        {
            // A single sprite object with its controller and no children; Leaf below follows the
            // same pattern.
            return Scenes.Prefab("LightArrow", () => Scenes.Make("LightArrow", Runtime.PrefabRoot, typeof(SpriteRenderer), typeof(LightArrowController)));
        }

        public static GameObject Waterdrop()
        {
            // A UI element (RectTransform and Image), unlike the sprite-based arrow and leaf.
            return Scenes.Prefab("Waterdrop", () => Scenes.Make("Waterdrop", Runtime.PrefabRoot, typeof(RectTransform), typeof(Image)));
        }

        public static GameObject Leaf()
        {
            return Scenes.Prefab("Leaf", () => Scenes.Make("Leaf", Runtime.PrefabRoot, typeof(SpriteRenderer), typeof(LeafController)));
        }

        /// <summary>A hint potion the pot sends to the hints button.</summary>
        public static GameObject Potion()
        {
            return Scenes.Prefab("Potion", () => Scenes.Make("Potion", Runtime.PrefabRoot, typeof(Image), typeof(Animator), typeof(RemoveObject)));
        }

        /// <summary>A row holding one word's letter frames.</summary>
        public static GameObject Word()
        {
            // The HorizontalLayoutGroup lines up in a row the frames placed under this object.
            return Scenes.Prefab("Word", () => Scenes.Make("Word", Runtime.PrefabRoot, typeof(RectTransform), typeof(HorizontalLayoutGroup), typeof(WordFrameControllerVer1_1)));
        }

        /// <summary>One letter's frame: empty until its word is opened (RegularChar) or a hint shows it (HintChar).</summary>
        public static GameObject Frame()
        {
            return Scenes.Prefab("Frame", () =>
            {
                var go = Scenes.Make("Frame", Runtime.PrefabRoot, typeof(Animator), typeof(ChangeSpriteControllerUI), typeof(EmptyFrameControllerUIVer1_1));
                var sprites = go.GetComponent<ChangeSpriteControllerUI>();
                // The ice overlay starts inactive. The sprite controller gets it by field name,
                // together with a one-entry list holding a blank 80 by 80 sprite.
                var ice = Child("Ice", go, typeof(Image));
                ice.SetActive(false);
                Scenes.Set(sprites, "_iceImg", ice.GetComponent<Image>());
                Scenes.Set(sprites, "_iceSprites", new[] { Scenes.BlankSprite(80, 80) });
                var frame = go.GetComponent<EmptyFrameControllerUIVer1_1>();
                frame.hintCharObject = Child("HintChar", go, typeof(TextMeshProUGUI));
                // The hint text is disabled and the regular text is empty, so a new frame shows no
                // letter.
                frame.hintCharObject.GetComponent<TextMeshProUGUI>().enabled = false;
                frame.regularCharObject = Child("RegularChar", go, typeof(TextMeshProUGUI));
                frame.regularCharObject.GetComponent<TextMeshProUGUI>().text = "";
                return go;
            });
        }

        public static GameObject WordParticle()
        {
            // A particle system given a RectTransform, unlike the tile's particle children.
            return Scenes.Prefab("WordParticle", () => Scenes.Make("WordParticle", Runtime.PrefabRoot, typeof(RectTransform), typeof(ParticleSystem)));
        }

        /// <summary>The score lighting that ScoreLightingsController's pool copies.</summary>
        public static GameObject ScoreLighting()
        {
            // A bare RectTransform and Image with no children, so each copy is just this one
            // object.
            return Scenes.Prefab("ScoreLighting", () => Scenes.Make("ScoreLighting", Runtime.PrefabRoot, typeof(RectTransform), typeof(Image)));
        }
    }
}
