/*
 * Builds the single-player match scene in code and wires it into GameManager, UIMain and
 * CampaignManager by setting their fields by name. Shared prefabs (blood, enemy arrow, health
 * slider, lucky coin and diamond, enemy bows) are made first and kept in static fields, because
 * Arrow, Enemy and Dragon read them, so Build fills them before calling those helpers. Drawn and
 * Part compose most objects from a sprite renderer, a kinematic body and a polygon collider.
 * Result screens start inactive, and Results hands their texts to the script that owns the screen.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    /// <summary>The match, endless or a campaign level: the player, the bow and its arrows, the six
    /// enemy kinds, the gifts, the shield, the spawn points and the match's screens.</summary>
    public static class SingleMainScene
    {
        /// <summary>The spawn points and, for each, the strengths with which an enemy arrow reaches
        /// the player's head and feet.</summary>
        static readonly Vector3[] spawns = { new Vector3(3f, -2f), new Vector3(4.5f, -0.5f), new Vector3(6f, -2f), new Vector3(7.5f, -0.5f), new Vector3(8.5f, -2f) };
        /// <summary>
        /// Read in parallel with spawns: entry i belongs to spawn point i. For example, SpawnPoint2
        /// at (6, -2) has 27.8 for the head and 25.8 for the feet.
        /// </summary>
        static readonly float[] headShotSpeeds = { 24.4f, 24.4f, 27.8f, 27.7f, 30.3f }, footShotSpeeds = { 22.1f, 22.6f, 25.8f, 26.2f, 28.5f };

        /// <summary>An arrow's mass: ArrowMovement's preview takes a throw's speed as a velocity
        /// of speed / 50 / 0.0347, which a one-step force gives a body of this mass.</summary>
        public const float ArrowMass = 0.0347f;

        /// <summary>
        /// Set at the start of Build and read by the helpers. Arrow reads blood, Enemy reads all
        /// six, and Dragon reads healthSlider. As statics they hold the last Build's objects until
        /// the next Build replaces them.
        /// </summary>
        static GameObject blood, enemyArrow, healthSlider, luckyCoin, luckyDiamond;
        static GameObject[] enemyBows;

        public static void Build()
        {
            Transform canvas = Kit.CameraAndCanvas().transform;
            Camera.main.gameObject.AddComponent<MainCameraScript>();
            // blood has to exist before the first Arrow call, which stores it in each arrow
            // script's bloodParticleSystem field.
            blood = Kit.Prefab("Blood", "BloodPS");
            enemyArrow = Arrow<EnemyArrowMovement>("EnemyArrow", "EnemyArrow");
            // The enemy health bar runs from 0 to 100. The same prefab is handed to every Enemy
            // script and to the dragon.
            Slider bar = MainMenuScene.UIPrefab("EnemyHealthSlider").AddComponent<Slider>();
            bar.maxValue = 100f;
            healthSlider = bar.gameObject;
            luckyCoin = Drawn(Kit.Prefab("LuckyCoin"));
            luckyDiamond = Drawn(Kit.Prefab("LuckyDiamond"));
            // Five enemy bow stages. The index is zero-based, so i + 1 gives the names
            // EnemyBowStage1 to EnemyBowStage5.
            enemyBows = new GameObject[5];
            for (int i = 0; i < enemyBows.Length; i++) enemyBows[i] = Part(Kit.Prefab("EnemyBowStage" + (i + 1), "EnemyBow"));

            // The player stands on the left at x = -6.5, while the spawn points all lie to the
            // right, from x = 3 to 8.5.
            GameObject player = Kit.Obj("Player", (Transform)null, "Player");
            player.transform.position = new Vector3(-6.5f, -2f, 0f);
            // Part's y is the height under the player: head 1.3, arms 0.6, body 0.5, legs -0.5.
            GameObject head = Part(Kit.Obj("head", player), 1.3f);
            head.AddComponent<HeadScript>();
            // A child of the head, so it moves with it, with its own offset up and to the left of
            // the head's centre.
            GameObject helmet = Part(Kit.Obj("helmet", head, "Helmet"));
            helmet.AddComponent<HelmetScript>();
            helmet.transform.localPosition = new Vector3(-0.126f, 0.366f, -1f);
            // Named body1, the name ArrowMovementPhoton checks for a hit on the player's body;
            // enemies' bodies are named body.
            GameObject body = Part(Kit.Obj("body1", player), 0.5f);
            body.AddComponent<BodyScript>();
            Part(Kit.Obj("legs", player), -0.5f).AddComponent<LegScript>();
            // The six arm pieces start inactive. The drawing arm that shows is the one each Bow
            // builds under itself.
            foreach (string arm in new[] { "upperArmRight", "lowerArmRight", "handRight", "upperArmLeft", "lowerArmLeft", "handLeft" })
                Part(Kit.Obj(arm, player, active: false), 0.6f);
            Label("headshotText", player);
            GameObject bow = Bow(Kit.Obj("bow"));
            // One arrow for each ArrowType value, named after it, so arrows[i] matches
            // (ArrowType)i. Every arrow starts at the bow's Arrow child, and playerArrowColl below
            // takes arrows[0]'s collider.
            GameObject[] arrows = new GameObject[Kit.Count<ArrowType>()];
            for (int i = 0; i < arrows.Length; i++)
                (arrows[i] = Arrow<ArrowMovement>(((ArrowType)i).ToString(), "Arrow")).transform.position = bow.transform.Find("Arrow").position;
            GameObject startArrow = Kit.Prefab("PlayerStartArrow");
            Drawn(Kit.Obj("arrow", startArrow));
            // Starts inactive at (-5.3, -1.5), just in front of the player at x = -6.5.
            GameObject shield = Drawn(Kit.Obj("Shield", (Transform)null, "Shield", false));
            shield.AddComponent<CircleCollider2D>();
            shield.transform.position = new Vector3(-5.3f, -1.5f, 0f);
            // The timer sits at the scene root, not under the shield, and starts inactive. It is
            // given the shield's renderer before Kit.Fill runs on it.
            ShieldTimer timer = Kit.Obj("ShieldTimer", (Transform)null, active: false).AddComponent<ShieldTimer>();
            Kit.Set(timer, "shieldSR", shield.GetComponent<SpriteRenderer>());
            Kit.Fill(timer);
            Transform[] points = new Transform[spawns.Length];
            // One empty object for each entry of spawns, named SpawnPoint0 to SpawnPoint4.
            for (int i = 0; i < points.Length; i++) (points[i] = Kit.Obj("SpawnPoint" + i).transform).position = spawns[i];
            GameObject gainText = Kit.Prefab("CoinGainText");
            gainText.AddComponent<TextMesh>();

            // The argument list below is evaluated left to right before Set assigns anything, so
            // the calls to Enemy, Dragon, Arrow, Bow and Gift all run there. They rely on the
            // shared prefabs made at the top of Build.
            GameManager game = Kit.Obj("GameManager").AddComponent<GameManager>();
            // Names and values alternate, name first. playerBowPrefabs holds five bows, four draw
            // stages then the shield-up pose. giftPrefabs holds five gifts, the last of which is
            // the helmet. coinPlace and diamondPlace are set 250 pixels apart.
            Set(game, "eventSystem", GameObject.Find("EventSystem").GetComponent<EventSystem>(), "player", player, "playerHead", head,
                "enemyGreen", Enemy("EnemyGreen", EnemyType.Green), "enemyYellow", Enemy("EnemyYellow", EnemyType.Yellow),
                "enemyRed", Enemy("EnemyRed", EnemyType.Red), "enemyJanissary", Enemy("EnemyJanissary", EnemyType.Janissary),
                "enemyBogatyr", Enemy("EnemyBogatyr", EnemyType.Bogatyr), "enemyTemplar", Enemy("EnemyTemplar", EnemyType.Templar),
                "enemyDragon", Dragon(),
                "enemyArrowStatePrefab", Arrow<EnemyArrowStateMovement>("EnemyArrowState", "EnemyArrow"),
                "arrowPrefabs", arrows, "playerArrowColl", arrows[0].GetComponent<Collider2D>(), "enemyArrowColl", enemyArrow.GetComponent<Collider2D>(),
                "playerBowPrefabs", new[] { Bow(Kit.Prefab("BowStage1")), Bow(Kit.Prefab("BowStage2")), Bow(Kit.Prefab("BowStage3")), Bow(Kit.Prefab("BowStage4")), Bow(Kit.Prefab("BowShieldUp")) },
                "playerBowChukonu", Bow(Kit.Prefab("BowChukonu")), "playerBow", bow, "playerBowArrow", bow.transform.Find("Arrow").gameObject,
                "playerStartArrow", startArrow, "sadakSR", Drawn(Kit.Obj("sadak", player)).GetComponent<SpriteRenderer>(),
                "playerHelmetSR", helmet.GetComponent<SpriteRenderer>(), "playerArmorSR", body.GetComponent<SpriteRenderer>(),
                "shield", shield, "shieldSR", shield.GetComponent<SpriteRenderer>(), "shieldTimer", timer.gameObject,
                "shieldWaitWarning", Kit.Obj("ShieldWaitWarning", canvas, active: false),
                "shieldImage", Kit.UI<Image>("ShieldIcon", canvas), "shieldImage2", Kit.UI<Image>("ShieldIcon2", canvas, active: false),
                "spawnPoints", points, "headShotSpeeds", headShotSpeeds, "footShotSpeeds", footShotSpeeds,
                "giftPrefabs", new[] { Gift("HealthPotion", "HealthPotion"), Gift("CoinCase", "CoinCase"), Gift("CoinCaseBlue", "CoinCaseBlue"), Gift("CoinCaseRed", "CoinCaseRed"), Gift("HelmetGift", "HelmetPrefab") },
                "coinGainTextPrefab", gainText, "playerHealthSlider", Kit.UI<Slider>("PlayerHealth", canvas),
                "killCountText", Kit.Text("KillCount", canvas), "countDownText", Kit.Text("CountDown", canvas),
                "coinsText", Kit.Text("CoinsText", canvas, "CoinsText"), "diamondsText", Kit.Text("DiamondsText", canvas, "DiamondsText"),
                "coinPlace", Place("CoinPlace", canvas, 1500f), "diamondPlace", Place("DiamondPlace", canvas, 1750f));
            // Each array is sized to the number of BowType values and named after its own field.
            string[] sprites = { "bowSprites", "sadakSprites", "arrowUpSprites", "arrowRightSprites", "bow1Sprites", "bow2Sprites", "bow3Sprites", "bow4Sprites" };
            foreach (string s in sprites) Kit.Set(game, s, Kit.Sprites(s, Kit.Count<BowType>()));
            // These three arrays are sized to the number of ShieldType values instead.
            foreach (string s in new[] { "shieldSprites", "shieldImageNormalSprites", "shieldImagePressedSprites" }) Kit.Set(game, s, Kit.Sprites(s, Kit.Count<ShieldType>()));
            Set(game, "helmetSprites", Kit.Sprites("helmet", Kit.Count<HelmetType>()), "armorSprites", Kit.Sprites("armor", Kit.Count<ArmorType>()));
            // The pay-coin button lives inside the continue screen, so it shows and hides with it.
            // The continue slider runs from 0 to 3.
            GameObject carryOn = Screen("ContinueScreen", canvas), pay = Kit.Obj("PayCoinButton", carryOn), x2 = Screen("X2CoinsScreen", canvas);
            Slider slider = Kit.UI<Slider>("ContinueSlider", carryOn.transform);
            slider.maxValue = 3f;
            Set(game, "continueScreen", carryOn, "continueSlider", slider, "continuePayCoinButton", pay, "continuePayCoinText", Kit.Text("Text", pay.transform),
                "continueVideoAdButton", Kit.Obj("VideoAdButton", carryOn), "x2CoinsScreen", x2, "x2CoinsText", Kit.Text("Text", x2.transform),
                "gameoverScreen", Results(game, "GameoverScreen", canvas));

            // UIMain gets its own popup, a Button holding a Text, and its own purchase panel, both
            // starting inactive.
            UIMain ui = Kit.UI<UIMain>("UIMain", canvas);
            GameObject popup = Screen("Diamonds4CoinsPopup", canvas);
            Kit.Text("Text", Kit.Obj("Button", popup).transform);
            Set(ui, "diamonds4CoinsPopup", popup, "iAPPanel", MainMenuScene.IAPPanel(Screen("IAPPanel", canvas)));
            Kit.Fill(ui);

            // The campaign victory screen is made by Results with the campaign manager as owner,
            // so its four result texts go to CampaignManager and not to GameManager.
            CampaignManager campaign = Kit.UI<CampaignManager>("CampaignManager", canvas);
            Slider campSlider = Kit.UI<Slider>("CampSlider", canvas, active: false);
            GameObject campX2 = Screen("CampVictoryX2CoinsScreen", canvas);
            Set(campaign, "campSlider", campSlider, "campSliderText", Kit.Text("Text", campSlider.transform), "campVictoryX2CoinsScreen", campX2,
                "campVictoryX2CoinsText", Kit.Text("Text", campX2.transform), "campVictoryScreen", Results(campaign, "CampVictoryScreen", canvas));
        }

        /// <summary>Sets the script's fields, given as name and value pairs.</summary>
        static void Set(object script, params object[] fields)
        {
            // Steps two at a time: fields[i] is cast to the name and fields[i + 1] is the value.
            // For example, Set(x, "a", 1, "b", 2) makes two Kit.Set calls.
            for (int i = 0; i < fields.Length; i += 2) Kit.Set(script, (string)fields[i], fields[i + 1]);
        }

        /// <summary>
        /// Every screen made here starts inactive.
        /// </summary>
        static GameObject Screen(string name, Transform canvas) => Kit.Obj(name, canvas, active: false);

        /// <summary>A screen with the four result lines of a match.</summary>
        static GameObject Results(Component script, string name, Transform canvas)
        {
            GameObject screen = Screen(name, canvas);
            // Each text object shares its field's name, so the script field and the hierarchy use
            // one spelling.
            foreach (string text in new[] { "totalKillsText", "highScoreText", "coinsEarnedText", "timePlayedText" })
                Kit.Set(script, text, Kit.Text(text, screen.transform));
            return screen;
        }

        /// <summary>Where coins or diamonds fly to: a place near the top of the screen, in pixels.</summary>
        static RectTransform Place(string name, Transform canvas, float x)
        {
            // Sets the world position, at y = 1030, with x = 1500 for coins and x = 1750 for
            // diamonds.
            RectTransform place = Kit.UI<RectTransform>(name, canvas);
            place.position = new Vector3(x, 1030f, 0f);
            return place;
        }

        static GameObject Drawn(GameObject g)
        {
            // Adds only the renderer; no sprite is assigned here.
            g.AddComponent<SpriteRenderer>();
            return g;
        }

        /// <summary>A body part, helmet, bow or gift: a sprite on a still body with a collider.</summary>
        static GameObject Part(GameObject g, float y = 0f)
        {
            // A kinematic body is not moved by gravity or forces, so the part stays where it is
            // placed while its collider still meets arrows.
            Drawn(g).AddComponent<Rigidbody2D>().isKinematic = true;
            g.AddComponent<PolygonCollider2D>();
            // This is relative to the parent, or to the world when the object has none.
            g.transform.localPosition = new Vector3(0f, y, 0f);
            return g;
        }

        /// <summary>
        /// The text shows its own name and starts hidden.
        /// </summary>
        static void Label(string name, GameObject parent) =>
            Kit.Obj(name, parent, active: false).AddComponent<TextMesh>().text = name;

        /// <summary>An arrow: its script, a body, a collider, a tip for the blood, a sound.</summary>
        static GameObject Arrow<T>(string name, string tag) where T : Component
        {
            GameObject arrow = Drawn(Kit.Prefab(name, tag));
            // ArrowMass makes a force of the throw's speed, applied for one step, give the
            // velocity the aim preview assumes.
            arrow.AddComponent<Rigidbody2D>().mass = ArrowMass;
            arrow.AddComponent<PolygonCollider2D>();
            arrow.AddComponent<AudioSource>();
            T script = arrow.AddComponent<T>();
            Transform tip = Kit.Obj("tip", arrow).transform;
            // The tip sits 0.5 ahead of the arrow's centre along its local x.
            tip.localPosition = new Vector3(0.5f, 0f, 0f);
            // blood must already be set, which the start of Build ensures.
            Set(script, "tipOfArrow", tip, "bloodParticleSystem", blood);
            Kit.Fill(script);
            return arrow;
        }

        /// <summary>A player's bow: the arrow on it with its flame and strong effects, and the drawing arm.</summary>
        static GameObject Bow(GameObject bow)
        {
            // Part first sets a local position of zero, then this world position of (-6, -1.3)
            // replaces it for every bow, the starting one and each prefab alike.
            Part(bow).transform.position = new Vector3(-6f, -1.3f, 0f);
            GameObject arrow = Drawn(Kit.Obj("Arrow", bow));
            arrow.transform.localPosition = new Vector3(0.2f, 0f, 0f);
            // Both effects start inactive, and only the flame effect carries a sound.
            Kit.Obj("fireAnim", arrow, active: false).AddComponent<AudioSource>();
            Kit.Obj("strongAnim", arrow, active: false);
            // The three right-arm pieces hang under the bow, so they turn with it.
            foreach (string arm in new[] { "upperArmRight", "lowerArmRight", "handRight" }) Drawn(Kit.Obj(arm, bow));
            return bow;
        }

        /// <summary>A gift: its first child is the timer that takes it away after 5 s unless it moves.</summary>
        static GameObject Gift(string name, string tag)
        {
            // Part adds no child, so the timer added next stays the gift's first child.
            GameObject gift = Part(Kit.Prefab(name, tag));
            Kit.Add<PotionTimer>(Kit.Obj("timer", gift));
            // Only the gift tagged HelmetPrefab also gets HelmetScript.
            if (tag == "HelmetPrefab") gift.AddComponent<HelmetScript>();
            return gift;
        }

        /// <summary>The dragon boss, which the code never spawns (a scene holds it): its body with the
        /// limbs its death turns, the head with the neck (three levels down) and the mouth its flames
        /// leave from, an animator, and the health slider it shows.</summary>
        static GameObject Dragon()
        {
            GameObject dragon = Kit.Prefab("EnemyDragon", "Enemy");
            // Placed at (6, -2), the same place as SpawnPoint2.
            dragon.transform.position = new Vector3(6f, -2f, 0f);
            dragon.AddComponent<Animator>();
            GameObject body = Part(Kit.Obj("body", dragon), 1.5f);
            body.AddComponent<DragonBodyCollide>();
            // Each limb gets its own collider and DragonBodyCollide, as the body does.
            foreach (string limb in new[] { "arm_right", "arm_left", "wing_right", "wing_left", "foot_right", "foot_left", "tail_point" })
                Part(Kit.Obj(limb, body)).AddComponent<DragonBodyCollide>();
            // The head is drawn but gets no collider of its own. Only the neck under it has one.
            GameObject head = Drawn(Kit.Obj("head", body));
            head.transform.localPosition = new Vector3(-1.5f, 4f, 0f);
            // The chain is dragon, body, head, neck, so the neck is three levels below the root, 1
            // unit under the head.
            Part(Kit.Obj("neck", head), -1f).AddComponent<DragonNeckCollide>();
            Transform mouth = Kit.Obj("mouth", head).transform;
            mouth.localPosition = new Vector3(-1f, 1f, 0f);
            GameObject flame = Drawn(Kit.Prefab("DragonFlame"));
            // With gravity scale 0 a flame keeps a straight path once it moves.
            flame.AddComponent<Rigidbody2D>().gravityScale = 0f;
            flame.AddComponent<CircleCollider2D>();
            flame.AddComponent<DragonFlameMovement>();
            // healthSlider is made at the start of Build, so Dragon has to run after that.
            Set(dragon.AddComponent<DragonBehaviour>(), "flamePrefab", flame, "flameStartPoint", mouth, "healthSliderPrefab", healthSlider);
            return dragon;
        }

        /// <summary>An enemy: its parts, the arms and platform its fall shows and hides, its bow, and
        /// the texts of a head shot and of the coins it pays.</summary>
        static GameObject Enemy(string name, EnemyType type)
        {
            // Every enemy is built the same way; only the name and the type field differ.
            GameObject enemy = Kit.Prefab(name, "Enemy");
            GameObject head = Part(Kit.Obj("head", enemy), 1.3f);
            head.AddComponent<HeadScript>();
            // Enemy helmets sit 0.37 above the head's centre with no sideways offset, unlike the
            // player's helmet.
            GameObject helmet = Part(Kit.Obj("helmet", head, "Helmet"), 0.37f);
            helmet.AddComponent<HelmetScript>();
            Part(Kit.Obj("body", enemy), 0.5f).AddComponent<BodyScript>();
            Part(Kit.Obj("legs", enemy), -0.5f).AddComponent<LegScript>();
            // Names in the Unity duplicate style, with (1) marking the second arm.
            foreach (string arm in new[] { "upperArm", "lowerArm", "hand", "upperArm (1)", "lowerArm (1)", "hand (1)" })
                Part(Kit.Obj(arm, enemy, active: false), 0.6f);
            // platform2 sits 1.2 below the enemy's origin, under its feet.
            Drawn(Kit.Obj("platform2", enemy, "Platform")).transform.localPosition = new Vector3(0f, -1.2f, 0f);
            // Starts hidden. Its children are the coin image and the lucky-shot text.
            GameObject coins = Kit.Obj("coinGainText", enemy, active: false);
            coins.AddComponent<TextMesh>();
            Drawn(Kit.Obj("coinImage", coins));
            Label("luckyShotText", coins);
            Label("headshotText", enemy);
            GameObject bow = Part(Kit.Obj("bow", enemy, "EnemyBow"));
            // The bow is tagged EnemyBow, and this offset replaces the zero local position Part
            // gave it.
            bow.transform.localPosition = new Vector3(-0.019f, 0.482f, -1f);
            EnemyBehaviour script = enemy.AddComponent<EnemyBehaviour>();
            // enemyArrow, healthSlider, blood, enemyBows and the lucky prefabs must all exist by
            // now, and Build sets them before the first Enemy call.
            Set(script, "type", type, "enemyArrowPrefab", enemyArrow, "enemyHealthSliderPrefab", healthSlider, "enemyHead", head,
                "enemyHelmetSR", helmet.GetComponent<SpriteRenderer>(), "enemyBow", bow, "enemyBowPrefabs", enemyBows,
                "bloodParticleSystem", blood, "luckyCoinPrefab", luckyCoin, "luckyDiamondPrefab", luckyDiamond);
            Kit.Fill(script);
            return enemy;
        }
    }
}
