using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>The MultiMain scene: the match's script with the player and the enemy (in the scene
    /// and as prefabs), the bow stages, the networked arrows and serializer, the bot and the HUD.</summary>
    public static class MultiMainScene
    {
        /// <summary>
        /// The player's and the enemy's arm names differ. The first three player names are the
        /// right arm, which the player's bows carry.
        /// </summary>
        static readonly string[] PlayerArms = { "upperArmRight", "lowerArmRight", "handRight", "upperArmLeft", "lowerArmLeft", "handLeft" };
        static readonly string[] EnemyArms = { "upperArm", "lowerArm", "hand", "upperArm (1)", "lowerArm (1)", "hand (1)" };

        public static void Build()
        {
            Transform canvas = Kit.CameraAndCanvas().transform;
            MultiGameContPhoton game = Kit.UI<MultiGameContPhoton>("Match", canvas);

            // Casting null selects the overload with a Transform parent, making a root object.
            GameObject player = Player(Kit.Obj("Player", (Transform)null, "Player"));
            // The enemy starts inactive.
            GameObject enemy = Enemy(Kit.Obj("Enemy", (Transform)null, "Enemy", active: false));
            Kit.Set(game, "player", player);
            Kit.Set(game, "enemy", enemy);
            // These lookups rely on the child names that Player, Enemy and Archer create.
            Kit.Set(game, "playerHead", player.transform.Find("head").gameObject);
            Kit.Set(game, "enemyHead", enemy.transform.Find("head").gameObject);
            Kit.Set(game, "playerBow", player.transform.Find("PlayerBowMulti").gameObject);
            Kit.Set(game, "enemyBow", enemy.transform.Find("_EnemyBowMulti").gameObject);
            // The prefabs are built by the same helpers as the scene objects, so they have the
            // same child names.
            Kit.Set(game, "playerPrefab", Player(Kit.Prefab("PlayerMulti", "Player")));
            Kit.Set(game, "enemyPrefab", Enemy(Kit.Prefab("EnemyMulti", "Enemy")));
            // Five stages, named 1 to 5. Only player bows carry the drawing arm.
            Kit.Set(game, "playerBowPrefabs", Enumerable.Range(1, 5).Select(i => Bow(Kit.Prefab("PlayerBowStage" + i), "Arrow", PlayerArms.Take(3))).ToArray());
            Kit.Set(game, "enemyBowPrefabs", Enumerable.Range(1, 5).Select(i => Bow(Kit.Prefab("EnemyBowStage" + i), "arrow")).ToArray());

            // Arrows and the serializer are made by PhotonNetwork.Instantiate, which finds them by name.
            GameObject[] arrows = new GameObject[Kit.Count<ArrowType>()];
            for (int i = 0; i < arrows.Length; i++)
            {
                arrows[i] = Arrow<ArrowMovementPhoton>("MultiArrow" + (ArrowType)i);
                arrows[i].AddComponent<PhotonView>();
                arrows[i].AddComponent<AudioSource>();
                // Registered under the prefab's own name, for example "MultiArrow" followed by the
                // ArrowType member name.
                Resources.Register(arrows[i].name, arrows[i]);
            }
            Kit.Set(game, "arrowPrefabs", arrows);
            GameObject serializer = Kit.Prefab("MultiSerializer");
            serializer.AddComponent<PhotonView>();
            serializer.AddComponent<MultiSerializerScript>();
            Resources.Register(serializer.name, serializer);

            BotController bot = Kit.Prefab("BotController").AddComponent<BotController>();
            foreach (string field in new[] { "botArrowNormal", "botArrowFlamed", "botArrowStrong" })
                Kit.Set(bot, field, Arrow<BotArrowMovement>(field));
            Kit.Set(bot, "arrowLeftSprites", Kit.Sprites("arrowLeft", Kit.Count<BowType>()));
            Kit.Set(game, "botContPrefab", bot.gameObject);

            GameObject start = Kit.Prefab("PlayerStartArrow");
            start.AddComponent<LocalAnimation>();
            Kit.Set(game, "playerStartArrow", start);

            GameObject over = Kit.Obj("GameOverScreen", canvas, active: false);
            Kit.Set(game, "gameOverScreen", over);
            foreach (string text in new[] { "gameOverText", "coinEarnedText" }) Kit.Set(game, text, Kit.Text(text, over.transform));
            Kit.Set(game, "tickImage", Kit.Obj("tickImage", over));
            GameObject rematch = Kit.Obj("RematchScreen", canvas, active: false);
            Kit.Set(game, "rematchScreen", rematch);
            Kit.Set(game, "rematchText", Kit.Text("rematchText", rematch.transform));
            foreach (string slider in new[] { "playerHealthSlider", "enemyHealthSlider" })
            {
                // Only the player's slider starts visible, since only its name begins with 'p'.
                Slider health = Kit.UI<Slider>(slider, canvas, active: slider[0] == 'p');
                health.maxValue = 100f;
                Kit.Set(game, slider, health);
            }
            // Every sprite array in a call gets the same length, taken from the enum given.
            Sprites(game, Kit.Count<BowType>(), "sadakSprites", "enemySadakSprites", "arrowUpSprites", "arrowDownSprites", "arrowRightSprites",
                "bow1Sprites", "bow2Sprites", "bow3Sprites", "bow4Sprites", "enemyBow1Sprites", "enemyBow2Sprites", "enemyBow3Sprites", "enemyBow4Sprites");
            Sprites(game, Kit.Count<HelmetType>(), "helmetSprites", "enemyHelmetSprites");
            Sprites(game, Kit.Count<ArmorType>(), "armorSprites", "enemyArmorSprites");
            Sprites(game, Kit.Count<ShieldType>(), "shieldSprites", "shieldImageNormalSprites", "shieldImagePressedSprites");
            Kit.Fill(game);
        }

        static void Sprites(Component script, int count, params string[] fields)
        {
            foreach (string field in fields) Kit.Set(script, field, Kit.Sprites(field, count));
        }

        static GameObject Player(GameObject root) =>
            Archer(root, "body1", PlayerArms, Bow(Kit.Obj("PlayerBowMulti", root), "Arrow", PlayerArms.Take(3)), new Vector3(-0.23f, 0.45f, -1f));

        static GameObject Enemy(GameObject root) =>
            Archer(root, "body", EnemyArms, Bow(Kit.Obj("_EnemyBowMulti", root), "arrow"), new Vector3(0.014f, 0.466f, -1f));

        /// <summary>The parts arrows hit (head with its helmet, the body with its bow sprite, the
        /// lower legs tagged Leg), the arms the ragdoll shows, and the bow.</summary>
        static GameObject Archer(GameObject root, string body, string[] arms, GameObject bow, Vector3 bowPosition)
        {
            GameObject helmet = Kit.Obj("helmet", Part(root, "head", 0f, 1f));
            helmet.AddComponent<SpriteRenderer>();
            helmet.AddComponent<PolygonCollider2D>();
            Kit.Obj("sadak", Part(root, body, 0f, 0.4f)).AddComponent<SpriteRenderer>();
            Part(root, "legLowerRight", 0.1f, -0.3f, "Leg");
            Part(root, "legLowerLeft", -0.1f, -0.3f, "Leg");
            // The arms are empty inactive objects, with no sprite or collider.
            foreach (string arm in arms) Kit.Obj(arm, root, active: false);
            bow.transform.localPosition = bowPosition;
            return root;
        }

        static GameObject Part(GameObject root, string name, float x, float y, string tag = null)
        {
            GameObject part = Kit.Obj(name, root, tag);
            part.transform.localPosition = new Vector3(x, y, 0f);
            part.AddComponent<SpriteRenderer>();
            // A kinematic body with a trigger collider reports overlaps with arrows without
            // pushing or being pushed.
            part.AddComponent<Rigidbody2D>().isKinematic = true;
            part.AddComponent<PolygonCollider2D>().isTrigger = true;
            part.AddComponent<LastShotPartScriptPhoton>();
            return part;
        }

        /// <summary>A bow: its sprite, the loaded arrow with its flame and strength effects, and
        /// the drawing arm where the bow carries it.</summary>
        static GameObject Bow(GameObject bow, string arrow, System.Collections.Generic.IEnumerable<string> arms = null)
        {
            bow.AddComponent<SpriteRenderer>();
            bow.AddComponent<Rigidbody2D>().isKinematic = true;
            GameObject loaded = Kit.Obj(arrow, bow);
            loaded.AddComponent<SpriteRenderer>();
            Kit.Obj("fireAnim", loaded, active: false);
            Kit.Obj("strongAnim", loaded, active: false);
            // With no arms given, the bow gets none.
            foreach (string arm in arms ?? Enumerable.Empty<string>()) Kit.Obj(arm, bow);
            return bow;
        }

        static GameObject Arrow<T>(string name) where T : Component
        {
            // The arrow prefab is tagged "Arrow".
            GameObject arrow = Kit.Prefab(name, "Arrow");
            arrow.AddComponent<SpriteRenderer>();
            arrow.AddComponent<Rigidbody2D>().mass = 0.03f;
            arrow.AddComponent<CircleCollider2D>().isTrigger = true;
            arrow.AddComponent<T>();
            return arrow;
        }
    }
}
