using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>The Shop scene: the six category tabs with a buy button, try button and tick for
    /// each item on sale, the Chukonu label, the diamonds-for-coins popup and the purchase panel.</summary>
    public static class ShopScene
    {
        /// <summary>The item kinds in tab order (0 characters ... 5 shields), as the shop, Training
        /// and Profile number their tabs.</summary>
        public static readonly Type[] Kinds = { typeof(CharacterType), typeof(BowType), typeof(HelmetType), typeof(ArmorType), typeof(ArrowType), typeof(ShieldType) };

        public static void Build()
        {
            Transform canvas = Kit.CameraAndCanvas().transform;
            UIShop shop = Kit.UI<UIShop>("Shop", canvas);
            Kit.Set(shop, "coinsText", Kit.Text("CoinsText", canvas, "CoinsText"));
            Kit.Set(shop, "diamondsText", Kit.Text("DiamondsText", canvas, "DiamondsText"));
            Sprite[] passive = Kit.Sprites("tabPassive", Kinds.Length), active = Kit.Sprites("tabActive", Kinds.Length);
            Image[] tabs = new Image[Kinds.Length];
            GameObject[] containers = new GameObject[Kinds.Length];
            for (int c = 0; c < Kinds.Length; c++)
            {
                // The category as UIShop's field names spell it: buyBowButtons, tryBowButtons, bowTicks.
                string name = Kinds[c].Name.Replace("Type", "");
                tabs[c] = Kit.UI<Image>("Tab" + name, canvas);
                tabs[c].sprite = c == 0 ? active[c] : passive[c];
                containers[c] = Kit.Obj(name + "s", canvas, active: c == 0);
                // No slot for Standard nor for a themed character's own gear, which comes with the character.
                string[] items = Enum.GetNames(Kinds[c]).Skip(1).Where(n => c == 0 || !Enum.IsDefined(typeof(CharacterType), n)).ToArray();
                Button[] buy = new Button[items.Length];
                GameObject[] tries = new GameObject[items.Length], ticks = new GameObject[items.Length];
                for (int i = 0; i < items.Length; i++)
                {
                    Transform slot = Kit.Obj(items[i], containers[c]).transform;
                    buy[i] = Kit.UI<Button>("Buy", slot);
                    buy[i].gameObject.AddComponent<Text>().text = "Buy";
                    tries[i] = Label("Try", slot, "Try");
                    ticks[i] = Label("Tick", slot, "Owned");
                    ticks[i].SetActive(false);
                }
                Kit.Set(shop, "buy" + (name == "Arrow" ? "ArrowPower" : name) + "Buttons", buy);
                Kit.Set(shop, "try" + name + "Buttons", tries);
                Kit.Set(shop, name.ToLowerInvariant() + "Ticks", ticks);
            }
            Kit.Set(shop, "buttonSRs", tabs);
            Kit.Set(shop, "buttonSpritesPassive", passive);
            Kit.Set(shop, "buttonSpritesActive", active);
            Kit.Set(shop, "containers", containers);
            Kit.Set(shop, "chukonuText", Kit.Text("ChukonuText", containers[1].transform.Find("Chukonu")));
            GameObject popup = Kit.Obj("Diamonds4CoinsPopup", canvas, active: false);
            Kit.Text("Text", Kit.UI<Button>("Button", popup.transform).transform);
            Kit.Set(shop, "diamonds4CoinsPopup", popup);
            Kit.Set(shop, "iAPPanel", MainMenuScene.IAPPanel(Kit.Obj("IAPPanel", canvas, active: false)));
        }

        static GameObject Label(string name, Transform parent, string text)
        {
            Text label = Kit.Text(name, parent);
            label.text = text;
            return label.gameObject;
        }
    }
}
