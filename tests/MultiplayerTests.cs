using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MultiplayerTests : TestHost
{
    static MultiGameContPhoton Game => MultiGameContPhoton.instance;
    static GameObject Enemy => Kit.Get<GameObject>(Game, "enemy");
    static GameObject Player => Kit.Get<GameObject>(Game, "player");
    static string Active => SceneManager.GetActiveScene().name;
    static string Text(string field) => Kit.Get<Text>(Game, field).text;
    static float Health(string side) => Kit.Get<Slider>(Game, side + "HealthSlider").value;

    /// <summary>From the lobby to a bot match whose countdown is over and whose bot stands.</summary>
    static void BotMatch(int seed)
    {
        Random.InitState(seed);
        Boot("Lobby");
        Engine.Run(5.7f);
    }

    /// <summary>Waits for the next arrow, drags it up and to the right, and gives the thrown arrow.</summary>
    static GameObject Shoot()
    {
        Engine.Run(1.1f);
        Do("drag -2 0 -3.5 -0.5");
        return Object.FindObjectsOfType(typeof(ArrowMovementPhoton)).Cast<ArrowMovementPhoton>().Last(a => a.isThrown).gameObject;
    }

    static void Hit(GameObject arrow, GameObject target, string part) => Do("trigger " + arrow.name + " " + target.name + "/" + part);

    [Fact]
    public void MultiplayerFromMainMenuStartsABotMatchWhenNobodyJoins()
    {
        Random.InitState(1);
        Boot("MainMenu");
        Do("click IUMainMenu.ButtonMultiGame");
        Engine.Run(1f);
        Assert.Equal("Lobby", Active);
        Engine.Run(1.3f);

        InventoryController inventory = InventoryController.instance;
        Assert.Equal("MultiMain", Active);
        Assert.True(inventory.MultiPlayWithBot);
        Assert.True(PhotonNetwork.offlineMode && PhotonNetwork.inRoom);
        Assert.DoesNotContain(inventory.MultiEnemyName, inventory.MultiAvailableBotNames);
        int[] counts = { Kit.Count<BowType>(), Kit.Count<HelmetType>(), Kit.Count<ArmorType>(), Kit.Count<ArrowType>(), Kit.Count<ShieldType>() };
        Assert.All(inventory.MultiBotItems.Zip(counts), p => Assert.InRange(p.First, 0, p.Second - 1));
    }
}
