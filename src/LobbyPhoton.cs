using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

/// <summary>
/// The Lobby scene: waits for the player's name and Play, then connects to Photon, joins a random
/// room or creates one and waits a short while for a second player. With one the match is played
/// online; with none, against the bot in an offline room.
/// </summary>
public class LobbyPhoton : SingletonBehaviourPhoton<LobbyPhoton> {

    /// <summary>
    /// Seconds a created room waits for a second player before the bot is played.
    /// </summary>
    [SerializeField] private float opponentWaitTime = 2f;
    [SerializeField] private InputField nameInputField;

    void Start() {
        // A bot match leaves offline mode on, and a match left during its countdown leaves the
        // message queue, which brings the callbacks below, stopped.
        PhotonNetwork.offlineMode = false;
        PhotonNetwork.isMessageQueueRunning = true;
        nameInputField.text = EncryptedPlayerPrefs.GetString("MultiPlayerName", string.Empty);
    }

    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            ButtonBack();
        }
    }

    /// <summary>
    /// Keeps the name the match shows and sends, then searches. After an online match the client is
    /// still connected, so it joins at once.
    /// </summary>
    public void ButtonPlay() {
        EncryptedPlayerPrefs.SetString("MultiPlayerName", nameInputField.text);
        if (PhotonNetwork.connected) {
            PhotonNetwork.JoinRandomRoom();
        } else {
            PhotonNetwork.ConnectUsingSettings("1.0");
        }
    }

    public void ButtonBack() {
        StopAllCoroutines();
        PhotonNetwork.Disconnect();
        SceneManager.LoadScene("MainMenu");
    }

    void OnConnectedToMaster() {
        PhotonNetwork.JoinRandomRoom();
    }

    void OnPhotonRandomJoinFailed() {
        PhotonNetwork.CreateRoom(null, new RoomOptions { MaxPlayers = 2 });
    }

    void OnJoinedRoom() {
        if (PhotonNetwork.offlineMode) {
            LoadMatch(true);
        } else {
            StartCoroutine(_WaitForOpponent());
        }
    }

    IEnumerator _WaitForOpponent() {
        float waitStart = Time.time;
        while (PhotonNetwork.room.PlayerCount < 2 && Time.time - waitStart < opponentWaitTime) {
            yield return new WaitForSeconds(0.2f);
        }
        if (PhotonNetwork.room.PlayerCount >= 2) {
            LoadMatch(false);
        } else {
            PlayWithBot();
        }
    }

    /// <summary>
    /// The bot takes a name not used since the pool was last filled, and random gear in the order
    /// MultiGameContPhoton reads it: bow, helmet, armor, arrow, shield.
    /// </summary>
    private void PlayWithBot() {
        InventoryController inventory = SingletonBehaviour<InventoryController>.instance;
        if (inventory.MultiAvailableBotNames.Count == 0) {
            inventory.InitializeMultiAvailableBotNames();
        }
        int n = Random.Range(0, inventory.MultiAvailableBotNames.Count);
        inventory.MultiEnemyName = inventory.MultiAvailableBotNames[n];
        inventory.MultiAvailableBotNames.RemoveAt(n);
        inventory.MultiBotItems = new int[] {
            Random.Range(0, System.Enum.GetValues(typeof(BowType)).Length),
            Random.Range(0, System.Enum.GetValues(typeof(HelmetType)).Length),
            Random.Range(0, System.Enum.GetValues(typeof(ArmorType)).Length),
            Random.Range(0, System.Enum.GetValues(typeof(ArrowType)).Length),
            Random.Range(0, System.Enum.GetValues(typeof(ShieldType)).Length)
        };
        PhotonNetwork.Disconnect();
        PhotonNetwork.offlineMode = true;
        PhotonNetwork.CreateRoom("Bot");
    }

    /// <summary>
    /// Network messages stay paused while MultiMain loads; its Start turns them back on after the
    /// countdown.
    /// </summary>
    private void LoadMatch(bool withBot) {
        SingletonBehaviour<InventoryController>.instance.MultiPlayWithBot = withBot;
        PhotonNetwork.isMessageQueueRunning = false;
        SceneManager.LoadScene("MultiMain");
    }
}
