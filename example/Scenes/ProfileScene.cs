using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>The Profile scene: the statistics, the sound toggles, the worn gear and six tabs whose
    /// children are the items in enum order.</summary>
    public static class ProfileScene
    {
        public static void Build()
        {
            Transform canvas = Kit.CameraAndCanvas().transform;
            UIProfile profile = Kit.UI<UIProfile>("Profile", canvas);
            Kit.Set(profile, "buttonImages", ShopScene.Kinds.Select(k => Kit.UI<Image>("Tab" + k.Name.Replace("Type", ""), canvas)).ToArray());
            Kit.Set(profile, "normalSprites", Kit.Sprites("normal", ShopScene.Kinds.Length));
            Kit.Set(profile, "pressedSprites", Kit.Sprites("pressed", ShopScene.Kinds.Length));
            Kit.Set(profile, "containers", ShopScene.Kinds.Select(k => Container(k, canvas)).ToArray());
            int bows = Kit.Count<BowType>();
            foreach (string sprites in new[] { "arrowSprites", "bowSprites", "sadakSprites" })
                Kit.Set(profile, sprites, Kit.Sprites(sprites.Replace("Sprites", ""), bows));
            Kit.Set(profile, "helmetSprites", Kit.Sprites("helmet", Kit.Count<HelmetType>()));
            Kit.Set(profile, "armorSprites", Kit.Sprites("armor", Kit.Count<ArmorType>()));
            Kit.Set(profile, "shieldSprites", Kit.Sprites("shield", Kit.Count<ShieldType>()));
            Kit.Fill(profile);
            // The arrow's effects show only for the arrows that have them.
            Kit.Get<GameObject>(profile, "arrowFireAnim").SetActive(false);
            Kit.Get<GameObject>(profile, "arrowStrongAnim").SetActive(false);
        }

        /// <summary>A tab's items, hidden until the tab is chosen: one button a value, in enum order.</summary>
        static GameObject Container(Type kind, Transform canvas)
        {
            GameObject container = Kit.Obj(kind.Name.Replace("Type", "s"), canvas, active: false);
            foreach (string item in Enum.GetNames(kind))
                Kit.UI<Button>(item, container.transform).gameObject.AddComponent<Image>();
            return container;
        }
    }
}
