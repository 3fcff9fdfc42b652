using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>The main menu: its buttons' script, the panels, the daily reward and the practice bow.</summary>
    public static class MainMenuScene
    {
        public static void Build()
        {
            Transform canvas = Kit.CameraAndCanvas().transform;
            foreach (string key in new[] { "SINGLE", "CAMPAIGN", "MULTIPLAYER", "TRAINING", "SHOP", "PROFILE" })
                Kit.Text("Label" + key, canvas).gameObject.AddComponent<LocalizationUIText>().key = key;

            IUMainMenu menu = Kit.UI<IUMainMenu>("Menu", canvas);
            Kit.Set(menu, "coinsText", Kit.Text("CoinsText", canvas, "CoinsText"));
            Kit.Set(menu, "diamondsText", Kit.Text("DiamondsText", canvas, "DiamondsText"));
            GameObject rate = Kit.Obj("RatePanel", canvas, active: false);
            for (int i = 1; i <= 5; i++) Kit.UI<Image>("ButtonStar" + i, rate.transform);
            Kit.Set(menu, "ratePanel", rate);
            GameObject settings = Kit.Obj("SettingsPanel", canvas, active: false);
            Kit.Text("LabelLanguage", settings.transform).gameObject.AddComponent<LocalizationUIText>().key = "LANGUAGE";
            Dropdown language = Kit.UI<Dropdown>("LanguageDropdown", settings.transform);
            // The option order sets the index: 0 is English and 1 is Arabic.
            language.options.Add(new Dropdown.OptionData("English"));
            language.options.Add(new Dropdown.OptionData("Arabic"));
            language.captionText = Kit.Text("Label", language.transform);
            language.captionText.text = "English";
            // The listener ignores the index passed in and just calls the menu's handler on every
            // change.
            language.onValueChanged.AddListener(v => menu.OnLanguageDropdownValueChange());
            Kit.Set(menu, "languageDropDown", language);
            Kit.Set(menu, "settingsPanel", settings);
            GameObject iap = Kit.Obj("IAPPanel", canvas, active: false);
            Kit.Set(menu, "iAPPanel", IAPPanel(iap));
            Kit.Set(menu, "sadakSprites", Kit.Sprites("sadak", Kit.Count<BowType>()));
            Kit.Set(menu, "helmetSprites", Kit.Sprites("helmet", Kit.Count<HelmetType>()));
            Kit.Set(menu, "armorSprites", Kit.Sprites("armor", Kit.Count<ArmorType>()));
            Kit.Fill(menu);

            DailyRewardController reward = Kit.UI<DailyRewardController>("DailyRewards", canvas);
            // Finds the counters by path, so the texts created above must already exist under an
            // active object named Canvas.
            Kit.Set(reward, "coinText", GameObject.Find("Canvas/CoinsText").GetComponent<Text>());
            Kit.Set(reward, "diamondsText", GameObject.Find("Canvas/DiamondsText").GetComponent<Text>());
            GameObject popup = Kit.Obj("DailyRewardPopup", canvas, active: false);
            Kit.Set(reward, "dailyRewardPopup", popup);
            Kit.Set(reward, "drPopupClose", Kit.Obj("Close", popup));
            // Three texts per array, indexed 0 to 2.
            foreach (string texts in new[] { "dayTexts", "coinRewardTexts", "diamondRewardTexts" })
                Kit.Set(reward, texts, new[] { Kit.Text(texts + "0", popup.transform), Kit.Text(texts + "1", popup.transform), Kit.Text(texts + "2", popup.transform) });
            Kit.Set(reward, "coinPrefab", UIPrefab("Coin"));
            Kit.Set(reward, "diamondPrefab", UIPrefab("Diamond"));
            foreach (string place in new[] { "startPlace", "coinPlace", "diamondPlace" })
                Kit.Set(reward, place, Kit.UI<RectTransform>(place, canvas));

            PracticeBow();
            Kit.Obj("Decoration").AddComponent<AutoRotate>();
        }

        /// <summary>The purchase panel, as each scene that sells diamonds has it.</summary>
        public static GameObject IAPPanel(GameObject panel)
        {
            Kit.Add<IAPPanelScript>(panel);
            // Each pack gets a "Buy" button with an animated Icon child.
            foreach (string pack in new[] { "90", "500", "1200", "2500", "6500", "14000" })
            {
                GameObject button = Kit.Obj("Buy" + pack, panel);
                Kit.Obj("Icon", button).AddComponent<IAPButtonAnimation>();
            }
            return panel;
        }

        /// <summary>A coin or diamond that flies to its counter.</summary>
        public static GameObject UIPrefab(string name)
        {
            GameObject g = Kit.Prefab(name);
            g.AddComponent<RectTransform>();
            g.AddComponent<Image>();
            return g;
        }

        /// <summary>A bow prefab: its sprite and the child "Arrow" that marks where arrows load.</summary>
        public static GameObject BowPrefab(string name)
        {
            GameObject bow = Kit.Prefab(name);
            bow.AddComponent<SpriteRenderer>();
            // The loaded arrow is looked up by the child name "Arrow".
            Kit.Obj("Arrow", bow).AddComponent<SpriteRenderer>();
            return bow;
        }

        static void PracticeBow()
        {
            GameObject player = Kit.Obj("Player");
            ThrowArrow thrower = player.AddComponent<ThrowArrow>();
            Kit.Set(thrower, "playerHead", Kit.Obj("head", player));
            GameObject bow = Kit.Obj("bow", player);
            bow.AddComponent<SpriteRenderer>();
            Kit.Obj("Arrow", bow).AddComponent<SpriteRenderer>();
            bow.transform.position = new Vector3(-5f, -1f, 0f);
            Kit.Set(thrower, "playerBow", bow);
            Kit.Set(thrower, "playerBowPrefabs", new[] { BowPrefab("bowStage1"), BowPrefab("bowStage2"), BowPrefab("bowStage3"), BowPrefab("bowStage4") });
            GameObject[] arrows = new GameObject[Kit.Count<ArrowType>()];
            for (int i = 0; i < arrows.Length; i++)
            {
                // Prefab names are the ArrowType member names, in enum order, so index i holds
                // (ArrowType)i.
                arrows[i] = Kit.Prefab(((ArrowType)i).ToString());
                arrows[i].AddComponent<SpriteRenderer>();
                Rigidbody2D body = arrows[i].AddComponent<Rigidbody2D>();
                body.isKinematic = true;
                // Uses the same mass as the match's arrows, so practice throws fly the same way.
                body.mass = SingleMainScene.ArrowMass;
                arrows[i].AddComponent<AudioSource>();
                arrows[i].AddComponent<ArrowRotationMM>();
            }
            Kit.Set(thrower, "arrowPrefabs", arrows);
            int bows = Kit.Count<BowType>();
            foreach (string sprites in new[] { "arrowUpSprites", "arrowRightSprites", "bow1Sprites", "bow2Sprites", "bow3Sprites", "bow4Sprites" })
                Kit.Set(thrower, sprites, Kit.Sprites(sprites, bows));
        }
    }
}
