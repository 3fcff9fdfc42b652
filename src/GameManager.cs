/*
 * Runs one round of the archery game. On Start it reads the equipped items from
 * InventoryController and dresses the player's bow, arrow, helmet, armor and shield; it can also
 * restore a saved match, then spawns enemy waves at free spawn points and drops a gift every 10
 * seconds. Touches in Update raise a timed shield, and other components call the public hit, kill,
 * gift and bow-draw methods, which change the shared health, score, coin and spawn-slot state. A
 * new wave spawns only once every spawn index is free again, so each kill feeds the next wave
 * through _KillEnemy. Death leads through _GameOver to a timed continue screen and then to
 * _ContinueGame, the x2-coins offer or the game-over screen, while SaveState and LoadState and
 * their campaign twins keep score, health, coins, enemy slots and flying enemy arrows in
 * EncryptedPlayerPrefs.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Fabric.Answers;

public class GameManager : SingletonBehaviour<GameManager>
{
	[SerializeField]
	private EventSystem eventSystem;
	[SerializeField]
	private GameObject player, enemyGreen, enemyYellow, enemyRed, enemyJanissary, enemyBogatyr, enemyTemplar, enemyDragon, enemyArrowStatePrefab;
	[SerializeField]
	private GameObject[] arrowPrefabs, playerBowPrefabs;
	[SerializeField]
	private GameObject playerBowChukonu;
	[SerializeField]
	private Sprite[] bowSprites, sadakSprites;
	[SerializeField]
	private SpriteRenderer sadakSR;
	[SerializeField]
	private Sprite[] helmetSprites;
	[SerializeField]
	private SpriteRenderer playerHelmetSR;
	[SerializeField]
	private Sprite[] armorSprites;
	[SerializeField]
	private SpriteRenderer playerArmorSR;
	[SerializeField]
	private Sprite[] shieldSprites, shieldImageNormalSprites, shieldImagePressedSprites;
	[SerializeField]
	private SpriteRenderer shieldSR;
	[SerializeField]
	private Color metalArrowColor, titaniumArrowColor;
	[SerializeField]
	private GameObject playerStartArrow, playerBow, playerBowArrow, playerHead;
	[SerializeField]
	private Sprite[] arrowUpSprites, arrowRightSprites, bow1Sprites, bow2Sprites, bow3Sprites, bow4Sprites;
	[SerializeField]
	private GameObject shield, shieldTimer, shieldWaitWarning;
	[SerializeField]
	private Transform[] spawnPoints, potionSpawnPoints;
	[SerializeField]
	private float[] headShotSpeeds, footShotSpeeds;

	[SerializeField]
	private GameObject continueScreen;
	[SerializeField]
	private Text continuePayCoinText;
	[SerializeField]
	private Slider continueSlider;
	[SerializeField]
	private GameObject continueVideoAdButton, continuePayCoinButton;
	[SerializeField]
	private GameObject x2CoinsScreen;
	[SerializeField]
	private Text x2CoinsText;
	[SerializeField]
	private GameObject gameoverScreen;
	[SerializeField]
	private Text totalKillsText, highScoreText, coinsEarnedText, timePlayedText, killCountText, countDownText, coinsText, diamondsText;
	[SerializeField]
	private Collider2D playerArrowColl, enemyArrowColl;
	/// <summary>
	/// Chosen by SetCurrentItems; the prefab's own position becomes arrowStartPos, where every
	/// player arrow is spawned.
	/// </summary>
	private GameObject arrowPrefab;
	[SerializeField]
	private Slider playerHealthSlider;
	/// <summary>
	/// Filled per bow by SetCurrentItems; emptyBow gets the same sprite as bow1.
	/// </summary>
	private Sprite emptyBow, bow1, bow2, bow3, bow4;
	private Sprite shieldImageNormalSprite, shieldImagePressedSprite;
	/// <summary>
	/// Seconds that _SadakAnimation shows the separate start arrow in place of the bow's arm and
	/// arrow.
	/// </summary>
	private float arrowStartAnimTime = 1f;
	/// <summary>
	/// Shield raises left before the next enemy spawns; InstantiateEnemy and _ContinueGame reset it
	/// to 1, or 2 for the Templar.
	/// </summary>
	private int shieldUse = 1;
	/// <summary>
	/// The arrow sitting on the bow. Update spawns a new one as soon as this one reports isThrown.
	/// </summary>
	private GameObject activeArrow;
	[SerializeField]
	private GameObject[] giftPrefabs;
	/// <summary>
	/// lastShotPlayerPart is set by every damage method; _GameOver reads its name for the head-shot
	/// text and gives that body part the strongest push.
	/// </summary>
	private Rigidbody2D lastShotEnemyPart, lastShotPlayerPart;
	private Vector3 arrowStartPos;
	private float shieldStartTime = 0f;
	/// <summary>
	/// Set by _GameOver and cleared by _ContinueGame; while set, Update only drives the continue
	/// countdown.
	/// </summary>
	private bool isGameOver = false;
	private bool isGamePaused = false;
	private int playerHealth, score;
	/// <summary>
	/// Free spawn indexes. Start fills it with 0 to spawnPoints.Length - 1, InstantiateEnemy
	/// removes the slot it uses, and _KillEnemy puts a slot back two seconds after a kill.
	/// </summary>
	private List<int> availableSpawnIndexes;
	/// <summary>
	/// enemyInstantiateTime holds Time.time of the latest enemy spawn and is read only through its
	/// property.
	/// </summary>
	private float enemyInstantiateTime, enemyAccuracyTime1 = 7f, enemyAccuracyTime2 = 15f;
	private CircleCollider2D shieldCollider;
	/// <summary>
	/// Enemies of the current wave. The list is replaced at each new wave; destroyed entries stay
	/// in it and test false through Unity's null check, so every loop over it checks the entry
	/// first.
	/// </summary>
	private List<GameObject> activeEnemies;
	[SerializeField]
	private RectTransform coinPlace, diamondPlace;
	private float playTimeStart;
	private GameObject playerCopy;
	[SerializeField]
	private Image shieldImage, shieldImage2;
	[SerializeField]
	private GameObject coinGainTextPrefab;
	/// <summary>
	/// Coins gained this session through CoinAdd; zero skips the x2-coins offer after the continue
	/// timer runs out.
	/// </summary>
	private int coinsEarned;
	/// <summary>
	/// True only while a shield other than Permeable is up.
	/// </summary>
	private bool isNonPermeableShieldActive = false;
	private GameObject shieldPS;
	/// <summary>
	/// Number of revives already bought or watched; each one doubles the coin price. It is a float
	/// because it is stored with SetFloat.
	/// </summary>
	private float continueCnt = 0f;
	/// <summary>
	/// Spawn slots from a saved match, used front first by InstantiateEnemy before any random pick.
	/// </summary>
	private List<int> loadSPIs;
	/// <summary>
	/// 0 mutes the audio of flamed arrows on the bow and in flight.
	/// </summary>
	private int sfxOn;
	/// <summary>
	/// Keeps more than one Janissary regeneration coroutine from running at once.
	/// </summary>
	private bool janissaryHealthRegenerating = false;
	/// <summary>
	/// Temporary start-arrow object created by _SadakAnimation; kept here so _GameOver can remove
	/// it early.
	/// </summary>
	private GameObject pstart;

	private void OnEnable ()
	{
		Application.targetFrameRate = 60;
		// Stops the player-arrow and enemy-arrow colliders from hitting each other, and lists each
		// of them against itself as well.
		Physics2D.IgnoreCollision (playerArrowColl, enemyArrowColl);
		Physics2D.IgnoreCollision (playerArrowColl, playerArrowColl);
		Physics2D.IgnoreCollision (enemyArrowColl, enemyArrowColl);
	}

	/// <summary>
	/// Start runs as a coroutine so that a restored match can hold play paused through the
	/// countdown before the first wave is spawned.
	/// </summary>
	private IEnumerator Start ()
	{
		coinsEarned = 0;
		playTimeStart = Time.time;
		activeEnemies = new List<GameObject> ();
		SetCurrentItems ();
		// arrowPrefab is only assigned inside SetCurrentItems, so this read must come after that
		// call.
		arrowStartPos = arrowPrefab.transform.position;
		InstantiatePlayerArrow ();
		shieldSR.sprite = shieldSprites [(int)SingletonBehaviour<InventoryController>.instance.CurrentShield];
		shieldImageNormalSprite = shieldImageNormalSprites [(int)SingletonBehaviour<InventoryController>.instance.CurrentShield];
		shieldImagePressedSprite = shieldImagePressedSprites [(int)SingletonBehaviour<InventoryController>.instance.CurrentShield];
		shieldImage.sprite = shieldImageNormalSprite;
		shieldImage2.sprite = shieldImageNormalSprite;
		shieldCollider = shield.GetComponent<CircleCollider2D> ();
		availableSpawnIndexes = new List<int> ();
		// Every spawn point starts free; with four points the list is 0, 1, 2, 3.
		for (int i = 0; i < spawnPoints.Length; i++) {
			availableSpawnIndexes.Add (i);
		}
		score = 0;
		playerHealth = 100;
		if (SingletonBehaviour<InventoryController>.instance.CurrentCharacter == CharacterType.Bogatyr) {
			playerHealth = 200;
		}
		// The slider maximum is the starting health, so the bar starts full: 100, or 200 for the
		// Bogatyr.
		playerHealthSlider.maxValue = playerHealth;
		killCountText.text = "" + score;
		// A zero-length fade hides the kill counter at once; _KillCountAnim shows it briefly after
		// each kill.
		LeanTween.alphaText (killCountText.rectTransform, 0f, 0f);
		int coinCount = EncryptedPlayerPrefs.GetInt ("CoinCount", 0);
		coinsText.text = "" + coinCount;
		int dCount = EncryptedPlayerPrefs.GetInt ("DiamondCount", 0);
		diamondsText.text = "" + dCount;
		continueCnt = 0f;
		if (SingletonBehaviour<InventoryController>.instance.CurrentCharacter == CharacterType.Templar) {
			shieldImage2.gameObject.SetActive (true);
		}
		loadSPIs = new List<int> ();

		if (SingletonBehaviour<InventoryController>.instance.CampaignMode) {
			int savedLevel = EncryptedPlayerPrefs.GetInt ("StateCampaignLevel", -1);
			int unluckedLevel = EncryptedPlayerPrefs.GetInt ("CampaignUnlockedLevel", 1);
			int currLevel = SingletonBehaviour<InventoryController>.instance.CampaignLevel;
			// A campaign save is restored only when it belongs to the highest unlocked level and
			// that level is the one being played. With saved 4, unlocked 4 and current 4 it loads;
			// replaying level 3 starts fresh.
			if (savedLevel == unluckedLevel && savedLevel == currLevel) {
				LoadStateCampaign ();
				// Here the state is loaded before the countdown. Play stays paused for the whole 3
				// seconds, and the campaign slider is set from the loaded score after the first
				// half second.
				StartCoroutine (_Anim321 ());
				isGamePaused = true;
				yield return new WaitForSeconds (.5f);
				SingletonBehaviour<CampaignManager>.instance.ChangeSliderValue (score);
				yield return new WaitForSeconds (2.5f);
				isGamePaused = false;
			}

		} else {
			// Endless mode waits out the countdown before LoadState, so restored enemy arrows are
			// spawned only when play resumes. The saved spawn indexes LoadState reads are used by
			// InstantiateEnemy further down, so StateReturn can be cleared here.
			if (EncryptedPlayerPrefs.GetInt ("StateReturn", 0) == 1) {
				StartCoroutine (_Anim321 ());
				isGamePaused = true;
				yield return new WaitForSeconds (3f);
				isGamePaused = false;
				LoadState ();
				EncryptedPlayerPrefs.SetInt ("StateReturn", 0);
			}
		}

		// The regeneration loop only runs while health is below 100, so on a fresh start it ends
		// at once; after a damaged save is loaded it heals back up.
		if (SingletonBehaviour<InventoryController>.instance.CurrentCharacter == CharacterType.Janissary && !janissaryHealthRegenerating) {
			StartCoroutine (_JanissaryHealthRegenerate ());
		}
		// Waiting one frame before the first wave lets everything set up above take effect first.
		yield return null;
		// No enemy has been spawned yet, so all slots are free and a wave starts; in a restored
		// match InstantiateEnemy takes the saved slots from loadSPIs first.
		InstantiateActiveEnemies ();
		// A gift drops 10 seconds from now and then every 10 seconds; _GameOver cancels this and
		// _ContinueGame starts it again.
		InvokeRepeating ("InstantiateGift", 10f, 10f);
		sfxOn = EncryptedPlayerPrefs.GetInt ("SFXOn", 1);
	}

	void Update ()
	{
		// The health bar follows playerHealth every frame, so the damage and healing methods only
		// need to change the number.
		playerHealthSlider.value = playerHealth;
		if (isGameOver) {
			if (continueScreen.activeSelf) {
				// ContinueScreenActivate sets the slider to 3, and it is drained by real frame
				// time, so the continue offer lasts about 3 seconds.
				continueSlider.value -= Time.deltaTime;
				if (continueSlider.value <= 0) {
					continueScreen.SetActive (false);
					// Once time runs out, a round with no coins earned goes straight to the
					// game-over screen; otherwise the x2-coins offer is shown first.
					if (CoinsEarned == 0) {					
						GameOverScreenShow ();
					} else {
						X2CoinsScreenShow ();
					}
				}
			}
			// While the game is over, no shield input is read and no new arrow is spawned.
			return;
		}

        Touch[] myTouches = Input.touches;
        for (int i = 0; i < Input.touchCount; i++) {
            Vector2 touchPos = Camera.main.ScreenToWorldPoint ((Vector3)myTouches [i].position);
            // A shield press counts only when a touch begins right of world x = 0, a raise is
            // left, and no shield is up.
            if (myTouches [i].phase == TouchPhase.Began && touchPos.x > 0f && shieldUse > 0 && !shield.activeSelf) {
                // Any of these overlay screens being open blocks the shield.
                if (!gameoverScreen.activeSelf && !SingletonBehaviour<UIMain>.instance.IAPPanel.activeSelf && !SingletonBehaviour<UIMain>.instance.PauseScreen.activeSelf && !SingletonBehaviour<UIMain>.instance.CampFigtAgainProgressLostScreen.activeSelf && !SingletonBehaviour<UIMain>.instance.CampBack2MapScreen.activeSelf && !SingletonBehaviour<UIMain>.instance.TutorialScreen.activeSelf) {
                    // Touches with world x above 7 and y above 3 are ignored for the shield.
                    if (!(touchPos.x > 7f && touchPos.y > 3f)) {
                        shieldUse--;
                        // For the Templar, who starts with 2 raises: the first press leaves 1, so
                        // the second image shows pressed. The next press leaves 0, so the first
                        // image shows pressed.
                        if (SingletonBehaviour<InventoryController>.instance.CurrentCharacter == CharacterType.Templar && shieldUse > 0) {
                            shieldImage2.sprite = shieldImagePressedSprite;
                        } else {
                            shieldImage.sprite = shieldImagePressedSprite;
                        }
                        StartCoroutine (_ShieldActive ());
                    }
                }
            } else if (myTouches [i].phase == TouchPhase.Ended && touchPos.x > 0f) {
                shieldImage.sprite = shieldImageNormalSprite;
                shieldImage2.sprite = shieldImageNormalSprite;
                if (shieldUse <= 0) {
                    shieldImage.gameObject.SetActive (false);
                } else if (shieldUse == 1) {
                    shieldImage2.gameObject.SetActive (false);
                }
            }
        }
		// Once the arrow on the bow has been thrown, a fresh one is nocked at once, which also
		// restarts the sadak animation.
		if (!isGameOver && activeArrow != null && activeArrow.GetComponent<ArrowMovement> ().isThrown) {
			InstantiatePlayerArrow ();
		}
	}

	public EventSystem EventSystem {
		get {
			return eventSystem;
		}
	}

	/// <summary>
	/// Returns the current bow object. Each BowEmpty, BowPull or BowPullShieldActive call destroys
	/// it and makes a new one, so a reference kept from earlier points at a destroyed object.
	/// </summary>
	public GameObject Bow {
		get {
			return playerBow;
		}
	}

	public GameObject Shield {
		get {
			return shield;
		}
	}

	public GameObject ShieldWaitWarning {
		get {
			return shieldWaitWarning;
		}
	}

	public float[] HeadShotSpeeds {
		get {
			return headShotSpeeds;
		}
	}

	public float[] FootShotSpeeds {
		get {
			return footShotSpeeds;
		}
	}

	/// <summary>
	/// The setter only changes the flag; it does none of _GameOver's work and does not start a
	/// continue.
	/// </summary>
	public bool IsGameOver {
		get {
			return isGameOver;
		}
		set {
			isGameOver = value;
		}
	}

	public bool IsGamePaused {
		get {
			return isGamePaused;
		}
		set {
			isGamePaused = value;
		}
	}

	public float EnemyInstantiateTime {
		get {
			return enemyInstantiateTime;
		}
	}

	public float ArrowStartAnimTime {
		get {
			return arrowStartAnimTime;
		}
	}

	public float EnemyAccuracyTime1 {
		get {
			return enemyAccuracyTime1;
		}
	}

	public float EnemyAccuracyTime2 {
		get {
			return enemyAccuracyTime2;
		}
	}

	/// <summary>
	/// This is the live list, not a copy, so callers that change it change which slots
	/// InstantiateEnemy may use.
	/// </summary>
	public List<int> AvailableSpawnIndexes {
		get {
			return availableSpawnIndexes;
		}
	}

	public bool IsNonPermeableShieldActive {
		get {
			return isNonPermeableShieldActive;
		}
	}

	public GameObject ContinueScreen {
		get {
			return continueScreen;
		}
	}

	public int CoinsEarned {
		get {
			return coinsEarned;
		}
	}

	public Text DiamondsText {
		get {
			return diamondsText;
		}
	}

	public RectTransform CoinPlace {
		get {
			return coinPlace;
		}
	}

	public RectTransform DiamondPlace {
		get {
			return diamondPlace;
		}
	}

	public GameObject GameoverScreen {
		get {
			return gameoverScreen;
		}
	}

	/// <summary>
	/// Reads the equipped arrow, bow, helmet and armor and applies the matching prefab and sprites.
	/// Without an InventoryController instance, arrow and bow both fall back to index 0.
	/// </summary>
	void SetCurrentItems ()
	{
		arrowPrefab = arrowPrefabs [0];
		int bindex = 0;
		if (SingletonBehaviour<InventoryController>.instance != null) {
			ArrowType atype = SingletonBehaviour<InventoryController>.instance.CurrentArrow;
			arrowPrefab = arrowPrefabs [(int)atype];

			BowType btype = SingletonBehaviour<InventoryController>.instance.CurrentBow;
			if (btype == BowType.Chukonu) {
				// A Chukonu whose remaining time is negative is handed back through BowReturn, and
				// the bow index is read again so the sprites below match whatever bow is now
				// current.
				double remainingTime = SingletonBehaviour<InventoryController>.instance.GetChukonuRemainingTime ();
				if (remainingTime < 0) {
					SingletonBehaviour<InventoryController>.instance.BowReturn (BowType.Chukonu);
					btype = SingletonBehaviour<InventoryController>.instance.CurrentBow;
				} 
			}
			bindex = (int)btype;

			HelmetType htype = SingletonBehaviour<InventoryController>.instance.CurrentHelmet;
			playerHelmetSR.sprite = helmetSprites [(int)htype];
			ArmorType armorType = SingletonBehaviour<InventoryController>.instance.CurrentArmor;
			playerArmorSR.sprite = armorSprites [(int)armorType];
		}
		Debug.Log ("bindex: " + bindex);
		playerBow.GetComponent<SpriteRenderer> ().sprite = bowSprites [bindex];
		playerBowArrow.GetComponent<SpriteRenderer> ().sprite = arrowUpSprites [bindex];
		sadakSR.sprite = sadakSprites [bindex];


		// The nocked arrow shows the fire child for flamed arrows and the strong child for strong
		// ones; the bow-stage methods repeat this on each new bow.
		if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Flamed) {
		
			playerBow.transform.Find ("Arrow").Find ("fireAnim").gameObject.SetActive (true);
		} else if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Strong) {
			playerBow.transform.Find ("Arrow").Find ("strongAnim").gameObject.SetActive (true);
		}

		// Each bow draw stage has its own sprite, taken for the current bow here so the BowPull
		// methods need no lookups.
		emptyBow = bow1Sprites [bindex];
		bow1 = bow1Sprites [bindex];
		bow2 = bow2Sprites [bindex];
		bow3 = bow3Sprites [bindex];
		bow4 = bow4Sprites [bindex];
	}

	/// <summary>
	/// Runs every 10 seconds through InvokeRepeating. It picks a gift at random from what the
	/// player can use and drops it above the rightmost live enemy.
	/// </summary>
	void InstantiateGift ()
	{		
		GameObject healthPotionPrefab = giftPrefabs [0];
		GameObject helmetPrefab = giftPrefabs [4];
		GameObject coinCasePrefab = giftPrefabs [1];

		// Coin cases get richer with score: giftPrefabs 1 up to 25 kills, 2 for 26 to 100, and 3
		// above 100.
		if (score > 100) {
			coinCasePrefab = giftPrefabs [3];
		} else if (score > 25) {
			coinCasePrefab = giftPrefabs [2];
		}

		List<GameObject> tmpGifts = new List<GameObject> ();
		tmpGifts.Add (coinCasePrefab);
		// A helmet gift is offered only while the head has no child, that is, after the helmet has
		// been lost.
		if (playerHead.transform.childCount == 0) {
			tmpGifts.Add (helmetPrefab);
		}
		// This reads as playerHealth < 100 or (Bogatyr and playerHealth < 200), since && binds
		// tighter than ||. A Bogatyr at 150 is offered a potion; a full-health non-Bogatyr is not.
		if (playerHealth < 100 || SingletonBehaviour<InventoryController>.instance.CurrentCharacter == CharacterType.Bogatyr && playerHealth < 200) {
			tmpGifts.Add (healthPotionPrefab);
		}
		// Each candidate has equal odds: with coins, helmet and potion all offered, each has one
		// chance in three.
		GameObject rgift = tmpGifts [Random.Range (0, tmpGifts.Count)];
		// The search starts at x = -5, so if no live enemy stands right of that, the gift drops at
		// (-5, 2.7).
		float maxX = -5f;
		float maxXY = 0f;
		Debug.Log ("active enemy count: " + activeEnemies.Count);
		for (int i = 0; i < activeEnemies.Count; i++) {
			if (activeEnemies [i]) {
				Vector3 pos = activeEnemies [i].transform.position;
				if (maxX < pos.x) {
					maxX = pos.x;
					maxXY = pos.y;
				}
			}
		}
		Vector3 instPos = new Vector3 (maxX, maxXY + 2.7f, 0);
		GameObject giftGo = Instantiate (rgift, instPos, Quaternion.identity);
		if (giftGo.tag == "HelmetPrefab") {
			HelmetType htype = SingletonBehaviour<InventoryController>.instance.CurrentHelmet;			
			List<HelmetType> alltypes = SingletonBehaviour<InventoryController>.instance.AllHelmetTypes;
			// The helmet gift's sprite is found by the helmet's position in AllHelmetTypes,
			// whereas SetCurrentItems and CreateNewHelmet use the enum's int value.
			giftGo.GetComponent<SpriteRenderer> ().sprite = helmetSprites [alltypes.IndexOf (htype)];
		}
	}

	/// <summary>
	/// Puts a fresh helmet of the equipped type on the head; _ContinueGame calls this when the
	/// helmet was lost. The prefab's first child is destroyed before it is attached.
	/// </summary>
	void CreateNewHelmet ()
	{
		GameObject helmetPrefab = giftPrefabs [4];
		GameObject helmetGiftGo = Instantiate (helmetPrefab);
		Destroy (helmetGiftGo.transform.GetChild (0).gameObject);
		HelmetType htype = SingletonBehaviour<InventoryController>.instance.CurrentHelmet;
		helmetGiftGo.GetComponent<SpriteRenderer> ().sprite = helmetSprites [(int)htype];
		PlayerShotHelmet (helmetGiftGo);
	}

	/// <summary>
	/// Attaches a helmet object to the head. The name "helmet" is what _GameOver and _ContinueGame
	/// search for, and the tag matters to whatever checks for Helmet.
	/// </summary>
	public void PlayerShotHelmet (GameObject h)
	{
		h.transform.SetParent (playerHead.transform);
		h.transform.localPosition = new Vector3 (-0.1259998f, 0.366f, -1f);
		h.transform.rotation = playerHead.transform.rotation;
		h.name = "helmet";
		h.tag = "Helmet";
	}

	public void PlayerHealthPotion ()
	{
		StartCoroutine (_PlayerHealthPotion ());
	}

	IEnumerator _PlayerHealthPotion ()
	{		
		// Health rises by 1 every 0.02s until it reaches the slider maximum; from 50 of 100 that
		// takes about one second.
		for (int i = playerHealth; i < playerHealthSlider.maxValue; i++) {
			playerHealth += 1;
			yield return new WaitForSeconds(0.02f);
		}
	}

    /// <summary>
    /// Heals a Janissary by 1 every 0.06 seconds. The outer loop checks again after each pass
    /// because hits taken during a pass lower health again.
    /// </summary>
    IEnumerator _JanissaryHealthRegenerate()
    {
        janissaryHealthRegenerating = true;
        while (playerHealth < 100) {
            for (int i = playerHealth; i <= 100; i++) {
                playerHealth += 1;
                yield return new WaitForSeconds (0.06f);
                // Leaving on game over clears the flag, so a hit after a continue can start
                // regeneration again.
                if (isGameOver) {
                    janissaryHealthRegenerating = false;
                    yield break;
                }
            }
        }
        janissaryHealthRegenerating = false;        
    }

	/// <summary>
	/// Both coroutines run side by side: one shows the floating amount and the other flies the case
	/// to the coin counter and pays out.
	/// </summary>
	public void PlayerCoinCase(GameObject coin)
	{
		StartCoroutine (_CoinGainAnim (coin));
        StartCoroutine (_CoinCaseAnim (coin));
	}

	IEnumerator _CoinCaseAnim (GameObject coin)
	{
		SingletonBehaviour<SoundController>.instance.PlayCoinCaseHitSound ();
		// Turning off the collider first stops the same case from being collected twice during its
		// 0.7 second flight.
		coin.GetComponent<PolygonCollider2D> ().enabled = false;
		float coincaseanimTime = .7f;
		coin.transform.Find("timer").gameObject.SetActive(false);
		// The coin counter's UI position is turned into a world point so the case can fly to it.
		Vector3 ctp = Camera.main.ScreenToWorldPoint (coinPlace.position);
		LeanTween.move (coin, new Vector3 (ctp.x, ctp.y, 0), coincaseanimTime).setEaseInBack();
		LeanTween.alpha(coin, .2f, coincaseanimTime).setEaseInBack();
		yield return new WaitForSeconds (coincaseanimTime);
		// The tag sets the payout: 25, 50 or 150 coins. Any other tag pays nothing, but the case
		// is still destroyed.
		if (coin.tag == "CoinCase") {
			CoinAdd (25);
		} else if (coin.tag == "CoinCaseBlue") {
			CoinAdd (50);
		} else if (coin.tag == "CoinCaseRed") {
			CoinAdd (150);
		}
		Destroy (coin);
	}

	IEnumerator _CoinGainAnim (GameObject coin)
	{		
		// The amounts shown must match those paid in _CoinCaseAnim. Any tag other than blue or red
		// shows 25.
		string coinCnt = "" + 25;
		if (coin.tag == "CoinCaseBlue") {
			coinCnt = "" + 50;
		} else if (coin.tag == "CoinCaseRed") {
			coinCnt = "" + 150;
		}
		GameObject text = Instantiate (coinGainTextPrefab, coin.transform.position, Quaternion.identity);
		text.GetComponent<TextMesh>().text = coinCnt;
		text.transform.localScale = new Vector3 (0.1f, 0.1f, -6f);
		LeanTween.scale (text, new Vector3 (1.5f, 1.5f, -6f), 0.5f).setEaseOutBack ();
		yield return new WaitForSeconds (0.5f);
		Destroy (text);
	}

	/// <summary>
	/// Raises the shield for a time set by its type: 1.2 seconds by default, 2.2 for Long and 1.5
	/// for Permeable. Every shield type blocks DragonFlameCollide, but only non-permeable shields
	/// set isNonPermeableShieldActive and switch the bow to its shield pose.
	/// </summary>
	IEnumerator _ShieldActive ()
	{
		float protectionTime = 1.2f;
		// Failures during setup are logged and the wait still runs, so the second block below
		// always brings the shield down.
		try {
			SingletonBehaviour<SoundController>.instance.PlayShieldActiveSound ();
			if (SingletonBehaviour<InventoryController>.instance.CurrentShield != ShieldType.Permeable) {
				BowPullShieldActive ();
			}
			isNonPermeableShieldActive = true;
			shield.SetActive (true);
			shieldCollider.enabled = true;
			if (SingletonBehaviour<InventoryController>.instance.CurrentShield == ShieldType.Long) {
				protectionTime = 2.2f;
			} else if (SingletonBehaviour<InventoryController>.instance.CurrentShield == ShieldType.Permeable) {
				protectionTime = 1.5f;
				isNonPermeableShieldActive = false;
			}
			shieldTimer.SetActive (true);
			// ShieldTimer receives the same duration that this coroutine waits.
			shieldTimer.GetComponent<ShieldTimer> ().TimeLeft = protectionTime;
		} catch (System.Exception ex) {
			Debug.Log (ex.Message + ex.StackTrace);
		}
		yield return new WaitForSeconds (protectionTime);
		try {
			int cnt = shield.transform.childCount;
			for (int i = 0; i < cnt; i++) {
				// Destroy takes effect only at the end of the frame, so child indexes stay valid
				// through this loop. DetachChildren then empties the shield at once.
				Destroy (shield.transform.GetChild (i).gameObject);
			}
			shield.transform.DetachChildren ();
			shieldCollider.enabled = false;
			shield.SetActive (false);
			shieldTimer.SetActive (false);
			shieldWaitWarning.SetActive (false);
			isNonPermeableShieldActive = false;
		} catch (System.Exception ex) {
			Debug.Log (ex.Message + ex.StackTrace);
		}
	}

	/// <summary>
	/// Aims the bow and head from a rotation by keeping only its z and w parts, that is, a turn
	/// about the screen axis. The head gets z halved with the same w, so it turns less than the
	/// bow.
	/// </summary>
	public void ChangeBowRotation (Quaternion q)
	{
		if (!shield.activeSelf || SingletonBehaviour<InventoryController>.instance.CurrentShield == ShieldType.Permeable) {
			playerBow.transform.rotation = new Quaternion (0, 0, q.z, q.w);
			playerHead.transform.rotation = new Quaternion (0, 0, q.z / 2f, q.w);
			// The nocked arrow is moved onto the bow's Arrow child so it follows the aim. This
			// needs activeArrow to exist.
			activeArrow.transform.position = playerBow.transform.Find ("Arrow").transform.position;
		}
	}

	/// <summary>
	/// Spawns a new player arrow at the arrow prefab's start position and plays the sadak animation
	/// at the same time.
	/// </summary>
	void InstantiatePlayerArrow ()
	{
		StartCoroutine (_SadakAnimation ());
		activeArrow = Instantiate (arrowPrefab, arrowStartPos, Quaternion.identity);
		int bindex = (int)SingletonBehaviour<InventoryController>.instance.CurrentBow;
		// The flying arrow's sprite is picked by the current bow, like the nocked arrow's.
		activeArrow.GetComponent<SpriteRenderer> ().sprite = arrowRightSprites [bindex];
		if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Flamed && sfxOn == 0) {			
			activeArrow.GetComponent<AudioSource>().volume = 0;
			playerBow.transform.Find ("Arrow").Find ("fireAnim").GetComponent<AudioSource>().volume = 0;
		}
	}

	/// <summary>
	/// For arrowStartAnimTime seconds, shows a separate start arrow while the bow's right arm, hand
	/// and nocked arrow are hidden. It reads the bow again after the wait, so a bow swapped during
	/// the wait is the one restored.
	/// </summary>
	IEnumerator _SadakAnimation ()
    {
    	int ind = (int)SingletonBehaviour<InventoryController>.instance.CurrentBow;
		pstart = Instantiate (playerStartArrow);
		pstart.transform.Find ("arrow").GetComponent<SpriteRenderer> ().sprite = arrowUpSprites [ind];
		playerBow.transform.Find ("upperArmRight").gameObject.SetActive (false);
		playerBow.transform.Find ("lowerArmRight").gameObject.SetActive (false);		
		playerBow.transform.Find ("handRight").gameObject.SetActive (false);
		playerBow.transform.Find ("Arrow").gameObject.SetActive (false);
		yield return new WaitForSeconds (arrowStartAnimTime);
		Destroy (pstart);
		// After game over the parts stay hidden; _GameOver has already cleared the bow's children.
		if (!isGameOver) {
			playerBow.transform.Find ("upperArmRight").gameObject.SetActive (true);
			playerBow.transform.Find ("lowerArmRight").gameObject.SetActive (true);		
			playerBow.transform.Find ("handRight").gameObject.SetActive (true);		
			playerBow.transform.Find ("Arrow").gameObject.SetActive (true);
		}
    }

	/// <summary>
	/// Adds to the stored coin total and to this session's coinsEarned, then updates the label.
	/// </summary>
	public void CoinAdd (int n)
	{
		int coinCount = EncryptedPlayerPrefs.GetInt ("CoinCount", 0);
		coinCount += n;
		coinsEarned += n;
		coinsText.text = "" + coinCount;
		EncryptedPlayerPrefs.SetInt ("CoinCount", coinCount);
	}

	public void DiamondAdd (int n)
	{
		int dCount = EncryptedPlayerPrefs.GetInt ("DiamondCount", 0);
		dCount += n;
		diamondsText.text = "" + dCount;
		EncryptedPlayerPrefs.SetInt ("DiamondCount", dCount);
		SingletonBehaviour<SoundController>.instance.PlayDiamondBuy ();
	}

	/// <summary>
	/// Removes coins from the stored total only; coinsEarned is left unchanged.
	/// </summary>
	public void CoinRemove (int n)
	{
		int coinCount = EncryptedPlayerPrefs.GetInt ("CoinCount", 0);
		coinCount -= n;
		coinsText.text = "" + coinCount;
		EncryptedPlayerPrefs.SetInt ("CoinCount", coinCount);
	}

	/// <summary>
	/// A head hit costs 100 health. Anyone but the Bogatyr dies at once. A Bogatyr starting at 200
	/// drops to 100, survives and sees the head-shot text; a second head shot kills.
	/// </summary>
	public void HeadShotPlayer (Rigidbody2D rb)
	{
		playerHealth -= 100;
		SingletonBehaviour<SoundController>.instance.PlayHitHeadSound ();
		lastShotPlayerPart = rb;
		if (SingletonBehaviour<InventoryController>.instance.CurrentCharacter != CharacterType.Bogatyr) {
			StartCoroutine (_GameOver ());
		} else {
			if (playerHealth <= 0) {
				StartCoroutine (_GameOver ());
			} else {
				StartCoroutine (_HeadShotTextAnim (player));
			}
		}
	}

	/// <summary>
	/// A body hit costs 50, so two of them take 100 health to 0 and end the game. A surviving
	/// Janissary starts regenerating.
	/// </summary>
	public void BodyShotPlayer (Rigidbody2D rb)
	{
		playerHealth -= 50;
		SingletonBehaviour<SoundController>.instance.PlayHitBodySound ();
		lastShotPlayerPart = rb;
		if (playerHealth <= 0) {
			StartCoroutine (_GameOver ());
		} else {
			if (SingletonBehaviour<InventoryController>.instance.CurrentCharacter == CharacterType.Janissary && !janissaryHealthRegenerating) {
				StartCoroutine (_JanissaryHealthRegenerate ());
			}
		}
	}

	/// <summary>
	/// A leg hit costs 34. From 100, the third hit leaves -2 and ends the game.
	/// </summary>
	public void LegShotPlayer (Rigidbody2D rb)
	{
		playerHealth -= 34;
		SingletonBehaviour<SoundController>.instance.PlayHitLegSound ();
		lastShotPlayerPart = rb;
		if (playerHealth <= 0) {
			StartCoroutine (_GameOver ());
		} else {
			if (SingletonBehaviour<InventoryController>.instance.CurrentCharacter == CharacterType.Janissary && !janissaryHealthRegenerating) {
				StartCoroutine (_JanissaryHealthRegenerate ());
			}
		}
	}

	/// <summary>
	/// Flame does nothing while any shield is up. Otherwise each call costs 1 health and counts as
	/// a body hit for the death animation.
	/// </summary>
	public void DragonFlameCollide ()
	{
		if (shield.activeSelf) {
			return;
		}
		lastShotPlayerPart = player.transform.Find ("body1").GetComponent<Rigidbody2D> ();
		playerHealth -= 1;
		if (playerHealth <= 0) {
			StartCoroutine (_GameOver ());
		} else {
			if (SingletonBehaviour<InventoryController>.instance.CurrentCharacter == CharacterType.Janissary && !janissaryHealthRegenerating) {
				StartCoroutine (_JanissaryHealthRegenerate ());
			}
		}
	}

	public void KillEnemy (int spawnIndex, bool isDragon)
	{
		StartCoroutine (_KillEnemy (spawnIndex, isDragon));
	}

	/// <summary>
	/// The score and the stored kill record change right away. The kill counter and campaign slider
	/// update after 1 second. After 2 seconds the slot is freed and a new wave is tried.
	/// </summary>
	IEnumerator _KillEnemy (int spawnIndex, bool isDragon)
	{
		score += 1;
		SingletonBehaviour<InventoryController>.instance.Add2SingleTotalKills (1);
		int highScore = EncryptedPlayerPrefs.GetInt ("SingleMaxKillStreak", 0);
		// A new best streak is stored and reported to the leaderboard as soon as it is set.
		if (score > highScore) {
			highScore = score;
			SingletonBehaviour<InventoryController>.instance.SetSingleMaxKillStreak (highScore);
			SingletonBehaviour<GPGSController>.instance.ReportScore2Leaderboard (highScore);
		}
		yield return new WaitForSeconds (1f);
		if (!isDragon) {
			StartCoroutine (_KillCountAnim ());
		} 
		if (SingletonBehaviour<InventoryController>.instance.CampaignMode) {
			SingletonBehaviour<CampaignManager>.instance.ChangeSliderValue (score);
		}
		yield return new WaitForSeconds (1f);
		// The check keeps a slot from being listed twice if the same index is reported again.
		if (!availableSpawnIndexes.Contains (spawnIndex)) {
			availableSpawnIndexes.Add (spawnIndex);
		}
		// A wave only spawns when every slot is free, so the next wave appears two seconds after
		// the last enemy of the current one is killed.
		if (!isGameOver) {
			InstantiateActiveEnemies ();
		}
	}

	/// <summary>
	/// Starts a new wave only when every spawn slot is free, then starts a fresh activeEnemies
	/// list. Every enemy needs a free slot, so spawnPoints must hold at least as many points as the
	/// largest wave, which here is five.
	/// </summary>
	void InstantiateActiveEnemies ()
	{	
		if (availableSpawnIndexes.Count == spawnPoints.Length) {
			activeEnemies = new List<GameObject> ();

			if (SingletonBehaviour<InventoryController>.instance.CampaignMode) {
				SingletonBehaviour<CampaignManager>.instance.InstantiateActiveEnemies (score);
			} else {
				// The music change is asked for again at every endless wave from score 20 on.
				if (score >= 20) {
					SingletonBehaviour<BGMusicController>.instance.SinglePlayerAfterLevel10Music ();
				}
				// Each upper bound is inclusive. Scores 0 to 5 give one green, 6 to 12 one yellow,
				// 13 to 20 one red, and 21 to 40 a green and a yellow. At 41 to 70 the wave is
				// three enemies half the time, two 30% of the time and one red the rest.
				if (score <= 5) {
					InstantiateEnemy (enemyGreen);
				} else if (score <= 12) {
					InstantiateEnemy (enemyYellow);
				} else if (score <= 20) {
					InstantiateEnemy (enemyRed);
				} else if (score <= 40) { //20-40
					InstantiateEnemy (enemyGreen);
					InstantiateEnemy (enemyYellow);
				} else if (score <= 70) {//40-70
					float rand = Random.value;
					if (rand < .5f) {
						InstantiateEnemy (enemyGreen);
						InstantiateEnemy (enemyYellow);
						InstantiateEnemy (enemyRed);
					} else if (rand < .8f) {
						InstantiateEnemy (enemyYellow);
						InstantiateEnemy (enemyRed);
					} else {
						InstantiateEnemy (enemyRed);
					}
				} else if (score <= 100) {//70-100
					// Scores 71 to 100 give red, yellow and red half the time, and two reds
					// otherwise. Beyond that: four enemies up to 150, and five from 151 on.
					float rand = Random.value;
					if (rand < .5f) {
						InstantiateEnemy (enemyRed);
						InstantiateEnemy (enemyYellow);
						InstantiateEnemy (enemyRed);
					} else {
						InstantiateEnemy (enemyRed);
						InstantiateEnemy (enemyRed);
					}

				} else if (score <= 125) {//100-125
					InstantiateEnemy (enemyYellow);
					InstantiateEnemy (enemyYellow);
					InstantiateEnemy (enemyRed);
					InstantiateEnemy (enemyRed);
				} else if (score <= 150) {//125-150
					InstantiateEnemy (enemyRed);
					InstantiateEnemy (enemyRed);
					InstantiateEnemy (enemyRed);
					InstantiateEnemy (enemyRed);
				} else if (score <= 250) {//150-250
					InstantiateEnemy (enemyYellow);
					InstantiateEnemy (enemyRed);
					InstantiateEnemy (enemyRed);
					InstantiateEnemy (enemyRed);
					InstantiateEnemy (enemyRed);
				} else if (score > 250) {//250+
					InstantiateEnemy (enemyRed);
					InstantiateEnemy (enemyRed);
					InstantiateEnemy (enemyRed);
					InstantiateEnemy (enemyRed);
					InstantiateEnemy (enemyRed);
				}
			}
		}

	}

	/// <summary>
	/// Pops the kill counter up from 0.3 scale while fading it in over 0.1 seconds, then fades it
	/// out after half a second.
	/// </summary>
	IEnumerator _KillCountAnim ()
	{
		killCountText.gameObject.transform.localScale = new Vector3 (.3f, .3f, 1f);
		killCountText.text = "" + score;
		LeanTween.alphaText (killCountText.rectTransform, 1f, 0.1f);
		LeanTween.scale (killCountText.gameObject, new Vector3 (1f, 1f, 1f), .5f).setEaseOutQuart ();			
		yield return new WaitForSeconds (0.5f);
		LeanTween.alphaText (killCountText.rectTransform, 0f, 0.3f);
		yield return new WaitForSeconds (0.3f);
	}

	/// <summary>
	/// Used for campaign waves: each listed name spawns its own prefab, and any other string spawns
	/// nothing.
	/// </summary>
	public void InstantiateCampaignEnemy (string type)
	{
		if (type == "green") {
			InstantiateEnemy (enemyGreen);
		} else if (type == "yellow") {
			InstantiateEnemy (enemyYellow);
		} else if (type == "red") {
			InstantiateEnemy (enemyRed);
		} else if (type == "janissary") {
			InstantiateEnemy (enemyJanissary);
		} else if (type == "bogatyr") {
			InstantiateEnemy (enemyBogatyr);
		} else if (type == "templar") {
			InstantiateEnemy (enemyTemplar);
		}

    }

    /// <summary>
    /// Puts one enemy in a free slot and gives the player back a full set of shield raises. A
    /// random free slot is drawn even when a saved slot overrides it, so at least one slot must be
    /// free.
    /// </summary>
    void InstantiateEnemy (GameObject enemyPrefab)
	{        
		int sRand = GetRandomSpawnPointIndex ();
		if (loadSPIs.Count > 0) {
			sRand = loadSPIs [0];
			loadSPIs.RemoveAt (0);
		}
		Vector3 pos = spawnPoints [sRand].position;
		GameObject go = Instantiate (enemyPrefab, pos, Quaternion.identity);
		activeEnemies.Add (go);
		go.GetComponent<EnemyBehaviour> ().SpawnPointIndex = sRand;
		// Removing the used slot is what keeps InstantiateActiveEnemies from starting another wave
		// while this enemy lives.
		availableSpawnIndexes.Remove (sRand);
		enemyInstantiateTime = Time.time;
		// Every spawn resets shield raises: 1, or 2 for the Templar. Any shield still up is
		// dropped.
		shieldUse = 1;
		if (SingletonBehaviour<InventoryController>.instance.CurrentCharacter == CharacterType.Templar) {			
			shieldUse = 2;
			shieldImage2.gameObject.SetActive (true);
		}
		shieldImage.gameObject.SetActive (true);
		shield.SetActive (false);
		shieldCollider.enabled = false;
	}

	/// <summary>
	/// Picks a free slot uniformly. With free slots [0, 2, 3] and a draw of 1, the result is slot
	/// 2.
	/// </summary>
	int GetRandomSpawnPointIndex ()
	{
		int rand = Random.Range (0, availableSpawnIndexes.Count);
		return availableSpawnIndexes [rand];
	}

	/// <summary>
	/// BowEmpty and the BowPull methods swap the bow object for the prefab of each draw stage.
	/// While a non-permeable shield is up they do nothing, so the shield pose is kept. Each one
	/// also redoes the nocked arrow's sprite and its flamed or strong effect.
	/// </summary>
	public void BowEmpty ()
	{
		if (!shield.activeSelf || SingletonBehaviour<InventoryController>.instance.CurrentShield == ShieldType.Permeable) {			
			Destroy (playerBow);
			playerBow = Instantiate (playerBowPrefabs [0]);
			playerBow.GetComponent<SpriteRenderer> ().sprite = emptyBow;
			int ind = (int)SingletonBehaviour<InventoryController>.instance.CurrentBow;
			playerBow.transform.Find ("Arrow").GetComponent<SpriteRenderer> ().sprite = arrowUpSprites [ind];
			if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Flamed) {
				playerBow.transform.Find ("Arrow").Find ("fireAnim").gameObject.SetActive (true);
				if (sfxOn == 0) {
					playerBow.transform.Find ("Arrow").Find ("fireAnim").GetComponent<AudioSource> ().volume = 0;
				}
			} else if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Strong) {
				playerBow.transform.Find ("Arrow").Find ("strongAnim").gameObject.SetActive (true);
			}
			// The bow at rest also resets the head's aim.
			playerHead.transform.rotation = Quaternion.identity;
		} 
	}

	public void BowPull1 ()
	{
		if (!shield.activeSelf || SingletonBehaviour<InventoryController>.instance.CurrentShield == ShieldType.Permeable) {			
			Destroy (playerBow);
			// A Chukonu uses its own prefab at the first stage and prefab 3 at stages two and
			// three. Other bows use prefabs 0 to 3 in order.
			if (SingletonBehaviour<InventoryController>.instance.CurrentBow == BowType.Chukonu) {
				playerBow = Instantiate (playerBowChukonu);
			} else {
				playerBow = Instantiate (playerBowPrefabs [0]);
			}
			playerBow.GetComponent<SpriteRenderer> ().sprite = bow1;
			int ind = (int)SingletonBehaviour<InventoryController>.instance.CurrentBow;
			playerBow.transform.Find ("Arrow").GetComponent<SpriteRenderer> ().sprite = arrowUpSprites [ind];
			if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Flamed) {
				playerBow.transform.Find ("Arrow").Find ("fireAnim").gameObject.SetActive (true);
				if (sfxOn == 0) {
					playerBow.transform.Find ("Arrow").Find ("fireAnim").GetComponent<AudioSource> ().volume = 0;
				}
			} else if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Strong) {
				playerBow.transform.Find ("Arrow").Find ("strongAnim").gameObject.SetActive (true);
			}
		} 
	}

	public void BowPull2 ()
	{
		if (!shield.activeSelf || SingletonBehaviour<InventoryController>.instance.CurrentShield == ShieldType.Permeable) {
			
			Destroy (playerBow);
			if (SingletonBehaviour<InventoryController>.instance.CurrentBow == BowType.Chukonu) {
				playerBow = Instantiate (playerBowPrefabs [3]);
			} else {
				playerBow = Instantiate (playerBowPrefabs [1]);
			}
			playerBow.GetComponent<SpriteRenderer> ().sprite = bow2;
			int ind = (int)SingletonBehaviour<InventoryController>.instance.CurrentBow;
			playerBow.transform.Find ("Arrow").GetComponent<SpriteRenderer> ().sprite = arrowUpSprites [ind];
			if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Flamed) {
				playerBow.transform.Find ("Arrow").Find ("fireAnim").gameObject.SetActive (true);
				if (sfxOn == 0) {
					playerBow.transform.Find ("Arrow").Find ("fireAnim").GetComponent<AudioSource> ().volume = 0;
				}
			} else if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Strong) {
				playerBow.transform.Find ("Arrow").Find ("strongAnim").gameObject.SetActive (true);
			}
		} 
	}

	public void BowPull3 ()
	{
		if (!shield.activeSelf || SingletonBehaviour<InventoryController>.instance.CurrentShield == ShieldType.Permeable) {
			Destroy (playerBow);
			if (SingletonBehaviour<InventoryController>.instance.CurrentBow == BowType.Chukonu) {
				playerBow = Instantiate (playerBowPrefabs [3]);
			} else {
				playerBow = Instantiate (playerBowPrefabs [2]);
			}
			playerBow.GetComponent<SpriteRenderer> ().sprite = bow3;
			int ind = (int)SingletonBehaviour<InventoryController>.instance.CurrentBow;
			playerBow.transform.Find ("Arrow").GetComponent<SpriteRenderer> ().sprite = arrowUpSprites [ind];
			if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Flamed) {
				playerBow.transform.Find ("Arrow").Find ("fireAnim").gameObject.SetActive (true);
				if (sfxOn == 0) {
					playerBow.transform.Find ("Arrow").Find ("fireAnim").GetComponent<AudioSource> ().volume = 0;
				}
			} else if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Strong) {
				playerBow.transform.Find ("Arrow").Find ("strongAnim").gameObject.SetActive (true);
			}
		} 
	}

	public void BowPull4 ()
	{
		if (!shield.activeSelf || SingletonBehaviour<InventoryController>.instance.CurrentShield == ShieldType.Permeable) {			
			Destroy (playerBow);
			playerBow = Instantiate (playerBowPrefabs [3]);
			playerBow.GetComponent<SpriteRenderer> ().sprite = bow4;
			int ind = (int)SingletonBehaviour<InventoryController>.instance.CurrentBow;
			playerBow.transform.Find ("Arrow").GetComponent<SpriteRenderer> ().sprite = arrowUpSprites [ind];
			if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Flamed) {
				playerBow.transform.Find ("Arrow").Find ("fireAnim").gameObject.SetActive (true);
				if (sfxOn == 0) {
					playerBow.transform.Find ("Arrow").Find ("fireAnim").GetComponent<AudioSource> ().volume = 0;
				}
			} else if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Strong) {
				playerBow.transform.Find ("Arrow").Find ("strongAnim").gameObject.SetActive (true);
			}
		} 
	}

	/// <summary>
	/// Called by _ShieldActive for non-permeable shields. It runs whatever the shield state is, so
	/// the bow can switch to the shield pose prefab while the BowPull methods are held off.
	/// </summary>
	public void BowPullShieldActive ()
	{		
		Destroy (playerBow);
		playerBow = Instantiate (playerBowPrefabs [4]);
		playerBow.GetComponent<SpriteRenderer> ().sprite = bow4;
		int ind = (int)SingletonBehaviour<InventoryController>.instance.CurrentBow;
		playerBow.transform.Find ("Arrow").GetComponent<SpriteRenderer> ().sprite = arrowUpSprites [ind];
		if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Flamed) {
			playerBow.transform.Find ("Arrow").Find ("fireAnim").gameObject.SetActive (true);
			if (sfxOn == 0) {				
				playerBow.transform.Find ("Arrow").Find ("fireAnim").GetComponent<AudioSource> ().volume = 0;
			}
		} else if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Strong) {
			playerBow.transform.Find ("Arrow").Find ("strongAnim").gameObject.SetActive (true);
		}
	}

	/// <summary>
	/// Shows the headshotText child of the given object, scaling it up from nothing over half a
	/// second, then hides it. It runs on the player or on the ragdoll copy.
	/// </summary>
	IEnumerator _HeadShotTextAnim (GameObject go)
	{
		GameObject text = go.transform.Find ("headshotText").gameObject;
		text.SetActive (true);
		text.transform.localScale = new Vector3 (0f, 0f, 0f);
		LeanTween.scale (text, new Vector3 (1f, 1f, 1f), .5f).setEaseOutBack ();
		yield return new WaitForSeconds (.5f);
		text.SetActive (false);
	}

	/// <summary>
	/// Counts 3, 2, 1, one second apart, 3 seconds in all. The 3-second waits in Start and
	/// _ContinueGame match this.
	/// </summary>
	IEnumerator _Anim321 ()
	{
		StartCoroutine (_Anim321Part ("3"));
		yield return new WaitForSeconds (1f);
		StartCoroutine (_Anim321Part ("2"));
		yield return new WaitForSeconds (1f);
		StartCoroutine (_Anim321Part ("1"));
		yield return new WaitForSeconds (1f);
	}

	IEnumerator _Anim321Part (string text)
	{
		// Each number grows from 0.3 scale while fading in. After 0.7 seconds a tick sounds and
		// the number fades out over 0.3 seconds.
		countDownText.gameObject.transform.localScale = new Vector3 (.3f, .3f, 1f);
		countDownText.text = text;
		LeanTween.alphaText (countDownText.rectTransform, 1f, 0.1f);
		LeanTween.scale (countDownText.gameObject, new Vector3 (1f, 1f, 1f), .7f).setEaseOutQuart ();		
		yield return new WaitForSeconds (.7f);
		SingletonBehaviour<SoundController>.instance.PlayCountDownSound ();
		LeanTween.alphaText (countDownText.rectTransform, 0f, 0.3f);
		yield return new WaitForSeconds (0.3f);
	}

	IEnumerator _GameOver ()
	{
		// The guard keeps several hits in one moment from running the death sequence twice.
		if (isGameOver) {
			yield break;
		}
		isGameOver = true;
		CancelInvoke ("InstantiateGift");
		shield.SetActive (false);

		SingletonBehaviour<InventoryController>.instance.Add2SingleTotalDeaths (1);

		//copy player 
		playerCopy = Instantiate (player);
		player.SetActive (false);
		if (lastShotPlayerPart.gameObject.name == "head") {
			StartCoroutine (_HeadShotTextAnim (playerCopy));
		}
		playerCopy.transform.Find ("upperArmRight").gameObject.SetActive (true);
		playerCopy.transform.Find ("lowerArmRight").gameObject.SetActive (true);
		playerCopy.transform.Find ("handRight").gameObject.SetActive (true);
		playerCopy.transform.Find ("upperArmLeft").gameObject.SetActive (true);
		playerCopy.transform.Find ("lowerArmLeft").gameObject.SetActive (true);
		playerCopy.transform.Find ("handLeft").gameObject.SetActive (true);
		for (int i = 0; i < playerBow.transform.childCount; i++) {
			playerBow.transform.GetChild (i).gameObject.SetActive (false);
		}
		// Turning off kinematic lets the bow drop; BowEmpty in _ContinueGame later replaces this
		// bow with a new instance.
		playerBow.GetComponent<Rigidbody2D> ().isKinematic = false;
		Destroy(pstart);
		SingletonBehaviour<SoundController>.instance.PlayDeathPlayerSound ();
		if (playerCopy.transform.Find ("head").Find ("helmet")) {
			playerCopy.transform.Find ("head").Find ("helmet").GetComponent<PolygonCollider2D> ().enabled = false;
		}
		Rigidbody2D[] rbs = playerCopy.GetComponentsInChildren<Rigidbody2D> ();
		for (int i = 0; i < rbs.Length; i++) {
			// Enemy arrows stuck in the copy are left as they are. A Bogatyr's helmet is skipped
			// and stays kinematic.
			if (rbs [i].gameObject.tag != "EnemyArrow") {
				if (SingletonBehaviour<InventoryController>.instance.CurrentCharacter == CharacterType.Bogatyr) {				
					if (rbs [i].gameObject.name == "helmet") {
						continue;
					}
				}
				rbs [i].isKinematic = false;
				rbs [i].AddForce (new Vector2 (Random.Range (-50f, -100f), 0f));
				// lastShotPlayerPart belongs to the hidden original, so it is swapped for the
				// copy's part with the same name before the final push.
				if (rbs [i].gameObject.name == lastShotPlayerPart.gameObject.name) {
					lastShotPlayerPart = rbs [i];
				}
			}
		}
		// Every part of the copy gets a random push of 50 to 100 to the left; the part that was
		// hit also gets 800.
		lastShotPlayerPart.AddForce (new Vector2 (-800f, 0));

		yield return new WaitForSeconds (.5f);

		SingletonBehaviour<BGMusicController>.instance.VolumeOff ();
		if (SingletonBehaviour<InventoryController>.instance.CampaignMode) {
			SingletonBehaviour<SoundController>.instance.PlayCampaignDefeatSound ();
		} else {
			SingletonBehaviour<SoundController>.instance.PlayDefeatSound ();
		}

		// The continue offer appears 2 seconds after death, once the copy has been removed.
		yield return new WaitForSeconds (1.5f);
		Destroy (playerCopy);
		ContinueScreenActivate ();
	}

	/// <summary>
	/// Shows the continue offer with a 3-second timer. After the first revive the video option is
	/// hidden and the coin button moves to the center.
	/// </summary>
	public void ContinueScreenActivate ()
	{
		continueScreen.SetActive (true);
		continueSlider.value = 3f;

		if (continueCnt > 0f) {
			continueVideoAdButton.SetActive (false);
			Vector3 tmp = continuePayCoinButton.transform.localPosition;
			continuePayCoinButton.transform.localPosition = new Vector3 (0, tmp.y, tmp.z);
		}
		// The coin price doubles with each revive: 250 at first, then 500, then 1000 once two
		// revives are used.
		int convalue = (int)(Mathf.Pow (2, continueCnt) * 250);

		continuePayCoinText.text = "" + convalue;

	}

	/// <summary>
	/// Ends the round on screen. It hides the continue and x2 screens, removes campaign state, adds
	/// play time to the stats and fills in the summary labels.
	/// </summary>
	public void GameOverScreenShow ()
	{
		continueScreen.SetActive (false);
		x2CoinsScreen.SetActive (false);
		gameoverScreen.SetActive (true);
		int showAd = EncryptedPlayerPrefs.GetInt ("ShowAd", 0);
		// The banner is hidden only when ShowAd is 1 and FirebaseController's BannerAdValue is
		// true; _ContinueGame shows it again under the same test.
		if (showAd == 1 && SingletonBehaviour<FirebaseController>.instance.BannerAdValue) {
			SingletonBehaviour<AdmobController>.instance.BannerHide ();
		}
		if (SingletonBehaviour<InventoryController>.instance.CampaignMode) {
			SingletonBehaviour<UIMain>.instance.DiscardCampaignState ();
		}
		int ptime = (int)(Time.time - playTimeStart);
		SingletonBehaviour<InventoryController>.instance.Add2HoursPlayed (ptime);
		System.TimeSpan time = System.TimeSpan.FromSeconds (ptime);
		// Only the hours part of the TimeSpan is shown, and it wraps after 23. For example, 3725
		// seconds shows as 01:02:05.
		string str = string.Format ("{0:D2}:{1:D2}:{2:D2}", time.Hours, time.Minutes, time.Seconds);
		int highscore = EncryptedPlayerPrefs.GetInt ("SingleMaxKillStreak", 0);
		SingletonBehaviour<GPGSController>.instance.ReportScore2Leaderboard (highscore);
		totalKillsText.text = LocalizationManager.Instance.GetText ("TOTAL_KILLS") + score;
		highScoreText.text = LocalizationManager.Instance.GetText ("HIGHSCORE") + highscore;
		coinsEarnedText.text = LocalizationManager.Instance.GetText ("COINS_EARNED") + coinsEarned;
		timePlayedText.text = LocalizationManager.Instance.GetText ("TIME_PLAYED") + str;

	}

	public void ReplayKitStopRecording ()
	{
	}

	public void X2CoinsScreenShow ()
	{
		continueScreen.SetActive (false);
		x2CoinsScreen.SetActive (true);
		// The earned amount sits between two localized pieces of text.
		x2CoinsText.text = LocalizationManager.Instance.GetText ("WATCH_VIDEO_1") + coinsEarned + LocalizationManager.Instance.GetText ("WATCH_VIDEO_2");
	}

	/// <summary>
	/// Hides the continue screen and starts one of three paths: a rewarded video, paying coins, or
	/// a popup offering diamonds for the missing coins. The video path counts the revive here, but
	/// the match does not resume in this method.
	/// </summary>
	public void ContinueGame (bool videoAd)
	{
		ContinueScreen.SetActive (false);
		int coinCount = EncryptedPlayerPrefs.GetInt ("CoinCount", 0);

		if (videoAd) {			
			continueCnt += 1f;
			SingletonBehaviour<UnityAdsManager>.instance.ShowRewardedAd ();
			Answers.LogCustom("SinglePlayer", new Dictionary<string, object> { {"Button", "Revive Ad"} });
		} else {
			int convalue = (int)(Mathf.Pow (2, continueCnt) * 250);
			if (coinCount >= convalue) {
				CoinRemove (convalue);
				continueCnt += 1f;
				StartCoroutine (_ContinueGame ());
				string cstr = "" + convalue;
				// The logged label is exact up to 256000, the price after ten revives. From the
				// eleventh revive on, 512000 and above, it is logged as "+256000".
				if (convalue > 256000) {
					cstr = "+256000";
				}
				Answers.LogCustom("SinglePlayer", new Dictionary<string, object> { {"Button", "Revive money " + cstr} });
			} else {
				SingletonBehaviour<UIMain>.instance.Diamonds4CoinsPopupShow (convalue);
			}

		}
	}

	/// <summary>
	/// Paying coinsEarned again doubles the round's payout. CoinAdd also raises coinsEarned, so 120
	/// earned pays 120 more and the summary shows 240.
	/// </summary>
	public void GiveX2CoinsAfterUnityAd ()
	{					
		CoinAdd (coinsEarned);
		GameOverScreenShow ();

	}

	/// <summary>
	/// Unlike the coin and diamond paths, this does not raise continueCnt; ContinueGame already
	/// counted the video revive before the ad.
	/// </summary>
	public void ContinueGameAfterUnityAd ()
	{				
		StartCoroutine (_ContinueGame ());
	}

	public void ContinueGameAfterDiamondPayment ()
	{
		continueCnt += 1f;
		StartCoroutine (_ContinueGame ());
	}

	/// <summary>
	/// Brings the player back after the countdown. It clears stuck arrows and blood, resets the
	/// bow, shield, gifts, health and helmet, and tries a new wave.
	/// </summary>
	IEnumerator _ContinueGame ()
	{
		continueScreen.SetActive (false);
		StartCoroutine (_Anim321 ());
		yield return new WaitForSeconds (3f);
		isGameOver = false;
		isGamePaused = false;
		// Enemies still standing get their arrows reset, and dragons start flaming again.
		ResetEnemyArrows ();
		player.SetActive (true);
		for (int j = 0; j < player.transform.childCount; j++) {
			Transform child = player.transform.GetChild (j);
			if (child.childCount > 0) {
				// Only grandchildren of the player are checked, that is, objects attached to its
				// body parts. Destroy is deferred, so the indexes stay valid during the loop.
				for (int k = 0; k < child.childCount; k++) {
					GameObject arrHitIm = child.GetChild (k).gameObject;
					if (arrHitIm.tag == "EnemyArrow" || arrHitIm.tag == "BloodPS") {
						Destroy (arrHitIm);
					}
				}
			}
		}
		BowEmpty ();
		shieldUse = 1;
		if (SingletonBehaviour<InventoryController>.instance.CurrentCharacter == CharacterType.Templar) {			
			shieldUse = 2;
			shieldImage2.gameObject.SetActive (true);
		}
		shield.SetActive (false);
		shieldImage.gameObject.SetActive (true);
		InvokeRepeating ("InstantiateGift", 10f, 10f);
		// Health goes back to full, not to its value before death.
		playerHealth = 100;
		if (SingletonBehaviour<InventoryController>.instance.CurrentCharacter == CharacterType.Bogatyr) {
			playerHealth = 200;
		}
		playerHealthSlider.maxValue = playerHealth;
		if (!player.transform.Find ("head").Find ("helmet")) {
			CreateNewHelmet ();
		}
		int musicOn = EncryptedPlayerPrefs.GetInt ("MusicOn", 1);
		if (musicOn == 1) {
			SingletonBehaviour<BGMusicController>.instance.VolumeOn ();
		}
		// A wave spawns only if every slot is free; otherwise the surviving enemies simply carry
		// on.
		InstantiateActiveEnemies ();
		int showAd = EncryptedPlayerPrefs.GetInt ("ShowAd", 0);
		if (showAd == 1 && SingletonBehaviour<FirebaseController>.instance.BannerAdValue) {
			SingletonBehaviour<AdmobController>.instance.BannerShow ();
		}
	}

	/// <summary>
	/// Destroyed entries test false and are skipped. An enemy with both components gets both
	/// resets.
	/// </summary>
	public void ResetEnemyArrows ()
	{
		for (int i = 0; i < activeEnemies.Count; i++) {			
			if (activeEnemies [i] && activeEnemies [i].GetComponent<EnemyBehaviour> ()) {
				activeEnemies [i].GetComponent<EnemyBehaviour> ().ResetEnemyArrow ();
			}
			if (activeEnemies[i] && activeEnemies[i].GetComponent<DragonBehaviour>()) {
				activeEnemies[i].GetComponent<DragonBehaviour>().InvokeFlame();
			}
		}
	}

	/// <summary>
	/// Restores an endless match from EncryptedPlayerPrefs; any missing key falls back to the
	/// default given in its call. Saved enemy slots are only queued in loadSPIs, while saved enemy
	/// arrows are rebuilt at once at their position and velocity.
	/// </summary>
	void LoadState ()
	{
		score = EncryptedPlayerPrefs.GetInt ("StateScore", 1);
		playerHealth = EncryptedPlayerPrefs.GetInt ("StatePlayerHealth", 100);
		coinsEarned = EncryptedPlayerPrefs.GetInt ("StateCoinsEarned", 0);
		continueCnt = EncryptedPlayerPrefs.GetFloat ("StateContCnt", 0);
		int numOfEnemies = EncryptedPlayerPrefs.GetInt ("StateNumOfEnemies", 0);
		for (int i = 0; i < numOfEnemies; i++) {
			int sp = EncryptedPlayerPrefs.GetInt ("StateEnemy" + i + "SPI", 0);
			loadSPIs.Add (sp);
		}
		int numOfEnemyArrows = EncryptedPlayerPrefs.GetInt ("StateNumOfEnemyArrows", 0);
		for (int i = 0; i < numOfEnemyArrows; i++) {
			float px = EncryptedPlayerPrefs.GetFloat ("StateEnemyArrow" + i + "PosX", 0);
			float py = EncryptedPlayerPrefs.GetFloat ("StateEnemyArrow" + i + "PosY", 0);
			float vx = EncryptedPlayerPrefs.GetFloat ("StateEnemyArrow" + i + "VelX", 0);
			float vy = EncryptedPlayerPrefs.GetFloat ("StateEnemyArrow" + i + "VelY", 0);
			Vector3 pos = new Vector3 (px, py, 1f);
			Vector2 vel = new Vector2 (vx, vy);
			// The arrow is turned toward its velocity, keeping only the z and w parts of the
			// rotation as ChangeBowRotation does.
			Quaternion q = Quaternion.LookRotation (vel, transform.TransformDirection (Vector3.up));
			GameObject go = Instantiate (enemyArrowStatePrefab, pos, new Quaternion (0, 0, q.z, q.w));
			go.GetComponent<Rigidbody2D> ().velocity = vel;
		}
	}

	/// <summary>
	/// Writes the endless match under the State keys. Keys left from an earlier, larger save stay
	/// in storage but are never read, because loading reads only as many as the stored counts say.
	/// </summary>
	public void SaveState ()
	{
		EncryptedPlayerPrefs.SetInt ("StateScore", score);
		EncryptedPlayerPrefs.SetInt ("StatePlayerHealth", playerHealth);
		EncryptedPlayerPrefs.SetInt ("StateCoinsEarned", coinsEarned);
		EncryptedPlayerPrefs.SetFloat ("StateContCnt", continueCnt);
		// Live enemies are saved under consecutive indexes, so their slots come back in the same
		// order that InstantiateEnemy uses when loading.
		int enemyCnt = 0;
		for (int i = 0; i < activeEnemies.Count; i++) {
			if (activeEnemies [i] && activeEnemies [i].GetComponent<EnemyBehaviour> ()) {
				int sp = activeEnemies [i].GetComponent<EnemyBehaviour> ().SpawnPointIndex;
				EncryptedPlayerPrefs.SetInt ("StateEnemy" + enemyCnt + "SPI", sp);
				enemyCnt += 1;
			}
		}
		EncryptedPlayerPrefs.SetInt ("StateNumOfEnemies", enemyCnt);

		GameObject[] eas = GameObject.FindGameObjectsWithTag ("EnemyArrow");
		Debug.Log ("eas length:  " + eas.Length);
		int cnt = 0;
		for (int i = 0; i < eas.Length; i++) {

			// Only enemy arrows with a non-kinematic body are saved; kinematic ones are skipped.
			Rigidbody2D rb = eas [i].GetComponent<Rigidbody2D> ();
			if (rb.isKinematic ==false) {
				EncryptedPlayerPrefs.SetFloat ("StateEnemyArrow" + cnt + "PosX", rb.transform.position.x);
				EncryptedPlayerPrefs.SetFloat ("StateEnemyArrow" + cnt + "PosY", rb.transform.position.y);
				EncryptedPlayerPrefs.SetFloat ("StateEnemyArrow" + cnt + "VelX", rb.velocity.x);
				EncryptedPlayerPrefs.SetFloat ("StateEnemyArrow" + cnt + "VelY", rb.velocity.y);
				cnt += 1;
			}
		}
		Debug.Log ("save cnt:  " + cnt);
		EncryptedPlayerPrefs.SetInt ("StateNumOfEnemyArrows", cnt);
	}

	/// <summary>
	/// Same as LoadState but with the StateCampaign keys. Start calls it only when the saved,
	/// unlocked and current campaign levels all match.
	/// </summary>
	void LoadStateCampaign ()
	{
		score = EncryptedPlayerPrefs.GetInt ("StateCampaignScore", 1);
		playerHealth = EncryptedPlayerPrefs.GetInt ("StateCampaignPlayerHealth", 100);
		coinsEarned = EncryptedPlayerPrefs.GetInt ("StateCampaignCoinsEarned", 0);
		continueCnt = EncryptedPlayerPrefs.GetFloat ("StateCampaignContCnt", 0);
		int numOfEnemies = EncryptedPlayerPrefs.GetInt ("StateCampaignNumOfEnemies", 0);
		for (int i = 0; i < numOfEnemies; i++) {
			int sp = EncryptedPlayerPrefs.GetInt ("StateCampaignEnemy" + i + "SPI", 0);
			loadSPIs.Add (sp);
		}
		int numOfEnemyArrows = EncryptedPlayerPrefs.GetInt ("StateCampaignNumOfEnemyArrows", 0);
		for (int i = 0; i < numOfEnemyArrows; i++) {
			float px = EncryptedPlayerPrefs.GetFloat ("StateCampaignEnemyArrow" + i + "PosX", 0);
			float py = EncryptedPlayerPrefs.GetFloat ("StateCampaignEnemyArrow" + i + "PosY", 0);
			float vx = EncryptedPlayerPrefs.GetFloat ("StateCampaignEnemyArrow" + i + "VelX", 0);
			float vy = EncryptedPlayerPrefs.GetFloat ("StateCampaignEnemyArrow" + i + "VelY", 0);
			Vector3 pos = new Vector3 (px, py, 1f);
			Vector2 vel = new Vector2 (vx, vy);
			Quaternion q = Quaternion.LookRotation (vel, transform.TransformDirection (Vector3.up));
			GameObject go = Instantiate (enemyArrowStatePrefab, pos, new Quaternion (0, 0, q.z, q.w));
			go.GetComponent<Rigidbody2D> ().velocity = vel;
		}
	}

	/// <summary>
	/// Same as SaveState but with the StateCampaign keys, so a campaign save and an endless save
	/// can both be kept.
	/// </summary>
	public void SaveStateCampaign ()
	{
		EncryptedPlayerPrefs.SetInt ("StateCampaignScore", score);
		EncryptedPlayerPrefs.SetInt ("StateCampaignPlayerHealth", playerHealth);
		EncryptedPlayerPrefs.SetInt ("StateCampaignCoinsEarned", coinsEarned);
		EncryptedPlayerPrefs.SetFloat ("StateCampaignContCnt", continueCnt);
		// Destroyed enemies and those without EnemyBehaviour are skipped; the count is the number
		// written.
		int enemyCnt = 0;
		for (int i = 0; i < activeEnemies.Count; i++) {
			if (activeEnemies [i] && activeEnemies [i].GetComponent<EnemyBehaviour> ()) {
				int sp = activeEnemies [i].GetComponent<EnemyBehaviour> ().SpawnPointIndex;
				EncryptedPlayerPrefs.SetInt ("StateCampaignEnemy" + enemyCnt + "SPI", sp);
				enemyCnt += 1;
			}
		}
		EncryptedPlayerPrefs.SetInt ("StateCampaignNumOfEnemies", enemyCnt);

		// As in SaveState, only enemy arrows whose body is not kinematic are written, numbered
		// from 0.
		GameObject[] eas = GameObject.FindGameObjectsWithTag ("EnemyArrow");
		Debug.Log ("eas length:  " + eas.Length);
		int cnt = 0;
		for (int i = 0; i < eas.Length; i++) {

			Rigidbody2D rb = eas [i].GetComponent<Rigidbody2D> ();
			if (rb.isKinematic == false) {
				EncryptedPlayerPrefs.SetFloat ("StateCampaignEnemyArrow" + cnt + "PosX", rb.transform.position.x);
				EncryptedPlayerPrefs.SetFloat ("StateCampaignEnemyArrow" + cnt + "PosY", rb.transform.position.y);
				EncryptedPlayerPrefs.SetFloat ("StateCampaignEnemyArrow" + cnt + "VelX", rb.velocity.x);
				EncryptedPlayerPrefs.SetFloat ("StateCampaignEnemyArrow" + cnt + "VelY", rb.velocity.y);			
				cnt += 1;
			}
		}
		Debug.Log ("save cnt:  " + cnt);
		EncryptedPlayerPrefs.SetInt ("StateCampaignNumOfEnemyArrows", cnt);
	}

	/// <summary>
	/// Turns the background music back on when the game manager is destroyed, if music is enabled.
	/// </summary>
	void OnDestroy ()
	{		
		int musicOn = EncryptedPlayerPrefs.GetInt ("MusicOn", 1);
		if (musicOn == 1) {
			SingletonBehaviour<BGMusicController>.instance.VolumeOn ();
		}
		// A match that ended was counted by GameOverScreenShow or CampaignManager.LevelPassed.
		if (!isGameOver) {
			int ptime = (int)(Time.time - playTimeStart);
			SingletonBehaviour<InventoryController>.instance.Add2HoursPlayed (ptime);
		}
	}
}
