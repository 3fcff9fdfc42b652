/*
 * Runs one networked archery duel on Photon against a remote player or, in bot mode, a local bot.
 * Start plays a 3-2-1 countdown, then creates a networked MultiSerializerScript that carries item
 * lists, positions, kills and rematch answers, which come back in through this class's public
 * methods. Hits lower the two health fields, and a death starts a two-second ragdoll coroutine
 * that scores the kill and rebuilds that fighter or ends the match. The flags isGameOver,
 * isGamePaused, isPlayerDying and isEnemyDying are shared by Update, FixedUpdate and the
 * coroutines, and they gate what each may do.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.Purchasing;

/// <summary>
/// Holds both fighters' scene objects and the per-type sprite tables. Each sprite array is indexed
/// by an item enum cast to int, so its order must match that enum.
/// </summary>
public class MultiGameContPhoton : SingletonBehaviour<MultiGameContPhoton> {

    [SerializeField] private GameObject sureLeaveScreen;
    [SerializeField] private GameObject botContPrefab;
    [SerializeField] private Text countDownText;
    [SerializeField] private Text playerNameText;
    [SerializeField] private Text enemyNameText;
    [SerializeField] private GameObject playerPrefab;
    [SerializeField] private GameObject enemyPrefab;
    /// <summary>
    /// Indexes 0 to 3 are the four pull stages used by BowPull1 to BowPull4, and index 4 is the
    /// shield pose; the enemy array is laid out the same way.
    /// </summary>
    [SerializeField] private GameObject[] playerBowPrefabs;
    [SerializeField] private GameObject[] enemyBowPrefabs;
    /// <summary>
    /// Live scene references. The death coroutines destroy player and enemy and store fresh prefab
    /// instances here, and the BowPull methods replace the bow objects, so other code must re-read
    /// these fields rather than keep its own copies.
    /// </summary>
    [SerializeField] private GameObject player;
    [SerializeField] private GameObject enemy;
    [SerializeField] private GameObject playerBow;
    [SerializeField] private GameObject enemyBow;
    [SerializeField] private GameObject playerHead;
    [SerializeField] private GameObject enemyHead;
    /// <summary>
    /// Indexed by ArrowType. SetCurrentItems picks the local arrowPrefab from it, and its length
    /// bounds the enemy arrow type in EnemyCurrentItemsListReceived.
    /// </summary>
    [SerializeField] private GameObject[] arrowPrefabs;
    [SerializeField] private GameObject playerStartArrow;
    [SerializeField] private Slider playerHealthSlider;
    [SerializeField] private Slider enemyHealthSlider;
    [SerializeField] private Text playerScoreText;
    [SerializeField] private Text enemyScoreText;
    [SerializeField] private GameObject gameOverScreen;
    [SerializeField] private Text gameOverText;
    [SerializeField] private Text coinEarnedText;
    [SerializeField] private GameObject tickImage;
    [SerializeField] private GameObject rematchScreen;
    [SerializeField] private Text rematchText;
    [SerializeField] private Sprite[] shieldSprites;
    [SerializeField] private Sprite[] shieldImageNormalSprites;
    [SerializeField] private Sprite[] shieldImagePressedSprites;
    [SerializeField] private Sprite[] sadakSprites;
    [SerializeField] private Sprite[] enemySadakSprites;
    [SerializeField] private Sprite[] helmetSprites;
    [SerializeField] private Sprite[] enemyHelmetSprites;
    [SerializeField] private Sprite[] armorSprites;
    [SerializeField] private Sprite[] enemyArmorSprites;
    [SerializeField] private Sprite[] arrowUpSprites;
    [SerializeField] private Sprite[] arrowDownSprites;
    [SerializeField] private Sprite[] arrowRightSprites;
    [SerializeField] private Sprite[] bow1Sprites;
    [SerializeField] private Sprite[] enemyBow1Sprites;
    [SerializeField] private Sprite[] bow2Sprites;
    [SerializeField] private Sprite[] enemyBow2Sprites;
    [SerializeField] private Sprite[] bow3Sprites;
    [SerializeField] private Sprite[] enemyBow3Sprites;
    [SerializeField] private Sprite[] bow4Sprites;
    [SerializeField] private Sprite[] enemyBow4Sprites;

    public GameObject PlayerHead => playerHead;
    public GameObject ArrowPrefab => arrowPrefab;
    public Vector3 PlayerPos => playerPos;
    public float ArrowStartAnimTime => arrowStartAnimTime;
    public bool IsGameOver => isGameOver;
    public bool IsGamePaused => isGamePaused;
    public byte BowState => bowState;
    public GameObject PlayerBow => playerBow;
    public GameObject EnemyBow => enemyBow;
    public GameObject EnemyHead => enemyHead;
    public Sprite[] ArrowRightSprites => arrowRightSprites;
    public BowType EnemyBowType => enemyBowType;
    public ArrowType EnemyArrowType => enemyArrowType;

    /// <summary>
    /// Set in SetCurrentItems. Its name is what PhotonNetwork.Instantiate uses to spawn each arrow.
    /// </summary>
    private GameObject arrowPrefab;
    private Sprite emptyBow;
    /// <summary>
    /// Bow sprites for the current bow type at pull stages 1 to 4. SetCurrentItems and
    /// SetCurrentItemsEnemy cache them so the BowPull methods can swap sprites without reading the
    /// inventory again.
    /// </summary>
    private Sprite bow1, bow2, bow3, bow4;
    private Sprite enemyBow1, enemyBow2, enemyBow3, enemyBow4;
    /// <summary>
    /// Seconds for which _SadakAnimation hides the right arm and the nocked arrow.
    /// </summary>
    private float arrowStartAnimTime = 1;
    /// <summary>
    /// Every networked arrow this client spawned in the current round. The death coroutines destroy
    /// the ones still kinematic and then start a new list.
    /// </summary>
    private List<GameObject> playerArrows;
    /// <summary>
    /// Respawn points. After a death, the player and enemy prefabs are instantiated again at these
    /// positions.
    /// </summary>
    private Vector3 playerPos, enemyPos;
    private GameObject activeArrow;
    private int playerHealth, enemyHealth;
    private int playerScore, enemyScore;
    /// <summary>
    /// Kills needed to end the match. A score that reaches this value sets isGameOver.
    /// </summary>
    private int rounds = 10;
    /// <summary>
    /// The part hit most recently on each side. The death coroutines give it an extra push of 800,
    /// or push the torso when it is null.
    /// </summary>
    private Rigidbody2D lastShotEnemyPart, lastShotPlayerPart;
    /// <summary>
    /// Holds 1 to 4 for the pull stage set by BowPull1 to BowPull4 and 5 for the shield pose. It
    /// stays 0 until the first pull.
    /// </summary>
    private byte bowState;
    /// <summary>
    /// isGameOver stops Update and FixedUpdate for the rest of the scene. isGamePaused stops them
    /// only while a death animation runs, and StartNewRound clears it.
    /// </summary>
    private bool isGameOver, isGamePaused;
    /// <summary>
    /// These make each death coroutine start only once per death. They also tell the other side's
    /// coroutine not to reposition while this one is still running.
    /// </summary>
    private bool isPlayerDying, isEnemyDying;
    /// <summary>
    /// Counts physics steps for the enemy re-sync poll in FixedUpdate.
    /// </summary>
    private int fixedCounter;
    private MultiSerializerScript ms;
    private float playTimeStart;
    /// <summary>
    /// Set by ReceivedRematchRPC and polled by _WaitForRematch.
    /// </summary>
    private bool rematchRPCreceived, rematchAcceptedByEnemy;
    private Sprite shieldImageNormalSprite;
    private Sprite shieldImagePressedSprite;
    private CircleCollider2D shieldCollider;
    private int shieldUse = 1;
    private CircleCollider2D enemyShieldCollider;
    private BowType enemyBowType;
    private HelmetType enemyHelmetType;
    private ArmorType enemyArmorType;
    private ArrowType enemyArrowType;
    private ShieldType enemyShieldType;
    private float enemyShieldProtectionTime;
    /// <summary>
    /// Name of the last arrow that hit the enemy (lastArrowName) or the player
    /// (lastEnemyArrowName). A repeated name is ignored, so one arrow touching twice counts as one
    /// hit.
    /// </summary>
    private string lastArrowName, lastEnemyArrowName;
    /// <summary>
    /// Draw-effect object created by _SadakAnimation. It is also destroyed early by StartNewRound
    /// and _KillPlayerAnim.
    /// </summary>
    private GameObject pstart;

    /// <summary>
    /// Start runs as a coroutine. Values that need no network are set first, then it waits out the
    /// countdown before resuming the Photon message queue and creating the serializer. The
    /// serializer must exist before SetRandomPosition runs, because that method sends the position
    /// through it.
    /// </summary>
    IEnumerator Start() {
        playerHealth = 100;
        enemyHealth = 100;
        // In bot mode the bot controller object is spawned locally and stands in for the second
        // player.
        if (SingletonBehaviour<InventoryController>.instance.MultiPlayWithBot)
            Instantiate(botContPrefab);

        playTimeStart = Time.time;
        // The display name is read from encrypted prefs, and an empty string is shown if none was
        // saved.
        string mpName = EncryptedPlayerPrefs.GetString("MultiPlayerName", string.Empty);
        playerNameText.text = mpName;

        SetCurrentItems();

        // The countdown shows three one-second steps, and this three-second wait matches them.
        StartCoroutine(_Anim321());
        yield return new WaitForSeconds(3);
        // Incoming messages are dispatched only from this point on. _WaitForRematch switches the
        // queue off before it reloads this scene, so this line turns it back on.
        PhotonNetwork.isMessageQueueRunning = true;
        ms = PhotonNetwork.Instantiate("MultiSerializer", Vector3.zero, Quaternion.identity, 0)
                          .GetComponent<MultiSerializerScript>();
        // Enum values in the fixed order bow, helmet, armor, arrow, shield.
        // EnemyCurrentItemsListReceived reads a received list by this same index order.
        int[] items = new int[] {
            (int)SingletonBehaviour<InventoryController>.instance.CurrentBow,
            (int)SingletonBehaviour<InventoryController>.instance.CurrentHelmet,
            (int)SingletonBehaviour<InventoryController>.instance.CurrentArmor,
            (int)SingletonBehaviour<InventoryController>.instance.CurrentArrow,
            (int)SingletonBehaviour<InventoryController>.instance.CurrentShield
        };
        ms.SendCurrentItemsRPC(items);

        // Picks this player's spawn point and sends it. playerPos is read again just below, so
        // respawns reuse the same point.
        SetRandomPosition();

        playerPos = player.transform.position;
        enemyPos = enemy.transform.position;
        playerArrows = new List<GameObject>();
        // Spawns the first nocked arrow. Later arrows come from Update once the current one is
        // thrown.
        InstantiatePlayerArrow();
        playerScore = 0;
        playerScoreText.text = "" + playerScore;
        enemyScore = 0;
        enemyScoreText.text = "" + enemyScore;

        // PUN keeps the connection alive for 5 seconds while the app is in the background.
        PhotonNetwork.BackgroundTimeout = 5;
    }

    void Update() {
        // The sliders refresh every frame, even during pauses, so burn damage stays visible.
        playerHealthSlider.value = playerHealth;
        enemyHealthSlider.value = enemyHealth;
        // Catches enemy deaths that no hit method handled, such as health drained to zero by
        // _FlamedArrowShotEnemy. The isEnemyDying check keeps the sequence from starting twice.
        if (!isEnemyDying && enemyHealth <= 0) {
            StartCoroutine(_KillEnemyAnim());
        }
        if (isGameOver || isGamePaused)
            return;
        if (Input.GetKeyDown(KeyCode.Escape)) {
            ButtonHome();
        }

        // Outside bot mode, fewer than two players in the room ends the match. _EnemyLeftRoom sets
        // isGameOver before its first yield, so the early return above keeps it from starting
        // again on the next frame.
        if (!SingletonBehaviour<InventoryController>.instance.MultiPlayWithBot
            && PhotonNetwork.room.PlayerCount < 2) {
            StartCoroutine(_EnemyLeftRoom());
        }

        // Once the nocked arrow is flagged as thrown, a new arrow is spawned and becomes
        // activeArrow, and the thrown one keeps flying on its own.
        if (!isGameOver && activeArrow != null
            && activeArrow.GetComponent<ArrowMovementPhoton>().isThrown) {
            InstantiatePlayerArrow();
        }
    }

    /// <summary>
    /// Every tenth physics step, while the enemy object is inactive (after Start or a respawn) and
    /// both players are in the room, this asks again for the enemy's position. The polling repeats
    /// until SetEnemyStartPosition activates the enemy.
    /// </summary>
    void FixedUpdate() {
        if (isGameOver || isGamePaused) {
            return;
        }
        fixedCounter++;
        if (fixedCounter % 10 == 0
            && !enemy.activeSelf
            && ms
            && PhotonNetwork.room.PlayerCount == 2) {

            // A bot sends no remote position, so the enemy is placed by mirroring its own current
            // position through SetEnemyStartPosition.
            if (SingletonBehaviour<InventoryController>.instance.MultiPlayWithBot) {
                SetEnemyStartPosition(enemy.transform.position);
            } else {
                // The serializer is destroyed and created again over the network before the
                // request goes out. The other client answers the request in PosAndNameReqReceived.
                PhotonNetwork.Destroy(ms.gameObject);
                ms = PhotonNetwork.Instantiate("MultiSerializer", Vector3.zero, Quaternion.identity, 0)
                                  .GetComponent<MultiSerializerScript>();
                ms.SendPosAndNameRequestRPC();
            }

            fixedCounter = 0;
        }
    }

    /// <summary>
    /// Sending the app to the background leaves the room and forfeits the match.
    /// </summary>
    void OnApplicationPause(bool pause) {
        if (pause) {
            StartCoroutine(_LeaveRoom());
        }
    }

    /// <summary>
    /// Dresses the local player from the inventory by indexing each sprite array with the enum
    /// value cast to int. It runs at start and after every player respawn, because a new prefab
    /// instance starts with default sprites.
    /// </summary>
    private void SetCurrentItems() {
        arrowPrefab =
            arrowPrefabs[(int)SingletonBehaviour<InventoryController>.instance.CurrentArrow];

        playerHead.transform.Find("helmet")
            .GetComponent<SpriteRenderer>().sprite =
            helmetSprites[(int)SingletonBehaviour<InventoryController>.instance.CurrentHelmet];

        player.transform.Find("body1")
            .GetComponent<SpriteRenderer>().sprite =
            armorSprites[(int)SingletonBehaviour<InventoryController>.instance.CurrentArmor];

        BowType bowType = SingletonBehaviour<InventoryController>.instance.CurrentBow;
        // An expired Chukonu is handed back and the inventory's replacement bow is read again, so
        // the sprites below never show the lapsed bow.
        if (bowType == BowType.Chukonu
            && SingletonBehaviour<InventoryController>.instance.GetChukonuRemainingTime() < 0) {
            SingletonBehaviour<InventoryController>.instance.BowReturn(BowType.Chukonu);
            bowType = SingletonBehaviour<InventoryController>.instance.CurrentBow;
        }
        playerBow.GetComponent<SpriteRenderer>().sprite = bow1Sprites[(int)bowType];

        playerBow.transform.Find("Arrow").GetComponent<SpriteRenderer>().sprite =
            arrowUpSprites[(int)bowType];

        player.transform.Find("body1").Find("sadak")
            .GetComponent<SpriteRenderer>().sprite =
            sadakSprites[(int)bowType];

        // At most one effect child is switched on, and other arrow types switch on neither.
        if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Flamed) {
            playerBow.transform.Find("Arrow").Find("fireAnim").gameObject.SetActive(true);
        }
        else if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Strong) {
            playerBow.transform.Find("Arrow").Find("strongAnim").gameObject.SetActive(true);
        }

        // Caches the four pull-stage sprites of this bow type for BowPull1 to BowPull4.
        emptyBow = bow1Sprites[(int)bowType];
        bow1 = bow1Sprites[(int)bowType];
        bow2 = bow2Sprites[(int)bowType];
        bow3 = bow3Sprites[(int)bowType];
        bow4 = bow4Sprites[(int)bowType];
    }

    /// <summary>
    /// Applies the five item indices the opponent sent. Each of the first four is taken only when
    /// it indexes every array that will use it, so a negative or too-large value keeps the previous
    /// type, and a null or wrong-length list changes nothing. SetCurrentItemsEnemy runs in every
    /// case and repaints the enemy with whatever types are stored.
    /// </summary>
    public void EnemyCurrentItemsListReceived(int[] items) {
        if (items != null && items.Length == 5) {
            // The bow index is checked against all seven arrays indexed by enemy bow type. For
            // example, 3 is accepted only if every one of them has at least four entries.
            if (IsIndexInRange(items[0], enemyBow1Sprites, enemyBow2Sprites, enemyBow3Sprites,
                               enemyBow4Sprites, arrowDownSprites, enemySadakSprites, arrowRightSprites)) {
                enemyBowType = (BowType)items[0];
            }
            if (IsIndexInRange(items[1], enemyHelmetSprites)) {
                enemyHelmetType = (HelmetType)items[1];
            }
            if (IsIndexInRange(items[2], enemyArmorSprites)) {
                enemyArmorType = (ArmorType)items[2];
            }
            if (IsIndexInRange(items[3], arrowPrefabs)) {
                enemyArrowType = (ArrowType)items[3];
            }
            enemyShieldType = (ShieldType)items[4];
        }
        SetCurrentItemsEnemy();
    }

    /// <summary>
    /// Returns true only when index is within bounds of every array given. Any null array makes it
    /// false, and with no arrays it returns true.
    /// </summary>
    private static bool IsIndexInRange(int index, params System.Array[] arrays) {
        foreach (System.Array array in arrays) {
            if (array == null || index < 0 || index >= array.Length)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Repaints the enemy from the stored enemy types. It runs after the item list arrives and
    /// after each enemy respawn, because the new prefab instance has default sprites.
    /// </summary>
    public void SetCurrentItemsEnemy() {
        enemyBow1 = enemyBow1Sprites[(int)enemyBowType];
        enemyBow2 = enemyBow2Sprites[(int)enemyBowType];
        enemyBow3 = enemyBow3Sprites[(int)enemyBowType];
        enemyBow4 = enemyBow4Sprites[(int)enemyBowType];

        enemyBow.GetComponent<SpriteRenderer>().sprite = enemyBow1;
        enemyBow.transform.Find("arrow")
            .GetComponent<SpriteRenderer>().sprite =
            arrowDownSprites[(int)enemyBowType];

        enemy.transform.Find("body").Find("sadak")
            .GetComponent<SpriteRenderer>().sprite =
            enemySadakSprites[(int)enemyBowType];

        enemyHead.transform.Find("helmet")
            .GetComponent<SpriteRenderer>().sprite =
            enemyHelmetSprites[(int)enemyHelmetType];

        enemy.transform.Find("body")
            .GetComponent<SpriteRenderer>().sprite =
            enemyArmorSprites[(int)enemyArmorType];

        if (enemyArrowType == ArrowType.Flamed) {
            enemyBow.transform.Find("arrow").Find("fireAnim").gameObject.SetActive(true);
        }
        else if (enemyArrowType == ArrowType.Strong) {
            enemyBow.transform.Find("arrow").Find("strongAnim").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Answers the opponent's position request with the current position and the saved name. It
    /// does nothing during a pause or after game over, so a dying or respawning body is never
    /// reported.
    /// </summary>
    public void PosAndNameReqReceived() {
        if (isGameOver || isGamePaused)
            return;

        string mpName = EncryptedPlayerPrefs.GetString("MultiPlayerName", string.Empty);
        ms.SendPlayerPosAndNAmeRPC(player.transform.position, mpName);
    }

    /// <summary>
    /// Places the player at x between -6 and -3 and y between -3 and 1, stores that as the respawn
    /// point, and sends it with the saved name through the serializer.
    /// </summary>
    private void SetRandomPosition() {
        var x = UnityEngine.Random.Range(-6f, -3f);
        var y = UnityEngine.Random.Range(-3f, 1f);
        player.transform.position = new Vector3(x, y, 0);
        playerPos = player.transform.position;

        // The health slider is a UI element, so the point 0.1 units left of and 1.7 above the
        // player is converted to screen coordinates.
        Vector3 pp = Camera.main.WorldToScreenPoint(
                       new Vector3(player.transform.position.x - 0.1f,
                                   player.transform.position.y + 1.7f,
                                   player.transform.position.z));
        playerHealthSlider.transform.position = pp;

        var mpName = EncryptedPlayerPrefs.GetString("MultiPlayerName", string.Empty);
        ms.SendPlayerPosAndNAmeRPC(player.transform.position, mpName);
    }

    /// <summary>
    /// Mirrors the opponent's reported position across x = 0 with a 0.3 shift, because each client
    /// draws itself on the left. For example, a report of (-4.5, -1) puts the enemy at (4.8, -1).
    /// Activating the enemy ends the FixedUpdate poll.
    /// </summary>
    public void SetEnemyStartPosition(Vector3 pos) {
        enemy.transform.position = new Vector3(-pos.x + 0.3f, pos.y, pos.z);
        enemy.SetActive(true);
        enemyPos = enemy.transform.position;

        Vector3 ep = Camera.main.WorldToScreenPoint(
                       new Vector3(enemyPos.x + 0.1f,
                                   enemyPos.y + 1.7f,
                                   enemyPos.z));
        enemyHealthSlider.transform.position = ep;
        enemyHealthSlider.gameObject.SetActive(true);
    }

    public void SetEnemyName(string eName) {
        // The name is also stored in the inventory controller's MultiEnemyName.
        SingletonBehaviour<InventoryController>.instance.MultiEnemyName = eName;
        enemyNameText.text = eName;
    }

    /// <summary>
    /// Public entry to the player death sequence. The hit methods call it directly only in bot
    /// mode.
    /// </summary>
    public void PlayerKilled() {
        StartCoroutine(_KillPlayerAnim());
    }

    /// <summary>
    /// Copies only the z and w parts of q into the bow and drops x and y, so the bow turns only in
    /// the screen plane. The head gets z halved with w unchanged. The nocked arrow is then moved
    /// onto the bow's Arrow child, so activeArrow must exist when this is called.
    /// </summary>
    public void ChangeBowRotation(Quaternion q) {
        playerBow.transform.rotation = new Quaternion(0, 0, q.z, q.w);
        playerHead.transform.rotation = new Quaternion(0, 0, q.z / 2, q.w);
        activeArrow.transform.position = playerBow.transform.Find("Arrow").position;
    }

    /// <summary>
    /// Converts the synced angle from 0..360 to -180..180, then negates it because the enemy faces
    /// the other way. For example, 350 becomes -10, so the bow is set to 10 degrees and the head to
    /// 5.
    /// </summary>
    public void ChangeEnemyBowRotation(float syncRotation) {
        if (syncRotation > 180) {
            syncRotation -= 360;
        }
        enemyBow.transform.rotation = Quaternion.Euler(0f, 0f, -syncRotation);
        enemyHead.transform.rotation = Quaternion.Euler(0f, 0f, -syncRotation / 2);
    }

    /// <summary>
    /// Each new arrow replays the draw animation, is spawned over Photon at the bow's Arrow child,
    /// and takes the arrow sprite of the current bow type. It is added to playerArrows for cleanup
    /// on death. A flamed arrow's AudioSource is silenced when the saved SFX setting is 0.
    /// </summary>
    private void InstantiatePlayerArrow() {
        StartCoroutine(_SadakAnimation());
        activeArrow = PhotonNetwork.Instantiate(arrowPrefab.name, playerBow.transform.Find("Arrow").position, Quaternion.identity, 0);
        int bowInd = (int)SingletonBehaviour<InventoryController>.instance.CurrentBow;
        activeArrow.GetComponent<SpriteRenderer>().sprite = arrowRightSprites[bowInd];
        int sfx = EncryptedPlayerPrefs.GetInt("SFXOn", 1);
        if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Flamed
            && sfx == 0) {
            activeArrow.GetComponent<AudioSource>().volume = 0;
        }
        playerArrows.Add(activeArrow);
    }

    /// <summary>
    /// Hides the right arm, hand and nocked arrow while a local playerStartArrow effect plays for
    /// arrowStartAnimTime seconds, then shows them again. They stay hidden if the match ended in
    /// the meantime, or if the game is paused because the player is dying; the condition reduces to
    /// "not paused or not dying".
    /// </summary>
    IEnumerator _SadakAnimation() {
        // Stored in pstart so StartNewRound and _KillPlayerAnim can remove it before the wait
        // ends.
        pstart = Instantiate(playerStartArrow);
        playerBow.transform.Find("upperArmRight").gameObject.SetActive(false);
        playerBow.transform.Find("lowerArmRight").gameObject.SetActive(false);
        playerBow.transform.Find("handRight").gameObject.SetActive(false);
        playerBow.transform.Find("Arrow").gameObject.SetActive(false);
        yield return new WaitForSeconds(arrowStartAnimTime);
        Destroy(pstart);
        if (!isGameOver) {
            if (!isGamePaused || (isGamePaused && !isPlayerDying)) {
                playerBow.transform.Find("upperArmRight").gameObject.SetActive(true);
                playerBow.transform.Find("lowerArmRight").gameObject.SetActive(true);
                playerBow.transform.Find("handRight").gameObject.SetActive(true);
                playerBow.transform.Find("Arrow").gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Each player BowPull method follows one pattern. It destroys the current bow object,
    /// instantiates the prefab for that stage, parents it to the player at a fixed local offset,
    /// and applies that bow type's stage sprite, arrow sprite and arrow effect. Any reference to
    /// the old bow object is invalid afterwards.
    /// </summary>
    public void BowPull1() {
        Destroy(playerBow);
        playerBow = Instantiate(playerBowPrefabs[0]);
        playerBow.transform.SetParent(player.transform);
        playerBow.transform.localPosition = new Vector3(-0.23f, 0.45f, -1f);
        SingletonBehaviour<SoundController>.instance.PlayYayGerme1Sound(0f);
        playerBow.GetComponent<SpriteRenderer>().sprite = bow1;
        int bowInd = (int)SingletonBehaviour<InventoryController>.instance.CurrentBow;
        playerBow.transform.Find("Arrow").GetComponent<SpriteRenderer>().sprite = arrowUpSprites[bowInd];
        if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Flamed) {
            playerBow.transform.Find("Arrow").Find("fireAnim").gameObject.SetActive(true);
        }
        else if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Strong) {
            playerBow.transform.Find("Arrow").Find("strongAnim").gameObject.SetActive(true);
        }
        // Other scripts read this stage through BowState.
        bowState = 1;
    }

    /// <summary>
    /// Stage 2 uses prefab 1, the bow2 sprite and the second draw sound, otherwise the same steps
    /// as BowPull1.
    /// </summary>
    public void BowPull2() {
        Destroy(playerBow);
        playerBow = Instantiate(playerBowPrefabs[1]);
        playerBow.transform.SetParent(player.transform);
        playerBow.transform.localPosition = new Vector3(-0.23f, 0.45f, -1f);
        SingletonBehaviour<SoundController>.instance.PlayYayGerme2Sound(0f);
        playerBow.GetComponent<SpriteRenderer>().sprite = bow2;
        int bowInd = (int)SingletonBehaviour<InventoryController>.instance.CurrentBow;
        playerBow.transform.Find("Arrow").GetComponent<SpriteRenderer>().sprite = arrowUpSprites[bowInd];
        if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Flamed) {
            playerBow.transform.Find("Arrow").Find("fireAnim").gameObject.SetActive(true);
        }
        else if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Strong) {
            playerBow.transform.Find("Arrow").Find("strongAnim").gameObject.SetActive(true);
        }
        bowState = 2;
    }

    /// <summary>
    /// Stage 3 uses prefab 2, the bow3 sprite and the third draw sound.
    /// </summary>
    public void BowPull3() {
        Destroy(playerBow);
        playerBow = Instantiate(playerBowPrefabs[2]);
        playerBow.transform.SetParent(player.transform);
        playerBow.transform.localPosition = new Vector3(-0.23f, 0.45f, -1f);
        SingletonBehaviour<SoundController>.instance.PlayYayGerme3Sound(0f);
        playerBow.GetComponent<SpriteRenderer>().sprite = bow3;
        int bowInd = (int)SingletonBehaviour<InventoryController>.instance.CurrentBow;
        playerBow.transform.Find("Arrow").GetComponent<SpriteRenderer>().sprite = arrowUpSprites[bowInd];
        if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Flamed) {
            playerBow.transform.Find("Arrow").Find("fireAnim").gameObject.SetActive(true);
        }
        else if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Strong) {
            playerBow.transform.Find("Arrow").Find("strongAnim").gameObject.SetActive(true);
        }
        bowState = 3;
    }

    /// <summary>
    /// Stage 4 uses prefab 3, the bow4 sprite and the fourth draw sound.
    /// </summary>
    public void BowPull4() {
        Destroy(playerBow);
        playerBow = Instantiate(playerBowPrefabs[3]);
        playerBow.transform.SetParent(player.transform);
        playerBow.transform.localPosition = new Vector3(-0.23f, 0.45f, -1f);
        SingletonBehaviour<SoundController>.instance.PlayYayGerme4Sound(0f);
        playerBow.GetComponent<SpriteRenderer>().sprite = bow4;
        int bowInd = (int)SingletonBehaviour<InventoryController>.instance.CurrentBow;
        playerBow.transform.Find("Arrow").GetComponent<SpriteRenderer>().sprite = arrowUpSprites[bowInd];
        if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Flamed) {
            playerBow.transform.Find("Arrow").Find("fireAnim").gameObject.SetActive(true);
        }
        else if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Strong) {
            playerBow.transform.Find("Arrow").Find("strongAnim").gameObject.SetActive(true);
        }
        bowState = 4;
    }

    /// <summary>
    /// Shield pose uses prefab 4 with the stage-1 sprite and does no sound or arrow setup. bowState
    /// 5 marks it.
    /// </summary>
    public void BowPullShieldActive() {
        Destroy(playerBow);
        playerBow = Instantiate(playerBowPrefabs[4]);
        playerBow.transform.SetParent(player.transform);
        playerBow.transform.localPosition = new Vector3(-0.23f, 0.45f, -1f);
        playerBow.GetComponent<SpriteRenderer>().sprite = bow1;
        bowState = 5;
    }

    /// <summary>
    /// The enemy pull methods mirror the player ones, using the enemy's own offset, cached sprites
    /// and arrow type. They leave bowState alone, since it describes only the local bow.
    /// </summary>
    public void BowPullEnemy1() {
        Destroy(enemyBow);
        enemyBow = Instantiate(enemyBowPrefabs[0]);
        enemyBow.transform.SetParent(enemy.transform);
        enemyBow.transform.localPosition = new Vector3(0.014f, 0.466f, -1f);
        SingletonBehaviour<SoundController>.instance.PlayYayGerme1Sound(0f);
        enemyBow.GetComponent<SpriteRenderer>().sprite = enemyBow1;
        int bowInd = (int)enemyBowType;
        enemyBow.transform.Find("arrow").GetComponent<SpriteRenderer>().sprite = arrowDownSprites[bowInd];
        if (enemyArrowType == ArrowType.Flamed) {
            enemyBow.transform.Find("arrow").Find("fireAnim").gameObject.SetActive(true);
        }
        else if (enemyArrowType == ArrowType.Strong) {
            enemyBow.transform.Find("arrow").Find("strongAnim").gameObject.SetActive(true);
        }
    }

    public void BowPullEnemy2() {
        Destroy(enemyBow);
        enemyBow = Instantiate(enemyBowPrefabs[1]);
        enemyBow.transform.SetParent(enemy.transform);
        enemyBow.transform.localPosition = new Vector3(0.014f, 0.466f, -1f);
        SingletonBehaviour<SoundController>.instance.PlayYayGerme2Sound(0f);
        enemyBow.GetComponent<SpriteRenderer>().sprite = enemyBow2;
        int bowInd = (int)enemyBowType;
        enemyBow.transform.Find("arrow").GetComponent<SpriteRenderer>().sprite = arrowDownSprites[bowInd];
        if (enemyArrowType == ArrowType.Flamed) {
            enemyBow.transform.Find("arrow").Find("fireAnim").gameObject.SetActive(true);
        }
        else if (enemyArrowType == ArrowType.Strong) {
            enemyBow.transform.Find("arrow").Find("strongAnim").gameObject.SetActive(true);
        }
    }

    public void BowPullEnemy3() {
        Destroy(enemyBow);
        enemyBow = Instantiate(enemyBowPrefabs[2]);
        enemyBow.transform.SetParent(enemy.transform);
        enemyBow.transform.localPosition = new Vector3(0.014f, 0.466f, -1f);
        SingletonBehaviour<SoundController>.instance.PlayYayGerme3Sound(0f);
        enemyBow.GetComponent<SpriteRenderer>().sprite = enemyBow3;
        int bowInd = (int)enemyBowType;
        enemyBow.transform.Find("arrow").GetComponent<SpriteRenderer>().sprite = arrowDownSprites[bowInd];
        if (enemyArrowType == ArrowType.Flamed) {
            enemyBow.transform.Find("arrow").Find("fireAnim").gameObject.SetActive(true);
        }
        else if (enemyArrowType == ArrowType.Strong) {
            enemyBow.transform.Find("arrow").Find("strongAnim").gameObject.SetActive(true);
        }
    }

    public void BowPullEnemy4() {
        Destroy(enemyBow);
        enemyBow = Instantiate(enemyBowPrefabs[3]);
        enemyBow.transform.SetParent(enemy.transform);
        enemyBow.transform.localPosition = new Vector3(0.014f, 0.466f, -1f);
        SingletonBehaviour<SoundController>.instance.PlayYayGerme4Sound(0f);
        enemyBow.GetComponent<SpriteRenderer>().sprite = enemyBow4;
        int bowInd = (int)enemyBowType;
        enemyBow.transform.Find("arrow").GetComponent<SpriteRenderer>().sprite = arrowDownSprites[bowInd];
        if (enemyArrowType == ArrowType.Flamed) {
            enemyBow.transform.Find("arrow").Find("fireAnim").gameObject.SetActive(true);
        }
        else if (enemyArrowType == ArrowType.Strong) {
            enemyBow.transform.Find("arrow").Find("strongAnim").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Enemy shield pose, matching BowPullShieldActive.
    /// </summary>
    public void BowPullEnemyShieldActive() {
        Destroy(enemyBow);
        enemyBow = Instantiate(enemyBowPrefabs[4]);
        enemyBow.transform.SetParent(enemy.transform);
        enemyBow.transform.localPosition = new Vector3(0.014f, 0.466f, -1f);
        enemyBow.GetComponent<SpriteRenderer>().sprite = enemyBow1;
    }

    /// <summary>
    /// A head shot empties health at once. Outside bot mode the death is not started here, and
    /// health simply reads zero until PlayerKilled is called.
    /// </summary>
    public void PlayerHeadShot() {
        playerHealth = 0;
        lastShotPlayerPart = playerHead.GetComponent<Rigidbody2D>();
        SingletonBehaviour<SoundController>.instance.PlayHitHeadSound(0f);
        if (SingletonBehaviour<InventoryController>.instance.MultiPlayWithBot && !isPlayerDying) {
            PlayerKilled();
        }
    }

    /// <summary>
    /// A body shot costs 50, so two kill from full health. The name check drops repeat contacts
    /// from the same arrow. If the enemy uses flamed arrows, a burn also starts and keeps draining
    /// health.
    /// </summary>
    public void PlayerBodyShot(string aName) {
        if (lastEnemyArrowName != aName) {
            lastEnemyArrowName = aName;
            playerHealth -= 50;
            lastShotPlayerPart = player.transform.Find("body1").GetComponent<Rigidbody2D>();
            if (enemyArrowType == ArrowType.Flamed) {
                StartCoroutine(_FlamedArrowShotPlayer());
            }
            SingletonBehaviour<SoundController>.instance.PlayHitBodySound(0f);
            // Only in bot mode does a local hit start the death. Otherwise the death waits for a
            // call to PlayerKilled.
            if (SingletonBehaviour<InventoryController>.instance.MultiPlayWithBot
                && playerHealth <= 0 && !isPlayerDying) {
                PlayerKilled();
            }
        }
    }

    /// <summary>
    /// A leg shot costs 34, so health goes 100 to 66 to 32 to -2, and three leg hits kill from full
    /// health.
    /// </summary>
    public void PlayerLegShot(string aName) {
        if (lastEnemyArrowName != aName) {
            lastEnemyArrowName = aName;
            playerHealth -= 34;
            lastShotPlayerPart = player.transform.Find("legLowerRight").GetComponent<Rigidbody2D>();
            if (enemyArrowType == ArrowType.Flamed) {
                StartCoroutine(_FlamedArrowShotPlayer());
            }
            SingletonBehaviour<SoundController>.instance.PlayHitLegSound(0f);
            if (SingletonBehaviour<InventoryController>.instance.MultiPlayWithBot
                && playerHealth <= 0 && !isPlayerDying) {
                PlayerKilled();
            }
        }
    }

    /// <summary>
    /// Enemy deaths always run locally, in bot mode or not, because _KillEnemyAnim scores the kill
    /// and sends it through SendPlayerKilledRPC.
    /// </summary>
    public void EnemyHeadShot() {
        enemyHealth = 0;
        lastShotEnemyPart = enemyHead.GetComponent<Rigidbody2D>();
        if (!isEnemyDying) {
            StartCoroutine(_KillEnemyAnim());
        }
        SingletonBehaviour<SoundController>.instance.PlayHitHeadSound(0f);
    }

    /// <summary>
    /// Same cost as the player side, but the burn depends on the local player's arrow type, because
    /// this client shot the arrow.
    /// </summary>
    public void EnemyBodyShot(string aName) {
        if (lastArrowName != aName) {
            lastArrowName = aName;
            enemyHealth -= 50;
            lastShotEnemyPart = enemy.transform.Find("body").GetComponent<Rigidbody2D>();
            if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Flamed) {
                StartCoroutine(_FlamedArrowShotEnemy());
            }
            if (enemyHealth <= 0 && !isEnemyDying) {
                StartCoroutine(_KillEnemyAnim());
            }
            SingletonBehaviour<SoundController>.instance.PlayHitBodySound(0f);
        }
    }

    /// <summary>
    /// A leg hit on the enemy costs 34, so three kill from full health.
    /// </summary>
    public void EnemyLegShot(string aName) {
        if (lastArrowName != aName) {
            lastArrowName = aName;
            enemyHealth -= 34;
            lastShotEnemyPart = enemy.transform.Find("legLowerLeft").GetComponent<Rigidbody2D>();
            if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Flamed) {
                StartCoroutine(_FlamedArrowShotEnemy());
            }
            if (enemyHealth <= 0 && !isEnemyDying) {
                StartCoroutine(_KillEnemyAnim());
            }
            SingletonBehaviour<SoundController>.instance.PlayHitLegSound(0f);
        }
    }

    /// <summary>
    /// Burns 1 health every 0.06 seconds. The loop runs health+1 times, counted from the health at
    /// the start, so from 50 it can drain 51 points in about 3 seconds and end at -1. It stops
    /// early when the player starts dying or the player's position changes, which a respawn does.
    /// </summary>
    IEnumerator _FlamedArrowShotPlayer() {
        Vector3 sPos = player.transform.position;
        for (float i = playerHealth; i >= 0; i--) {
            playerHealth--;
            yield return new WaitForSeconds(0.06f);
            if (isPlayerDying || player.transform.position != sPos)
                yield break;
        }
    }

    /// <summary>
    /// Enemy burn with the same timing. When it drives enemyHealth to 0 or below, Update starts the
    /// enemy death.
    /// </summary>
    IEnumerator _FlamedArrowShotEnemy() {
        Vector3 sPos = enemy.transform.position;
        for (float i = enemyHealth; i >= 0; i--) {
            enemyHealth--;
            yield return new WaitForSeconds(0.06f);
            if (isEnemyDying || enemy.transform.position != sPos)
                yield break;
        }
    }

    /// <summary>
    /// Lets other scripts choose which enemy part gets the push of 800 when the enemy dies.
    /// </summary>
    public void SetLastShotEnemyPart(Rigidbody2D rb) {
        lastShotEnemyPart = rb;
    }

    public void SetLastShotPlayerPart(Rigidbody2D rb) {
        lastShotPlayerPart = rb;
    }

    /// <summary>
    /// Enemy death sequence. It pauses play, scores the kill, reports it, and turns the enemy into
    /// a ragdoll pushed to the right. After two seconds it destroys the enemy and then either shows
    /// game over or builds a fresh, hidden enemy for the next round.
    /// </summary>
    IEnumerator _KillEnemyAnim() {
        isEnemyDying = true;
        isGamePaused = true;
        playerScore++;
        playerScoreText.text = "" + playerScore;
        // The kill is reported through the serializer before the ragdoll starts.
        ms.SendPlayerKilledRPC();
        if (playerScore >= rounds) {
            isGameOver = true;
        }
        SingletonBehaviour<InventoryController>.instance.Add2MultiTotalKills(1);
        // Only arrows whose rigidbody is still kinematic are destroyed over the network. The rest
        // stay in the scene but are no longer tracked once the list is replaced.
        for (int i = 0; i < playerArrows.Count; i++) {
            if (playerArrows[i] && playerArrows[i].GetComponent<Rigidbody2D>().isKinematic) {
                PhotonNetwork.Destroy(playerArrows[i]);
            }
        }
        playerArrows = new List<GameObject>();
        // Bot arrows are cleared now unless the bot uses flamed arrows. Either way they are
        // cleared again after the two-second wait.
        if (SingletonBehaviour<InventoryController>.instance.MultiPlayWithBot
            && enemyArrowType != ArrowType.Flamed) {
            SingletonBehaviour<BotController>.instance.DestroyBotArrows();
        }
        // All six arm pieces are shown before the body goes limp.
        enemy.transform.Find("upperArm").gameObject.SetActive(true);
        enemy.transform.Find("lowerArm").gameObject.SetActive(true);
        enemy.transform.Find("hand").gameObject.SetActive(true);
        enemy.transform.Find("upperArm (1)").gameObject.SetActive(true);
        enemy.transform.Find("lowerArm (1)").gameObject.SetActive(true);
        enemy.transform.Find("hand (1)").gameObject.SetActive(true);
        // The bow's children are hidden and the bow becomes dynamic, so it falls.
        if (enemyBow) {
            for (int i = 0; i < enemyBow.transform.childCount; i++) {
                enemyBow.transform.GetChild(i).gameObject.SetActive(false);
            }
            enemyBow.GetComponent<Rigidbody2D>().isKinematic = false;
        }
        // Switching off the helmet collider stops it from taking collisions during the fall.
        if (enemyHead && enemyHead.transform.Find("helmet")) {
            enemyHead.transform.Find("helmet").GetComponent<PolygonCollider2D>().enabled = false;
        }
        if (enemy) {
            // Every rigidbody under the enemy becomes dynamic with a random push of 50 to 100 to
            // the right. Arrows stuck in the body and platform objects keep their state.
            Rigidbody2D[] bodies = enemy.GetComponentsInChildren<Rigidbody2D>();
            for (int i = 0; i < bodies.Length; i++) {
                if (bodies[i].gameObject.tag != "Arrow"
                    && bodies[i].gameObject.tag != "EnemyArrow"
                    && bodies[i].gameObject.tag != "Platform") {
                    bodies[i].isKinematic = false;
                    bodies[i].AddForce(new Vector2(UnityEngine.Random.Range(50f, 100f), 0));
                }
            }
            // The part hit last gets a stronger push of 800, and without one the torso takes it.
            if (lastShotEnemyPart == null) {
                enemy.transform.Find("body").GetComponent<Rigidbody2D>().AddForce(new Vector2(800, 0));
            } else {
                lastShotEnemyPart.AddForce(new Vector2(800, 0));
            }
        }
        SingletonBehaviour<SoundController>.instance.PlayDeathEnemySound(0f);
        yield return new WaitForSeconds(1);
        SingletonBehaviour<SoundController>.instance.PlayVictorySound(0f);
        yield return new WaitForSeconds(1);
        enemyHealthSlider.gameObject.SetActive(false);
        if (SingletonBehaviour<InventoryController>.instance.MultiPlayWithBot) {
            SingletonBehaviour<BotController>.instance.DestroyBotArrows();
        }
        if (enemyBow)
            Destroy(enemyBow);
        if (enemy)
            Destroy(enemy);
        if (isGameOver) {
            // The screen check keeps GameOver from running twice, for example when both fighters
            // die in the same round and both coroutines finish.
            if (!gameOverScreen.activeSelf) {
                GameOver();
            }
        } else {
            // The new enemy starts inactive at enemyPos, which makes FixedUpdate poll for the
            // opponent's new position until SetEnemyStartPosition activates it.
            enemy = Instantiate(enemyPrefab, enemyPos, Quaternion.identity);
            enemyBow = enemy.transform.Find("_EnemyBowMulti").gameObject;
            enemyHead = enemy.transform.Find("head").gameObject;
            enemy.tag = "Enemy";
            enemy.SetActive(false);
            SetCurrentItemsEnemy();
            StartNewRound();
            // If the player is also dying, repositioning and the new arrow are left to
            // _KillPlayerAnim, which runs them after it rebuilds the player.
            if (!isPlayerDying) {
                SetRandomPosition();
                InstantiatePlayerArrow();
                if (SingletonBehaviour<InventoryController>.instance.MultiPlayWithBot) {
                    SingletonBehaviour<BotController>.instance.StartNewRound();
                }
            }
            // Cleared last, so Update cannot restart this sequence while the new enemy is still
            // being built.
            isEnemyDying = false;
        }
    }

    /// <summary>
    /// Player death sequence, the mirror of _KillEnemyAnim with pushes to the left. It sends
    /// nothing over the network.
    /// </summary>
    IEnumerator _KillPlayerAnim() {
        isPlayerDying = true;
        isGamePaused = true;
        enemyScore++;
        enemyScoreText.text = "" + enemyScore;
        if (enemyScore >= rounds) {
            isGameOver = true;
        }
        SingletonBehaviour<InventoryController>.instance.Add2MultiTotalDeaths(1);
        player.transform.Find("upperArmRight").gameObject.SetActive(true);
        player.transform.Find("lowerArmRight").gameObject.SetActive(true);
        player.transform.Find("handRight").gameObject.SetActive(true);
        player.transform.Find("upperArmLeft").gameObject.SetActive(true);
        player.transform.Find("lowerArmLeft").gameObject.SetActive(true);
        player.transform.Find("handLeft").gameObject.SetActive(true);
        if (playerBow) {
            for (int i = 0; i < playerBow.transform.childCount; i++) {
                playerBow.transform.GetChild(i).gameObject.SetActive(false);
            }
            playerBow.GetComponent<Rigidbody2D>().isKinematic = false;
        }
        // The draw effect and the nocked networked arrow are removed at once, so the arrow never
        // flies from a dead body.
        Destroy(pstart);
        if (playerHead && playerHead.transform.Find("helmet")) {
            playerHead.transform.Find("helmet").GetComponent<PolygonCollider2D>().enabled = false;
        }
        if (activeArrow) {
            PhotonNetwork.Destroy(activeArrow);
        }
        if (player) {
            Rigidbody2D[] bodies = player.GetComponentsInChildren<Rigidbody2D>();
            for (int i = 0; i < bodies.Length; i++) {
                if (bodies[i].gameObject.tag != "Arrow"
                    && bodies[i].gameObject.tag != "EnemyArrow"
                    && bodies[i].gameObject.tag != "Platform") {
                    bodies[i].isKinematic = false;
                    bodies[i].AddForce(new Vector2(UnityEngine.Random.Range(-50f, -100f), 0));
                }
            }
            if (lastShotPlayerPart == null) {
                player.transform.Find("body1").GetComponent<Rigidbody2D>().AddForce(new Vector2(-800, 0));
            } else {
                lastShotPlayerPart.AddForce(new Vector2(-800, 0));
            }
        }
        SingletonBehaviour<SoundController>.instance.PlayDeathPlayerSound(0f);
        yield return new WaitForSeconds(1);
        SingletonBehaviour<SoundController>.instance.PlayDefeatSound(0f);
        yield return new WaitForSeconds(1);
        // Here the kinematic arrows are cleaned only after the wait, unlike the enemy sequence,
        // which cleans them at once.
        for (int i = 0; i < playerArrows.Count; i++) {
            if (playerArrows[i] && playerArrows[i].GetComponent<Rigidbody2D>().isKinematic) {
                PhotonNetwork.Destroy(playerArrows[i]);
            }
        }
        playerArrows = new List<GameObject>();
        if (SingletonBehaviour<InventoryController>.instance.MultiPlayWithBot) {
            SingletonBehaviour<BotController>.instance.DestroyBotArrows();
        }
        Destroy(playerBow);
        Destroy(player);
        // Same double-call guard as in the enemy sequence.
        if (isGameOver) {
            if (!gameOverScreen.activeSelf) {
                GameOver();
            }
        } else {
            // The player is rebuilt from the prefab at playerPos. Child references are found
            // again, and SetCurrentItems dresses the new instance.
            player = Instantiate(playerPrefab, playerPos, Quaternion.identity);
            playerBow = player.transform.Find("PlayerBowMulti").gameObject;
            playerHead = player.transform.Find("head").gameObject;
            player.tag = "Player";
            SetCurrentItems();
            StartNewRound();
            // If the enemy is also dying, repositioning and the new arrow are left to
            // _KillEnemyAnim.
            if (!isEnemyDying) {
                SetRandomPosition();
                InstantiatePlayerArrow();
                if (SingletonBehaviour<InventoryController>.instance.MultiPlayWithBot) {
                    SingletonBehaviour<BotController>.instance.StartNewRound();
                }
            }
            isPlayerDying = false;
        }
    }

    /// <summary>
    /// Shared by both death sequences. It restores full health to both sides, resumes play, and
    /// removes the leftover draw effect and nocked arrow before the caller spawns a fresh one.
    /// </summary>
    private void StartNewRound() {
        enemyHealth = 100;
        playerHealth = 100;
        isGamePaused = false;
        Destroy(pstart);
        if (activeArrow) {
            PhotonNetwork.Destroy(activeArrow);
        }
    }

    /// <summary>
    /// Shows 3, 2 and 1 one second apart, and each step's own animation also lasts one second (0.7
    /// + 0.3).
    /// </summary>
    IEnumerator _Anim321() {
        StartCoroutine(_Anim321Part("3"));
        yield return new WaitForSeconds(1);
        StartCoroutine(_Anim321Part("2"));
        yield return new WaitForSeconds(1);
        StartCoroutine(_Anim321Part("1"));
        yield return new WaitForSeconds(1);
    }

    /// <summary>
    /// The text grows from 30% to full size over 0.7 seconds and fades in over 0.1 seconds. Then
    /// the countdown tick plays and the text fades out over 0.3 seconds.
    /// </summary>
    IEnumerator _Anim321Part(string text) {
        countDownText.gameObject.transform.localScale = new Vector3(0.3f, 0.3f, 1);
        countDownText.text = text;
        LeanTween.alphaText(countDownText.rectTransform, 1, 0.1f);
        LeanTween.scale(countDownText.gameObject, new Vector3(1, 1, 1), 0.7f).setEaseOutQuart();
        yield return new WaitForSeconds(0.7f);
        SingletonBehaviour<SoundController>.instance.PlayCountDownSound(0f);
        LeanTween.alphaText(countDownText.rectTransform, 0, 0.3f);
        yield return new WaitForSeconds(0.3f);
    }

    /// <summary>
    /// Credits the whole match time in seconds, then settles the result. Both scores at rounds is a
    /// draw worth 100 coins, the local player alone at rounds is a win worth 300, and anything else
    /// is a loss with no coins. These amounts must match the texts in Back2Lobby.
    /// </summary>
    private void GameOver() {
        int playTime = (int)(Time.time - playTimeStart);
        SingletonBehaviour<InventoryController>.instance.Add2HoursPlayed(playTime);
        if (playerScore >= rounds && enemyScore >= rounds) {
            CoinAdd(100);
            Back2Lobby(LocalizationManager.Instance.GetText("DRAW"), false, true);
        } else if (playerScore >= rounds) {
            CoinAdd(300);
            Back2Lobby(LocalizationManager.Instance.GetText("YOU_WIN"), true, false);
        } else {
            Back2Lobby(LocalizationManager.Instance.GetText("YOU_LOSE"), false, false);
        }
    }

    /// <summary>
    /// Reads the saved coin total, adds n and stores the sum.
    /// </summary>
    public void CoinAdd(int n) {
        int coins = EncryptedPlayerPrefs.GetInt("CoinCount", 0);
        coins += n;
        EncryptedPlayerPrefs.SetInt("CoinCount", coins);
    }

    /// <summary>
    /// Shows the result and the rematch offer. A win or draw shows the coins earned, a tick and the
    /// REMATCH label. A loss labels the button REVENGE and hides the coin text and tick.
    /// </summary>
    private void Back2Lobby(string goText, bool win, bool draw) {
        gameOverScreen.SetActive(true);
        gameOverText.text = goText;
        rematchScreen.SetActive(true);
        if (win) {
            coinEarnedText.text = LocalizationManager.Instance.GetText("YOU_EARNED_COINS") + " 300";
            rematchText.text = LocalizationManager.Instance.GetText("REMATCH");
            tickImage.SetActive(true);
        } else if (draw) {
            coinEarnedText.text = LocalizationManager.Instance.GetText("YOU_EARNED_COINS") + " 100";
            rematchText.text = LocalizationManager.Instance.GetText("REMATCH");
            tickImage.SetActive(true);
        } else {
            rematchText.text = LocalizationManager.Instance.GetText("REVENGE");
            coinEarnedText.text = string.Empty;
            tickImage.SetActive(false);
        }
    }

    /// <summary>
    /// Records the opponent's answer. A decline sets only rematchRPCreceived, which _WaitForRematch
    /// reads as a refusal.
    /// </summary>
    public void ReceivedRematchRPC(bool accept) {
        if (accept) {
            rematchAcceptedByEnemy = true;
        }
        rematchRPCreceived = true;
    }

    /// <summary>
    /// Logs the accepted label, with any question mark removed, as a custom Answers event. It then
    /// sends acceptance, asks the bot for its answer in bot mode, and waits for the opponent.
    /// </summary>
    public void ButtonRematchTick() {
        Fabric.Answers.Answers.LogCustom("Multiplayer", new Dictionary<string, object> {
            { "Button", rematchText.text.Replace("?", string.Empty) }
        });
        ms.SendRematchRPC(true);
        rematchScreen.SetActive(false);
        if (SingletonBehaviour<InventoryController>.instance.MultiPlayWithBot) {
            SingletonBehaviour<BotController>.instance.RematchRequest();
        }
        StartCoroutine(_WaitForRematch());
    }

    /// <summary>
    /// Escape and the home button only open the confirm screen. Leaving happens in
    /// ButtonSureLeaveScreenYes.
    /// </summary>
    public void ButtonHome() {
        SingletonBehaviour<SoundController>.instance.PlayButtonClickSound(0f);
        sureLeaveScreen.SetActive(true);
    }

    /// <summary>
    /// An interstitial is shown first only when the saved ShowAd flag is 1 and the Firebase
    /// controller's InterstitialAfterGameoverValue is true. The next interstitial is set up right
    /// after.
    /// </summary>
    public void ButtonSureLeaveScreenYes() {
        sureLeaveScreen.SetActive(false);
        if (EncryptedPlayerPrefs.GetInt("ShowAd", 0) == 1
            && SingletonBehaviour<FirebaseController>.instance.InterstitialAfterGameoverValue) {
            SingletonBehaviour<AdmobController>.instance.InterstitialShow();
            SingletonBehaviour<AdmobController>.instance.InterstitialSetup();
        }
        StartCoroutine(_LeaveRoom());
    }

    public void ButtonSureLeaveScreenNo() {
        sureLeaveScreen.SetActive(false);
    }

    /// <summary>
    /// Declines the rematch, tells the opponent and returns to the lobby.
    /// </summary>
    public void ButtonRematchCross() {
        ms.SendRematchRPC(false);
        rematchScreen.SetActive(false);
        StartCoroutine(_ButtonRematchCross());
    }

    /// <summary>
    /// Leaves the room and waits 2 seconds. It then checks every 0.2 seconds until Photon reports
    /// it is out of the room, and only then loads Lobby.
    /// </summary>
    IEnumerator _ButtonRematchCross() {
        PhotonNetwork.LeaveRoom();
        yield return new WaitForSeconds(2);
        while (PhotonNetwork.inRoom) {
            yield return new WaitForSeconds(0.2f);
        }
        SceneManager.LoadScene("Lobby");
    }

    /// <summary>
    /// Checks for the opponent's answer 20 times at 0.5-second intervals, about 10 seconds in all.
    /// Acceptance reloads MultiMain with the message queue stopped, and Start resumes it after the
    /// countdown. A refusal or no answer shows a message for one second and then returns to the
    /// lobby.
    /// </summary>
    IEnumerator _WaitForRematch() {
        gameOverScreen.SetActive(true);
        gameOverText.text = LocalizationManager.Instance.GetText("WAITING_OPPONENT_RESPOND_MESSAGE");
        coinEarnedText.text = string.Empty;
        tickImage.SetActive(false);
        for (int i = 0; i < 20; i++) {
            if (rematchRPCreceived) {
                if (rematchAcceptedByEnemy) {
                    PhotonNetwork.isMessageQueueRunning = false;
                    SceneManager.LoadScene("MultiMain");
                } else {
                    gameOverText.text = LocalizationManager.Instance.GetText("COWARD_OPPONENT_MESSAGE");
                    yield return new WaitForSeconds(1);
                    StartCoroutine(_ButtonRematchCross());
                }
                break;
            }
            yield return new WaitForSeconds(0.5f);
        }
        if (!rematchRPCreceived) {
            gameOverText.text = LocalizationManager.Instance.GetText("OPPONENT_NOT_RESPOND_MESSAGE");
            yield return new WaitForSeconds(1);
            StartCoroutine(_ButtonRematchCross());
        }
    }

    /// <summary>
    /// Quitting path. Setting isGameOver halts Update and FixedUpdate, the play time is credited,
    /// and the scene waits until it is out of the room before loading Lobby.
    /// </summary>
    IEnumerator _LeaveRoom() {
        isGameOver = true;
        gameOverScreen.SetActive(true);
        gameOverText.text = LocalizationManager.Instance.GetText("LEAVING_ROOM_MESSAGE");
        coinEarnedText.text = string.Empty;
        tickImage.SetActive(false);
        int playTime = (int)(Time.time - playTimeStart);
        SingletonBehaviour<InventoryController>.instance.Add2HoursPlayed(playTime);
        PhotonNetwork.LeaveRoom();
        yield return new WaitForSeconds(1);
        while (PhotonNetwork.inRoom) {
            yield return new WaitForSeconds(0.2f);
        }
        SceneManager.LoadScene("Lobby");
    }

    /// <summary>
    /// Runs when the opponent leaves mid-match. While the room is still visible, the exit counts as
    /// a win: after one second the screen shows YOU_WIN and 300 coins are added. Either way the
    /// client then leaves the room and returns to the lobby.
    /// </summary>
    IEnumerator _EnemyLeftRoom() {
        isGameOver = true;
        gameOverScreen.SetActive(true);
        gameOverText.text = LocalizationManager.Instance.GetText("OPPONENT_LEFT_ROOM_MESSAGE");
        coinEarnedText.text = string.Empty;
        tickImage.SetActive(false);
        int playTime = (int)(Time.time - playTimeStart);
        SingletonBehaviour<InventoryController>.instance.Add2HoursPlayed(playTime);
        if (PhotonNetwork.room.IsVisible) {
            yield return new WaitForSeconds(1);
            gameOverScreen.SetActive(true);
            gameOverText.text = LocalizationManager.Instance.GetText("YOU_WIN");
            CoinAdd(300);
            coinEarnedText.text = LocalizationManager.Instance.GetText("YOU_EARNED_COINS") + " 300";
            tickImage.SetActive(true);
        }
        PhotonNetwork.LeaveRoom();
        yield return new WaitForSeconds(1);
        while (PhotonNetwork.inRoom) {
            yield return new WaitForSeconds(0.2f);
        }
        SceneManager.LoadScene("Lobby");
    }
}
