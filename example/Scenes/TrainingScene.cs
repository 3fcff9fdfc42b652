using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>The Training scene: the archer with his bow stages, the straw target that respawns
    /// at a spawn point, the shield and its timer, the item menus and the tutorial.</summary>
    public static class TrainingScene
    {
        static readonly Vector3 bowPosition = new Vector3(-5f, -1f, 0f);

        public static void Build()
        {
            Transform canvas = Kit.CameraAndCanvas().transform;
            int bows = Kit.Count<BowType>(), shields = Kit.Count<ShieldType>();
            GameObject player = Kit.Obj("Player");
            player.transform.position = bowPosition;
            GameObject head = Kit.Obj("head", player);
            GameObject shield = Kit.Obj("Shield", player, active: false);
            shield.transform.localPosition = new Vector3(1f, 0f, 0f);
            SpriteRenderer shieldSR = shield.AddComponent<SpriteRenderer>();
            shield.AddComponent<CircleCollider2D>().isTrigger = true;

            // The item menus' script first: TrainingManager's Start wears the tried item through it.
            UITraining ui = Kit.UI<UITraining>("TrainingUI", canvas);
            Kit.Set(ui, "buttonImages", ShopScene.Kinds.Select(k => Kit.UI<Image>("Tab" + k.Name.Replace("Type", ""), canvas)).ToArray());
            Kit.Set(ui, "containers", ShopScene.Kinds.Select(k => Kit.Obj(k.Name.Replace("Type", "s"), canvas, active: false)).ToArray());
            Kit.Set(ui, "normalSprites", Kit.Sprites("normal", ShopScene.Kinds.Length));
            Kit.Set(ui, "pressedSprites", Kit.Sprites("pressed", ShopScene.Kinds.Length));
            // The bow, arrow, helmet and armour menus have no Standard entry; the quiver's sprites do.
            foreach (string sprites in new[] { "arrowSprites", "bow1Sprites", "bow2Sprites", "bow3Sprites", "bow4Sprites" })
                Kit.Set(ui, sprites, Kit.Sprites(sprites, bows - 1));
            Kit.Set(ui, "sadakSprites", Kit.Sprites("sadak", bows));
            Kit.Set(ui, "helmetSprites", Kit.Sprites("helmet", Kit.Count<HelmetType>() - 1));
            Kit.Set(ui, "armorSprites", Kit.Sprites("armor", Kit.Count<ArmorType>() - 1));
            foreach (string sprites in new[] { "shieldSprites", "shieldImageNormalSprites", "shieldImagePressedSprites" })
                Kit.Set(ui, sprites, Kit.Sprites(sprites, shields));
            Kit.Set(ui, "sadakSR", Kit.Obj("sadak", player).AddComponent<SpriteRenderer>());
            Kit.Set(ui, "helmetSR", Kit.Obj("helmet", head).AddComponent<SpriteRenderer>());
            Kit.Set(ui, "armorSR", Kit.Obj("armor", player).AddComponent<SpriteRenderer>());
            Kit.Set(ui, "shieldSR", shieldSR);
            Kit.Set(ui, "shieldImage", Kit.UI<Image>("ShieldImage", canvas));
            Kit.Set(ui, "shieldImage2", Kit.UI<Image>("ShieldImage2", canvas, active: false));
            Kit.Set(ui, "tutorialButton", Kit.UI<Image>("TutorialButton", canvas).gameObject);
            Kit.Set(ui, "tutorialScreen", Kit.Obj("TutorialScreen", canvas, active: false));

            TrainingManager manager = Kit.Obj("TrainingManager").AddComponent<TrainingManager>();
            GameObject target = Kit.Prefab("SamanAdam", "Enemy");
            target.AddComponent<SpriteRenderer>();
            Part<HeadScriptTraining>(target, "head", 1.2f);
            Part<BodyScriptTraining>(target, "body", 0f);
            Part<LegScriptTraining>(target, "leg", -1.2f);
            Kit.Set(manager, "samanAdamPrefab", target);
            Kit.Set(manager, "spawnPoints", Enumerable.Range(0, 3).Select(i => Point("SpawnPoint" + i, new Vector3(3f + 2f * i, -1.5f, 0f))).ToArray());
            Kit.Set(manager, "player", player);
            Kit.Set(manager, "playerHead", head);
            Kit.Set(manager, "playerBow", Bow(Kit.Obj("bow")));
            // Four draw stages, then the pose that holds the shield.
            Kit.Set(manager, "playerBowPrefabs", Enumerable.Range(1, 5).Select(i => Bow(Kit.Prefab("bowStage" + i))).ToArray());
            Kit.Set(manager, "playerBowChukonu", Bow(Kit.Prefab("bowChukonu")));
            GameObject startArrow = Kit.Prefab("StartArrow");
            startArrow.transform.position = bowPosition;
            Kit.Obj("arrow", startArrow).AddComponent<SpriteRenderer>();
            Kit.Set(manager, "playerStartArrow", startArrow);
            Kit.Set(manager, "arrowPrefabs", Enum.GetNames(typeof(ArrowType)).Select(Arrow).ToArray());
            Kit.Set(manager, "arrowRightSprites", Kit.Sprites("arrowRight", bows - 1));
            Slider health = Kit.UI<Slider>("SamanHealthSlider", canvas);
            health.maxValue = health.value = 100f;
            Kit.Set(manager, "samanHealthSlider", health);
            Kit.Set(manager, "shield", shield);
            // At the root: the timer removes its parent when its time is up.
            ShieldTimer timer = Kit.Obj("ShieldTimer", (Transform)null, active: false).AddComponent<ShieldTimer>();
            Kit.Set(timer, "shieldSR", shieldSR);
            Kit.Set(manager, "shieldTimer", Kit.Fill(timer).gameObject);
            Kit.Set(manager, "shieldWaitWarning", Kit.Obj("ShieldWaitWarning", canvas, active: false));
            Kit.Fill(manager);
        }

        static Transform Point(string name, Vector3 position)
        {
            Transform t = Kit.Obj(name).transform;
            t.position = position;
            return t;
        }

        /// <summary>A part of the straw target: its sprite, its trigger and the script that reports the hit.</summary>
        static void Part<T>(GameObject target, string name, float y) where T : Component
        {
            GameObject part = Kit.Obj(name, target);
            part.transform.localPosition = new Vector3(0f, y, 0f);
            part.AddComponent<SpriteRenderer>();
            part.AddComponent<PolygonCollider2D>().isTrigger = true;
            part.AddComponent<T>();
        }

        /// <summary>A bow at the archer's hand: its sprite, the loaded arrow with its fire and strong
        /// effects, and the drawing arm that the quiver animation hides.</summary>
        static GameObject Bow(GameObject bow)
        {
            bow.transform.position = bowPosition;
            bow.AddComponent<SpriteRenderer>();
            GameObject arrow = Kit.Obj("Arrow", bow);
            arrow.transform.localPosition = new Vector3(0.5f, 0f, 0f);
            arrow.AddComponent<SpriteRenderer>();
            Kit.Obj("fireAnim", arrow, active: false);
            Kit.Obj("strongAnim", arrow, active: false);
            foreach (string part in new[] { "upperArmRight", "lowerArmRight", "handRight" })
                Kit.Obj(part, bow);
            return bow;
        }

        /// <summary>An arrow of one kind, nocked on the bow; its mass is the one the aim preview assumes.</summary>
        static GameObject Arrow(string kind)
        {
            GameObject arrow = Kit.Prefab("Arrow" + kind, "Arrow");
            arrow.transform.position = bowPosition + new Vector3(0.5f, 0f, 0f);
            arrow.AddComponent<SpriteRenderer>();
            arrow.AddComponent<Rigidbody2D>().mass = 0.0347f * 50f;
            arrow.AddComponent<PolygonCollider2D>().isTrigger = true;
            Kit.Add<ArrowMovementTraining>(arrow);
            return arrow;
        }
    }
}
