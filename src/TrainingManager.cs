/*
 * Runs the training scene: it spawns a samanAdam target at a random spawn point, keeps an arrow
 * ready on the bow, and swaps bow prefabs as the draw goes on. Update reads touches on the right
 * side of the world to raise a timed shield, and each raise spends a charge from shieldUse. Update
 * also spawns a new arrow once the current one reports isThrown. The hit methods lower
 * samanHealth, and at zero _KillSaman fades, destroys and respawns the target; the dying flag
 * blocks damage and input while that runs. UITraining pushes equipment choices in through the
 * public setters and the Button methods, and this class reads UITraining's sprite tables and
 * shield icons back.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TrainingManager : SingletonBehaviour<TrainingManager>
{
    [SerializeField]
    private GameObject samanAdamPrefab;
    [SerializeField]
    private Transform[] spawnPoints;
    [SerializeField]
    private GameObject player;
    [SerializeField]
    private GameObject playerBow;
    [SerializeField]
    private GameObject playerStartArrow;
    [SerializeField]
    private GameObject[] arrowPrefabs;
    [SerializeField]
    private GameObject[] playerBowPrefabs;
    [SerializeField]
    private GameObject playerBowChukonu;
    [SerializeField]
    private Sprite[] arrowRightSprites;
    [SerializeField]
    private GameObject playerHead;
    [SerializeField]
    private Slider samanHealthSlider;
    [SerializeField]
    private GameObject shield;
    [SerializeField]
    private GameObject shieldTimer;
    [SerializeField]
    private GameObject shieldWaitWarning;
    [SerializeField]
    private GameObject shieldPS;


    /// <summary>
    /// Prefab for the next arrow; ChangeArrowType picks it from arrowPrefabs by ArrowType value, so
    /// that array's order must follow the enum.
    /// </summary>
    private GameObject arrowPrefab;
    private GameObject samanAdam;
    /// <summary>
    /// Arrow currently sitting on the bow; Update replaces it once it is thrown.
    /// </summary>
    private GameObject activeArrow;
    /// <summary>
    /// -1 keeps the prefabs' own sprites; otherwise it indexes arrowRightSprites and UITraining's
    /// bow and arrow sprite tables, and ButtonBows sets it to the bow index minus 1.
    /// </summary>
    private int activeArrowSpriteIndex;

    private CharacterType currentCharacter;
    private BowType currentBow;
    private ArrowType currentArrow;
    private ShieldType currentShield;

    private CircleCollider2D shieldCollider;
    /// <summary>
    /// True while _KillSaman runs; Update and Shot return early so the target can't be killed
    /// twice.
    /// </summary>
    private bool dying;
    /// <summary>
    /// Seconds the start-arrow animation lasts, during which the bow's right arm and arrow are
    /// hidden.
    /// </summary>
    private float arrowStartAnimTime = 1f;
    /// <summary>
    /// Keeps a second _SadakAnimation from starting while one is still running.
    /// </summary>
    private bool isSadakAnimPlaying;
    /// <summary>
    /// True only during a shield that isn't Permeable.
    /// </summary>
    private bool isNonPermeableShieldActive;
    private bool isGamePaused;

    /// <summary>
    /// Each shield touch takes one, and InstantiateSamanAdam refills it for every new target.
    /// </summary>
    private int shieldUse = 1; // normal karakterde 1, Templar'da 2

    /// <summary>
    /// Can go below zero after a hit; Update mirrors it into the slider each frame.
    /// </summary>
    private int samanHealth = 100;







    public GameObject PlayerBow
    {
        get { return playerBow; }
    }
    public GameObject Shield { get { return shield; } }
    public GameObject ShieldWaitWarning { get { return shieldWaitWarning; } }
    public float ArrowStartAnimTime { get { return arrowStartAnimTime; } }
    public int ActiveArrowSpriteIndex { get { return activeArrowSpriteIndex; } set { activeArrowSpriteIndex = value; } }
    public CharacterType CurrentCharacter { get { return currentCharacter; } set { currentCharacter = value; } }
    public BowType CurrentBow { get { return currentBow; } set { currentBow = value; } }
    public ArrowType CurrentArrow { get { return currentArrow; } }
    public ShieldType CurrentShield { get { return currentShield; } set { currentShield = value; } }
    public bool IsNonPermeableShieldActive { get { return isNonPermeableShieldActive; } }
    public bool IsGamePaused { get { return isGamePaused; } set { isGamePaused = value; } }
    public int ShieldUse { get { return shieldUse; } set { shieldUse = value; } }



    /// <summary>
    /// shieldCollider must be fetched before InstantiateSamanAdam, which disables it. SetTryItem
    /// must run before the spawn so that a tried character is already set when shield charges are
    /// granted.
    /// </summary>
    void Start()
    {
        arrowPrefab = arrowPrefabs[0];
        shieldCollider = shield.GetComponent<CircleCollider2D>();
        // Reset before SetTryItem so a tried bow from ButtonBows can overwrite it.
        activeArrowSpriteIndex = -1;

        // A tried arrow goes through ChangeArrowType, which already spawns an arrow, hence the
        // null check below.
        SetTryItem();

        InstantiateSamanAdam();

        if (activeArrow == null)  // arrowStartAnim oyun baþý çalýþmadýðý için manuel ekledik. ContinuousFire çalýþmayabilir!
            InstantiatePlayerArrow();
    }


    void Update()
    {
        // ui
        samanHealthSlider.value = samanHealth;

        // The slider is updated above this return so it keeps tracking health during the death
        // fade and pauses.
        if (dying || isGamePaused)
            return;

        // Catches health drained to zero by _FlamedArrowShot, which doesn't kill on its own.
        // _KillSaman sets dying before its first yield, so it is never started twice.
        if (samanHealth <= 0)
            StartCoroutine(_KillSaman());

        // shield
        Touch[] touch = Input.touches;
        // World x > 0 marks the right side of the screen as the shield area.
        for (int i = 0; i < Input.touchCount; i++)
        {
            Vector2 touchPos = Camera.main.ScreenToWorldPoint(touch[i].position);
            // A new touch raises the shield only while charges remain and no shield is already up.
            if (touch[i].phase == TouchPhase.Began && touchPos.x > 0 && shieldUse > 0 && !shield.activeSelf)
            {
                // The upper limit and the UI check stop taps on buttons from raising the shield.
                if (touchPos.y < 1.7f && !EventSystem.current.IsPointerOverGameObject(touch[i].fingerId))
                {
                    // The decrement comes first so ShieldPressedImage gets the remaining count: 2
                    // charges become 1 and press ShieldImage2, 1 becomes 0 and presses
                    // ShieldImage.
                    shieldUse--;
                    SingletonBehaviour<UITraining>.instance.ShieldPressedImage(shieldUse);
                    StartCoroutine(_ShieldActive());
                }
            }
            else if (touch[i].phase == TouchPhase.Ended && touchPos.x > 0)
            {
                // On release the icons return to normal and the spent one is hidden: 0 left hides
                // ShieldImage, 1 left hides ShieldImage2.
                SingletonBehaviour<UITraining>.instance.ShieldNormalImage();

                if (shieldUse <= 0)
                    SingletonBehaviour<UITraining>.instance.ShieldImage.gameObject.SetActive(false);

                else if (shieldUse == 1)
                    SingletonBehaviour<UITraining>.instance.ShieldImage2.gameObject.SetActive(false);
            }
        }

        // arrow
        if (activeArrow != null && activeArrow.GetComponent<ArrowMovementTraining>().isThrown)
        {
            // InstantiatePlayerArrow also restarts the sadak animation unless it is already
            // playing.
            InstantiatePlayerArrow();
        }
    }








    /// <summary>
    /// Applies the items being tried in InventoryController by pressing the same UI handlers a
    /// player would; Standard items are skipped.
    /// </summary>
    private void SetTryItem()
    {
        if (InventoryController.instance.TryCharacter != CharacterType.Standard)
            SingletonBehaviour<UITraining>.instance.ButtonCharacters((int)InventoryController.instance.TryCharacter);

        if (InventoryController.instance.TryBow != BowType.Standard)
            SingletonBehaviour<UITraining>.instance.ButtonBows((int)InventoryController.instance.TryBow);

        if (InventoryController.instance.TryHelmet != HelmetType.Standard)
            SingletonBehaviour<UITraining>.instance.ButtonHelmets((int)InventoryController.instance.TryHelmet - 1);   // 0 indexli... baþtaki Nullable'ý çýkardýk

        if (InventoryController.instance.TryArmor != ArmorType.Standard)
            SingletonBehaviour<UITraining>.instance.ButtonArmors((int)InventoryController.instance.TryArmor - 1);    // 0 indexli... baþtaki Nullable'ý çýkardýk

        if (InventoryController.instance.TryArrow != ArrowType.Standard)    // not dynamic
            SingletonBehaviour<UITraining>.instance.ButtonArrowPowers((int)InventoryController.instance.TryArrow);

        if (InventoryController.instance.TryShield != ShieldType.Standard)
            SingletonBehaviour<UITraining>.instance.ButtonShields((int)InventoryController.instance.TryShield);
    }

    /// <summary>
    /// Timeline: sound, shield pose, shield and collider on, countdown, then the shield is cleared
    /// and hidden. Permeable shields keep the normal bow pose and don't set the blocking flag.
    /// </summary>
    IEnumerator _ShieldActive()
    {
        SoundController.instance.PlayShieldActiveSound(.0f);

        // bow pull
        if (currentShield != ShieldType.Permeable)
            BowPullShieldActive();


        // penetre etmeyen kalkanlar
        isNonPermeableShieldActive = true;
        // The collider is switched on with the shield and off again at the end, and
        // InstantiateSamanAdam starts both off.
        shield.SetActive(true);
        shieldCollider.enabled = true;

        // timerlarý
        float protectionTime = 1.2f;

        // Durations: 1.2 s by default, 2.2 s for Long, 1.5 s for Permeable.
        if (TrainingManager.instance.CurrentShield == ShieldType.Long)
        {
            protectionTime = 2.2f;
        }
        else if (TrainingManager.instance.CurrentShield == ShieldType.Permeable)
        {
            protectionTime = 1.5f;  // 1.5 koruma sonunda kalkan dibi sürtülüyor, atýþ geciktiriliyor
            isNonPermeableShieldActive = false;
        }

        shieldTimer.SetActive(true);
        // The on-screen timer counts down the same duration the coroutine waits.
        shieldTimer.GetComponent<ShieldTimer>().TimeLeft = protectionTime;


        yield return new WaitForSeconds(protectionTime);


        // bekleme
        int cnt = shield.transform.childCount;
        // Removes every child the shield gathered while up.
        for (int i = 0; i < cnt; i++)
        {
            Destroy(shield.transform.GetChild(i).gameObject);   // shield activeself olduðundan coroutine düþmez
        }
        // Destroy only takes effect at frame end, so detaching empties childCount at once for the
        // next activation.
        shield.transform.DetachChildren();


        shieldCollider.enabled = false;
        shield.SetActive(false);

        shieldTimer.SetActive(false);
        shieldWaitWarning.SetActive(false);

        // Blocking stops here for every shield type.
        isNonPermeableShieldActive = false;

    }

    public void ChangeArrowType(ArrowType newType)
    {
        currentArrow = newType;
        // Swaps the arrow on the bow at once, since the old one was built from the previous
        // prefab.
        arrowPrefab = arrowPrefabs[(int)newType];

        // new arrow
        Destroy(activeArrow);
        // The fire and strong effects live on the bow's Arrow child, so they are toggled on the
        // bow, not on the spawned arrow.
        InstantiatePlayerArrow();
        // fire and other animations
        if (newType == ArrowType.Flamed)
            playerBow.transform.Find("Arrow").Find("fireAnim").gameObject.SetActive(true);
        else
            playerBow.transform.Find("Arrow").Find("fireAnim").gameObject.SetActive(false);

        if (newType == ArrowType.Strong)
            playerBow.transform.Find("Arrow").Find("strongAnim").gameObject.SetActive(true);
        else
            playerBow.transform.Find("Arrow").Find("strongAnim").gameObject.SetActive(false);
    }

    private void InstantiateSamanAdam()
    {
        // Random.Range with ints excludes the upper bound, so any of the spawn points can be
        // picked.
        samanAdam = Instantiate(samanAdamPrefab, spawnPoints[UnityEngine.Random.Range(0, spawnPoints.Length)].position, Quaternion.identity);    // ilk secenek yukarý yukarý don't touch

        // The slider is placed in screen space 1.8 units above the target, and only once per
        // spawn.
        samanHealthSlider.transform.position =
            Camera.main.WorldToScreenPoint(new Vector3(samanAdam.transform.position.x, samanAdam.transform.position.y + 1.8f, samanAdam.transform.position.z));

        // Charges are refilled for each new target, with two for Templar and its second icon
        // shown.
        shieldUse = 1;  // standard
        if (SingletonBehaviour<TrainingManager>.instance.CurrentCharacter == CharacterType.Templar)
        {
            shieldUse = 2;
            SingletonBehaviour<UITraining>.instance.ShieldImage2.gameObject.SetActive(true);
        }
        SingletonBehaviour<UITraining>.instance.ShieldImage.gameObject.SetActive(true);

        // Hides any shield still showing when a new target spawns.
        shield.SetActive(false);
        shieldCollider.enabled = false;
    }

    private void InstantiatePlayerArrow()
    {
        if (!isSadakAnimPlaying)
            StartCoroutine(_SadakAnimation());

        // The arrow spawns at the prefab's own stored position; ChangeBowRotation later moves it
        // onto the bow.
        activeArrow = Instantiate(arrowPrefab, arrowPrefab.transform.position, Quaternion.identity);

        // Without a chosen bow the prefab's sprite stays.
        if (activeArrowSpriteIndex != -1)
            activeArrow.GetComponent<SpriteRenderer>().sprite = arrowRightSprites[activeArrowSpriteIndex];
    }


    /// <summary>
    /// Called after ButtonBows changes the index so the arrow already on the bow matches the new
    /// bow.
    /// </summary>
    public void ChangeActiveArrowSprite()
    {
        if (activeArrow != null)
            if (activeArrowSpriteIndex != -1)
                activeArrow.GetComponent<SpriteRenderer>().sprite = arrowRightSprites[activeArrowSpriteIndex];
    }


    /// <summary>
    /// Plays the arrow draw: a playerStartArrow copy is shown while the current bow's right arm,
    /// hand and arrow are hidden for arrowStartAnimTime, then they return.
    /// </summary>
    private IEnumerator _SadakAnimation()
    {
        isSadakAnimPlaying = true;

        // The copy gets the chosen arrow sprite below when a bow has been picked.
        GameObject pstart = Instantiate(playerStartArrow);

        // ok animasyonu

        if (activeArrowSpriteIndex != -1)
            pstart.transform.Find("arrow").GetComponent<SpriteRenderer>().sprite = SingletonBehaviour<UITraining>.instance.ArrowSprites[activeArrowSpriteIndex];

        playerBow.transform.Find("upperArmRight").gameObject.SetActive(false);
        playerBow.transform.Find("lowerArmRight").gameObject.SetActive(false);
        playerBow.transform.Find("handRight").gameObject.SetActive(false);
        playerBow.transform.Find("Arrow").gameObject.SetActive(false);

        yield return new WaitForSeconds(arrowStartAnimTime);


        Destroy(pstart);

        playerBow.transform.Find("upperArmRight").gameObject.SetActive(true);
        playerBow.transform.Find("lowerArmRight").gameObject.SetActive(true);
        playerBow.transform.Find("handRight").gameObject.SetActive(true);
        playerBow.transform.Find("Arrow").gameObject.SetActive(true);

        // Lets the next InstantiatePlayerArrow start the animation again.
        isSadakAnimPlaying = false;


    }


    // bow çeken ellere
    public void BowEmpty()
    {
        // Returns the bow to its resting prefab (index 0) unless a blocking shield is up, so the
        // pose set by BowPullShieldActive stays until the shield drops. The new instance starts
        // from prefab state, so sprites and arrow effects are applied again.
        if (!shield.activeSelf || currentShield == ShieldType.Permeable)
        {
            Destroy(playerBow);
            playerBow = Instantiate(playerBowPrefabs[0]);

            if (activeArrowSpriteIndex != -1)
            {
                playerBow.GetComponent<SpriteRenderer>().sprite = SingletonBehaviour<UITraining>.instance.Bow1Sprites[activeArrowSpriteIndex];
                playerBow.transform.Find("Arrow").GetComponent<SpriteRenderer>().sprite = SingletonBehaviour<UITraining>.instance.ArrowSprites[activeArrowSpriteIndex];
            }

            // arrow effects
            if (currentArrow == ArrowType.Flamed)
                PlayerBow.transform.Find("Arrow").Find("fireAnim").gameObject.SetActive(true);
            else if (currentArrow == ArrowType.Strong)
                PlayerBow.transform.Find("Arrow").Find("strongAnim").gameObject.SetActive(true);

            // Also straightens the head that ChangeBowRotation turned.
            playerHead.transform.rotation = Quaternion.identity;
        }
    }



    /// <summary>
    /// First draw stage; Chukonu has its own prefab here and uses prefab 3 for stages 2 to 4.
    /// </summary>
    public void BowPull1()
    {
        if (!shield.activeSelf || currentShield == ShieldType.Permeable)
        {
            Destroy(playerBow);

            if (currentBow == BowType.Chukonu)
                playerBow = Instantiate(playerBowChukonu);
            else
                playerBow = Instantiate(playerBowPrefabs[0]);

            // Each stage reads its own sprite table (Bow1 to Bow4), all indexed by
            // activeArrowSpriteIndex.
            if (activeArrowSpriteIndex != -1)
            {
                playerBow.GetComponent<SpriteRenderer>().sprite = SingletonBehaviour<UITraining>.instance.Bow1Sprites[activeArrowSpriteIndex];
                playerBow.transform.Find("Arrow").GetComponent<SpriteRenderer>().sprite = SingletonBehaviour<UITraining>.instance.ArrowSprites[activeArrowSpriteIndex];
            }

            // arrow effects
            if (currentArrow == ArrowType.Flamed)
                PlayerBow.transform.Find("Arrow").Find("fireAnim").gameObject.SetActive(true);
            else if (currentArrow == ArrowType.Strong)
                PlayerBow.transform.Find("Arrow").Find("strongAnim").gameObject.SetActive(true);
        }
    }



    /// <summary>
    /// Second draw stage with prefab 1, or 3 for Chukonu, and Bow2Sprites.
    /// </summary>
    public void BowPull2()
    {
        if (!shield.activeSelf || currentShield == ShieldType.Permeable)
        {
            Destroy(playerBow);

            if (currentBow == BowType.Chukonu)
                playerBow = Instantiate(playerBowPrefabs[3]);
            else
                playerBow = Instantiate(playerBowPrefabs[1]);

            if (activeArrowSpriteIndex != -1)
            {
                playerBow.GetComponent<SpriteRenderer>().sprite = SingletonBehaviour<UITraining>.instance.Bow2Sprites[activeArrowSpriteIndex];
                playerBow.transform.Find("Arrow").GetComponent<SpriteRenderer>().sprite = SingletonBehaviour<UITraining>.instance.ArrowSprites[activeArrowSpriteIndex];
            }

            // arrow effects
            if (currentArrow == ArrowType.Flamed)
                PlayerBow.transform.Find("Arrow").Find("fireAnim").gameObject.SetActive(true);
            else if (currentArrow == ArrowType.Strong)
                PlayerBow.transform.Find("Arrow").Find("strongAnim").gameObject.SetActive(true);
        }
    }



    /// <summary>
    /// Third draw stage with prefab 2, or 3 for Chukonu, and Bow3Sprites.
    /// </summary>
    public void BowPull3()
    {
        if (!shield.activeSelf || currentShield == ShieldType.Permeable)
        {
            Destroy(playerBow);

            if (currentBow == BowType.Chukonu)
                playerBow = Instantiate(playerBowPrefabs[3]);
            else
                playerBow = Instantiate(playerBowPrefabs[2]);

            if (activeArrowSpriteIndex != -1)
            {
                playerBow.GetComponent<SpriteRenderer>().sprite = SingletonBehaviour<UITraining>.instance.Bow3Sprites[activeArrowSpriteIndex];
                playerBow.transform.Find("Arrow").GetComponent<SpriteRenderer>().sprite = SingletonBehaviour<UITraining>.instance.ArrowSprites[activeArrowSpriteIndex];
            }

            // arrow effects
            if (currentArrow == ArrowType.Flamed)
                PlayerBow.transform.Find("Arrow").Find("fireAnim").gameObject.SetActive(true);
            else if (currentArrow == ArrowType.Strong)
                PlayerBow.transform.Find("Arrow").Find("strongAnim").gameObject.SetActive(true);
        }
    }



    /// <summary>
    /// Full draw with prefab 3 and Bow4Sprites for every bow type.
    /// </summary>
    public void BowPull4()
    {
        if (!shield.activeSelf || currentShield == ShieldType.Permeable)
        {
            Destroy(playerBow);
            playerBow = Instantiate(playerBowPrefabs[3]);

            if (activeArrowSpriteIndex != -1)
            {
                playerBow.GetComponent<SpriteRenderer>().sprite = SingletonBehaviour<UITraining>.instance.Bow4Sprites[activeArrowSpriteIndex];
                playerBow.transform.Find("Arrow").GetComponent<SpriteRenderer>().sprite = SingletonBehaviour<UITraining>.instance.ArrowSprites[activeArrowSpriteIndex];
            }

            // arrow effects
            if (currentArrow == ArrowType.Flamed)
                PlayerBow.transform.Find("Arrow").Find("fireAnim").gameObject.SetActive(true);
            else if (currentArrow == ArrowType.Strong)
                PlayerBow.transform.Find("Arrow").Find("strongAnim").gameObject.SetActive(true);
        }
    }


    /// <summary>
    /// Shield pose using prefab 4, with no shield check so _ShieldActive can use it while the
    /// shield is up; it reuses Bow4Sprites.
    /// </summary>
    public void BowPullShieldActive()
    {
        Destroy(playerBow);

        playerBow = Instantiate(playerBowPrefabs[4]);

        if (activeArrowSpriteIndex != -1)
        {
            playerBow.GetComponent<SpriteRenderer>().sprite = SingletonBehaviour<UITraining>.instance.Bow4Sprites[activeArrowSpriteIndex];
            playerBow.transform.Find("Arrow").GetComponent<SpriteRenderer>().sprite = SingletonBehaviour<UITraining>.instance.ArrowSprites[activeArrowSpriteIndex];
        }

        // arrow effects
        if (currentArrow == ArrowType.Flamed)
            PlayerBow.transform.Find("Arrow").Find("fireAnim").gameObject.SetActive(true);
        else if (currentArrow == ArrowType.Strong)
            PlayerBow.transform.Find("Arrow").Find("strongAnim").gameObject.SetActive(true);
    }









    /// <summary>
    /// Aims the bow and head while no blocking shield is up.
    /// </summary>
    public void ChangeBowRotation(Quaternion q)
    {
        if (!shield.activeSelf || currentShield == ShieldType.Permeable)
        {
            // Only z and w are kept, so the bow turns in the 2D plane only.
            playerBow.transform.rotation = new Quaternion(0, 0, q.z, q.w);
            // Halving z with the same w turns the head a smaller amount in the same direction as
            // the bow.
            playerHead.transform.rotation = new Quaternion(0, 0, q.z / 2, q.w);
            // Moves the waiting arrow onto the bow's Arrow child so it follows the aim.
            activeArrow.transform.position = PlayerBow.transform.Find("Arrow").position;
        }
    }




    /// <summary>
    /// Damage per hit from full health of 100: one head shot kills, two body shots at 50 kill,
    /// three leg shots at 34 make 102 and kill.
    /// </summary>
    public void HeadShot()
    {
        SingletonBehaviour<SoundController>.instance.PlayHitHeadSamanSound(0f);
        Shot(100);
    }

    public void BodyShot()
    {
        SingletonBehaviour<SoundController>.instance.PlayHitBodySamanSound(0f);
        Shot(50);
    }

    public void LegShot()
    {
        SingletonBehaviour<SoundController>.instance.PlayHitLegSamanSound(0f);
        Shot(34);
    }

    /// <summary>
    /// Ignores hits while the target is dying. Flamed arrows start a burn only when the hit itself
    /// doesn't kill.
    /// </summary>
    private void Shot(int damage)
    {
        if (dying)
            return;

        samanHealth -= damage;

        if (samanHealth <= 0)
        {
            StartCoroutine(_KillSaman());
        }
        else if (currentArrow == ArrowType.Flamed)
        {
            StartCoroutine(_FlamedArrowShot());
        }
    }

    /// <summary>
    /// Burns 1 health every 0.06 s. From 50, health reaches 0 after 50 steps, about 3 s. Update
    /// then starts _KillSaman, and the dying check ends the loop. Each flamed hit starts its own
    /// burn, so burns stack.
    /// </summary>
    private IEnumerator _FlamedArrowShot()
    {
        for (float i = samanHealth; i >= 0; i--)
        {
            if (dying)
            {
                yield break;
            }

            samanHealth -= 1;
            yield return new WaitForSeconds(.06f);
        }
    }

    /// <summary>
    /// Fades the target to 0.1 alpha over 0.5 s, then replaces it with a fresh spawn that also
    /// refills shield charges. Health is reset only after the respawn, and dying is cleared last so
    /// hits and input resume with the new target.
    /// </summary>
    private IEnumerator _KillSaman()
    {
        dying = true;

        SingletonBehaviour<SoundController>.instance.PlayDisappearSamanSound(0f);

        LeanTween.alpha(samanAdam, 0.1f, .5f);
        yield return new WaitForSeconds(.5f);
        Destroy(samanAdam);
        InstantiateSamanAdam();

        LeanTween.alpha(samanAdam, 1f, .0f);

        samanHealth = 100;
        dying = false;
    }

}
