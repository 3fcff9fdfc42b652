using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>The campaign map: pages of towns (five a page), a fog with its unlock board over
    /// each later page, the towns' coin timers, the popups and the purchase panel.</summary>
    public static class CampaignMapScene
    {
        /// <summary>
        /// Towns fill pages 0 to 5, five each: (30 - 1) / 5 = 5. Fog f covers page f, so page 6 has
        /// a fog but no towns.
        /// </summary>
        public const int Fogs = 6, Towns = 30;

        public static void Build()
        {
            Transform canvas = Kit.CameraAndCanvas().transform;
            UICampaignMap map = Kit.UI<UICampaignMap>("Map", canvas);
            Kit.Set(map, "coinText", Kit.Text("CoinsText", canvas, "CoinsText"));
            Kit.Set(map, "diamondsText", Kit.Text("DiamondsText", canvas, "DiamondsText"));
            RectTransform content = Kit.Obj("Content", canvas).AddComponent<RectTransform>();
            Kit.Set(map, "contentRT", content);
            GameObject[] pages = new GameObject[Fogs + 1], fogs = new GameObject[Fogs], boards = new GameObject[Fogs];
            for (int p = 0; p <= Fogs; p++)
            {
                // Only the first page starts active.
                pages[p] = Kit.Obj("Page" + p, content, active: p == 0);
                // Pages sit 1920 apart. For example, page 3 is at x = 5760.
                pages[p].AddComponent<RectTransform>().localPosition = new Vector3(1920f * p, 0f, 0f);
            }
            for (int i = 1; i <= Towns; i++) Town(i, pages[(i - 1) / 5].transform);
            for (int f = 1; f <= Fogs; f++)
            {
                // The fogs are children of Content, not of the pages, so a fog's active state does
                // not follow its page. Each fog is placed over the page with the same number.
                fogs[f - 1] = Kit.UI<Image>("Fog" + f, content).gameObject;
                fogs[f - 1].transform.localPosition = pages[f].transform.localPosition;
                boards[f - 1] = Kit.Obj("FogUnlockBoard" + f, fogs[f - 1], active: false);
                FogUnlockTimer timer = Kit.Text("FogTimer" + f, boards[f - 1].transform).gameObject.AddComponent<FogUnlockTimer>();
                // Fog numbers are 1-based, matching the object names.
                Kit.Set(timer, "fogNo", f);
                Kit.Set(timer, "exploreButtonObject", Kit.UI<Button>("ExploreButton", boards[f - 1].transform).gameObject);
                Kit.Set(timer, "instantExploreButtonObject", Kit.UI<Button>("InstantExploreButton", boards[f - 1].transform, active: false).gameObject);
            }
            Kit.Set(map, "pages", pages);
            Kit.Set(map, "fogs", fogs);
            Kit.Set(map, "fogUnlockBoards", boards);

            GameObject fight = Kit.Obj("FightAgainPopup", canvas, active: false);
            Kit.Set(map, "fightAgainPopup", fight);
            Kit.Set(map, "autoCollectButton", Kit.UI<Button>("AutoCollectButton", fight.transform).gameObject);
            Kit.Set(map, "autoCollectTick", Kit.UI<Image>("AutoCollectTick", fight.transform).gameObject);
            GameObject explore = Kit.Obj("InstantExplorePopup", canvas, active: false);
            Kit.Text("Text", explore.transform);
            Kit.Text("Text", Kit.UI<Button>("Button", explore.transform).transform);
            Kit.Set(map, "instantExplorePopup", explore);
            GameObject collected = Kit.Obj("AutoColCoinsPopup", canvas, active: false);
            Kit.Set(map, "autoColCoinsPopup", collected);
            Kit.Set(map, "autoColCoinsPopupText", Kit.Text("Text", collected.transform));
            Kit.Set(map, "iAPPanel", MainMenuScene.IAPPanel(Kit.Obj("IAPPanel", canvas, active: false)));
            Kit.Set(map, "coinPrefab", MainMenuScene.UIPrefab("Coin"));
            Kit.Set(map, "diamondPrefab", MainMenuScene.UIPrefab("Diamond"));
            Kit.Fill(map);
        }

        /// <summary>Town-i with its button and the children UICampaignMap looks up; the coin popup,
        /// the timer's slider, the next-town marker and the magnet start hidden.</summary>
        static void Town(int i, Transform page)
        {
            Transform town = Kit.UI<Button>("Town-" + i, page, "Town").transform;
            // The five columns on a page sit at x = -640, -320, 0, 320 and 640.
            town.localPosition = new Vector3(320f * ((i - 1) % 5) - 640f, 0f, 0f);
            Kit.UI<Image>("FireUIAnim" + i, town);
            // The hidden coin popup holds the Text that the town's timer writes to.
            Text coins = Kit.Text("Text", Kit.UI<Image>("Coin" + i, town, active: false).transform);
            Slider slider = Kit.UI<Slider>("Slider" + i, town, active: false);
            slider.maxValue = 100f;
            RewardTimer timer = Kit.Text("Timer" + i, slider.transform).gameObject.AddComponent<RewardTimer>();
            Kit.Set(timer, "townNo", i);
            Kit.Set(timer, "townCoinText", coins);
            Kit.Set(timer, "slider", slider);
            Kit.UI<NextTownImageAnim>("NextTownImage" + i, town, active: false);
            Kit.UI<Image>("MagnetImage" + i, town, active: false);
        }
    }
}
