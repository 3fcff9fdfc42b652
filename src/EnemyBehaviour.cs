/*
 * Drives one archer enemy. Start places a health bar on the canvas and spawns the first arrow.
 * Update copies health into that bar, starts the death coroutine once health reaches zero, and
 * spawns a fresh arrow as soon as the current one reports it was thrown. Hit methods called from
 * outside subtract fixed damage per body part, start burn or regeneration coroutines, and record
 * the part and kind of the last hit, which _Die later uses for the ragdoll push and the coin
 * reward. The shared dying flag stops damage, bow swaps and further death runs once set.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Only Janissary and Bogatyr get special handling in this class; every other type keeps the
/// default 100 health.
/// </summary>
public enum EnemyType
{
    Janissary,
    Bogatyr,
    Green,
    Yellow,
    Red,
    Templar
}

public class EnemyBehaviour :MonoBehaviour
{
    /// <summary>
    /// Total draw time in seconds, split into four 0.2 s steps by _PlayBowAnim and also handed to
    /// every arrow.
    /// </summary>
    private float throwAnimTime = 0.8f;
    [SerializeField]
    private GameObject enemyArrowPrefab;
    [SerializeField]
    private GameObject enemyHealthSliderPrefab;
    [SerializeField]
    private SpriteRenderer enemyHelmetSR;
    [SerializeField]
    private EnemyType type;
    [SerializeField]
    private GameObject enemyBow;
    [SerializeField]
    private GameObject[] enemyBowPrefabs;
    [SerializeField]
    private GameObject bloodParticleSystem;
    [SerializeField]
    private GameObject enemyHead;
    [SerializeField]
    private Sprite diamondSprite;
    [SerializeField]
    private GameObject luckyDiamondPrefab;
    [SerializeField]
    private GameObject luckyCoinPrefab;

    private GameObject enemyHealthSliderGO;
    private Slider enemyHealthSlider;

    private GameObject activeEnemyArrow;
    private Rigidbody2D lastShotEnemyPart;
    private int spawnPointIndex;

    /// <summary>
    /// Raised to 200 for Bogatyr in Start; damage and burning can push it below zero.
    /// </summary>
    private float health = 100f;
    private float headShotSpeed;
    private float footShotSpeed;

    public bool dying = false;
    private bool regenerating;
    /// <summary>
    /// 1 head, 2 body, 3 leg; only the value 1 changes anything, giving 30 instead of 15 coins in
    /// _Die.
    /// </summary>
    private int lastShot;
    /// <summary>
    /// Body and leg hits whose arrow name matches the previous one are ignored, so one arrow
    /// touching several colliders counts once.
    /// </summary>
    private string lastArrowName;

    public EnemyType Type { get { return type; } }
    public int SpawnPointIndex { get { return spawnPointIndex; } set { spawnPointIndex = value; } }

    void Start()
    {
        // The bar lives under the canvas, so the point above the enemy is converted to screen
        // coordinates.
        Vector3 healthSliderPrefabCoord = Camera.main.WorldToScreenPoint(new Vector3(transform.position.x + 0.1f, transform.position.y + 1.7f, transform.position.z));

        enemyHealthSliderGO = Instantiate(enemyHealthSliderPrefab, healthSliderPrefabCoord, Quaternion.identity);
        enemyHealthSliderGO.transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
        // Sibling index 6 fixes where the bar is drawn among the canvas children.
        enemyHealthSliderGO.transform.SetSiblingIndex(6);

        enemyHealthSlider = enemyHealthSliderGO.GetComponent<Slider>();

        // The arrow setup indexes speed arrays by spawnPointIndex, so SpawnPointIndex must be set
        // before Start runs.
        InstantiateEnemyArrow();

        if (type == EnemyType.Bogatyr)
        {
            health = 200f;
            enemyHealthSlider.maxValue = 200f;
        }
    }

    void Update()
    {
        // The bar is refreshed before the dying check, so it keeps tracking health during the
        // death sequence until _Die removes it.
        if (enemyHealthSlider)
            enemyHealthSlider.value = health;

        if (dying)
            return;
        else if (health <= 0)
        {
            // StartCoroutine runs _Die up to its first yield at once, so dying is already true on
            // the next frame and this fires once.
            StartCoroutine(_Die());
        }

        if (activeEnemyArrow != null)
        {
            // Once thrown, the arrow is replaced here and this enemy no longer tracks it.
            bool isThrown = activeEnemyArrow.GetComponent<EnemyArrowMovement>().isThrown;
            if (isThrown)
                InstantiateEnemyArrow();
        }
    }

    void InstantiateEnemyArrow()
    {
        activeEnemyArrow = Instantiate(enemyArrowPrefab, new Vector3(transform.position.x - 0.3f, transform.position.y + 0.5f, 1f), Quaternion.identity);
        EnemyArrowMovement eam = activeEnemyArrow.GetComponent<EnemyArrowMovement>();
        eam.ThrowAnimTime = throwAnimTime;
        eam.EnemyGO = gameObject;
        // Both speeds come from GameManager tables indexed by the enemy's spawn point.
        eam.HeadShotSpeed = GameManager.instance.HeadShotSpeeds[spawnPointIndex];
        eam.FootShotSpeed = GameManager.instance.FootShotSpeeds[spawnPointIndex];
        eam.EType = type;
    }

    public void ResetEnemyArrow()
    {
        // Discards the held arrow and spawns a new one with the same setup.
        Destroy(activeEnemyArrow);

        InstantiateEnemyArrow();
    }

    public void PlayBowAnim()
    {
        StartCoroutine(_PlayBowAnim());
    }

    IEnumerator _PlayBowAnim()
    {
        // With throwAnimTime 0.8 this swaps in stages 2, 3 and 4 at 0.2, 0.4 and 0.6 s and the
        // empty bow at 0.8 s. The dying checks keep these swaps from replacing the bow that _Die
        // has turned into a falling body.
        yield return new WaitForSeconds(throwAnimTime / 4);
        if (!dying)
            BowPull2();

        yield return new WaitForSeconds(throwAnimTime / 4);
        if (!dying)
            BowPull3();

        yield return new WaitForSeconds(throwAnimTime / 4);
        if (!dying)
            BowPull4();

        yield return new WaitForSeconds(throwAnimTime / 4);
        if (!dying)
            BowEmpty();
    }

    public void BowEmpty()
    {
        Destroy(enemyBow);
        // Each Bow method destroys the current bow and instantiates the chosen prefab at the same
        // local position under this enemy.
        enemyBow = Instantiate(enemyBowPrefabs[4]);
        enemyBow.transform.SetParent(gameObject.transform);
        enemyBow.transform.localPosition = new Vector3(-0.019f, 0.482f, -1f);
    }

    public void BowPull1()
    {
        Destroy(enemyBow);
        enemyBow = Instantiate(enemyBowPrefabs[0]);
        enemyBow.transform.SetParent(gameObject.transform);
        enemyBow.transform.localPosition = new Vector3(-0.019f, 0.482f, -1f);
    }

    public void BowPull2()
    {
        Destroy(enemyBow);
        enemyBow = Instantiate(enemyBowPrefabs[1]);
        enemyBow.transform.SetParent(gameObject.transform);
        enemyBow.transform.localPosition = new Vector3(-0.019f, 0.482f, -1f);
    }

    public void BowPull3()
    {
        Destroy(enemyBow);
        enemyBow = Instantiate(enemyBowPrefabs[2]);
        enemyBow.transform.SetParent(gameObject.transform);
        enemyBow.transform.localPosition = new Vector3(-0.019f, 0.482f, -1f);
    }

    public void BowPull4()
    {
        Destroy(enemyBow);
        enemyBow = Instantiate(enemyBowPrefabs[3]);
        enemyBow.transform.SetParent(gameObject.transform);
        enemyBow.transform.localPosition = new Vector3(-0.019f, 0.482f, -1f);
    }

    public void HeadShotEnemy(Rigidbody2D rb, ArrowType aType)
    {
        lastShot = 1;

        SingletonBehaviour<SoundController>.instance.PlayHitHeadSound();

        // 100 damage kills a 100-health enemy outright and halves a Bogatyr's 200.
        Shot(rb, aType, 100);

        // A Janissary dies from any head hit, whatever its health.
        if (type == EnemyType.Janissary)
        {
            StartCoroutine(_Die());
        }
    }

    public void BodyShotEnemy(Rigidbody2D rb, ArrowType aType, string aName)
    {
        if (lastArrowName != aName)
        {
            lastArrowName = aName;
            lastShot = 2;
            SingletonBehaviour<SoundController>.instance.PlayHitBodySound();

            Shot(rb, aType, 50);

            // Regeneration starts only if the enemy survived, bringing health back to 100.
            if (type == EnemyType.Janissary && health > 0)
            {
                StartCoroutine(_JanissaryHealthRegenerate());
            }
        }

    }

    public void LegShotEnemy(Rigidbody2D rb, ArrowType aType, string aName)
    {
        if (lastArrowName != aName)
        {
            lastArrowName = aName;
            lastShot = 3;
            SingletonBehaviour<SoundController>.instance.PlayHitLegSound();

            // 34 damage means three leg hits take 100 health to -2.
            Shot(rb, aType, 34);

            if (type == EnemyType.Janissary && health > 0)
            {
                StartCoroutine(_JanissaryHealthRegenerate());
            }
        }
    }

    IEnumerator _JanissaryHealthRegenerate()
    {
        // A hit during a run leaves that run to bring health back.
        if (regenerating)
            yield break;

        regenerating = true;
        // One point every 0.02 s up to 100. From health 50 this runs 50 steps, about 1 s.
        while (health < 100)
        {
            health++;
            yield return new WaitForSeconds(0.02f);
        }
        regenerating = false;
    }

    void Shot(Rigidbody2D rb, ArrowType aType, int healthSubtract)
    {
        // Hits that land after death has begun do no damage and start no burn.
        if (dying)
            return;
        health -= healthSubtract;

        if (aType == ArrowType.Flamed)
        {
            // Each flamed hit starts its own drain, so two burning hits lose health twice as fast.
            StartCoroutine(_FlamedArrowShot());
        }

        lastShotEnemyPart = rb;
    }

    IEnumerator _FlamedArrowShot()
    {
        // Drains one point every 0.06 s and stops at -1. From 50 health that is 51 steps, about 3
        // s, and Update sees health at or below zero and starts _Die.
        while (health >= 0)
        {
            health--;
            yield return new WaitForSeconds(0.06f);
        }
    }

    IEnumerator _Die()
    {
        // Guard against a second run from Update, a head hit or a later frame.
        if (dying)
            yield break;

        dying = true;

        Destroy(activeEnemyArrow);

        //Let game manager know that one more enemy is died
        GameManager.instance.KillEnemy(spawnPointIndex,false);

        SingletonBehaviour<SoundController>.instance.PlayDeathEnemySound();

        //coin gain upon enemy die

        float rVal = Random.value;
        // About 0.75% of deaths give 2 diamonds, the next 1.5% give 1000 coins, and the rest give
        // 30 after a head hit or 15 otherwise.
        if (rVal < 0.0075f)
        {
            // 2 diamonds if luckyShot
            StartCoroutine(_CoinGainAnim(this.gameObject, true, 2));
        }
        else if (rVal < 0.0225f)
        {
            //1000 coin if luckyShot
            StartCoroutine(_CoinGainAnim(this.gameObject, false, 1000));
        }
        else if (lastShot == 1)
        {
            //30 coin
            StartCoroutine(_CoinGainAnim(this.gameObject, false, 30));
        }
        else
        {
            //15 coin
            StartCoroutine(_CoinGainAnim(this.gameObject, false, 15));
        }

        // The bow's children are hidden and its body made dynamic, so it drops as one piece.
        for (int i = 0; i < enemyBow.transform.childCount; i++)
        {
            enemyBow.transform.GetChild(i).gameObject.SetActive(false);
        }

        enemyBow.GetComponent<Rigidbody2D>().isKinematic = false;

        // The arm parts are switched on for the ragdoll.
        transform.Find("upperArm").gameObject.SetActive(true);
        transform.Find("lowerArm").gameObject.SetActive(true);
        transform.Find("hand").gameObject.SetActive(true);

        transform.Find("upperArm (1)").gameObject.SetActive(true);
        transform.Find("lowerArm (1)").gameObject.SetActive(true);
        transform.Find("hand (1)").gameObject.SetActive(true);

        // The helmet's collider is disabled so it stops taking hits during the fall.
        if (enemyHead.transform.Find("helmet"))
            enemyHead.transform.Find("helmet").GetComponent<PolygonCollider2D>().enabled = false;

        Rigidbody2D[] rbs = this.gameObject.GetComponentsInChildren<Rigidbody2D>();

        for (int i = 0; i < rbs.Length; i++)
        {
            // Every body part except arrows and platforms becomes dynamic and gets a random 50 to
            // 100 sideways push. A Bogatyr's helmet stays kinematic.
            if (rbs[i].gameObject.tag != "Arrow" && rbs[i].gameObject.tag != "Platform")
            {
                if (type == EnemyType.Bogatyr && rbs[i].gameObject.tag == "Helmet")
                {
                    continue;
                }

                rbs[i].isKinematic = false;
                rbs[i].AddForce(new Vector2(Random.Range(50f, 100f), 0));
            }
        }

        // The part hit last gets a much stronger 800 push, so the killing hit visibly throws it.
        lastShotEnemyPart.AddForce(new Vector2(800f, 0));

        // The sequence lasts 2 s in total: victory sound at 0.5 s, bar and platform removed at 1
        // s, and the object destroyed at 2 s.
        yield return new WaitForSeconds(0.5f);

        Destroy(activeEnemyArrow);

        SingletonBehaviour<SoundController>.instance.PlayVictorySound();

        yield return new WaitForSeconds(0.5f);

        Destroy(enemyHealthSliderGO);
        transform.Find("platform2").gameObject.SetActive(false);

        yield return new WaitForSeconds(1f);

        // Coroutines on this object stop when it is destroyed. The lucky reward credits at about
        // 1.7 s, just before this point.
        Destroy(this.gameObject);
    }

    IEnumerator _CoinGainAnim(GameObject go, bool isDiamond, int earnedCoin)
    {
        // Needs a child named coinGainText holding coinImage and luckyShotText children.
        GameObject text = go.transform.Find("coinGainText").gameObject;
        
        if(isDiamond)
        {
            text.transform.Find("coinImage").GetComponent<SpriteRenderer>().sprite = diamondSprite;
        }
        
        text.GetComponent<TextMesh>().text = "" + earnedCoin;
        
        text.SetActive (true);
        text.transform.localScale = new Vector3(0.1f, 0.1f, 0f);

        Vector3 newScale = new Vector3(1.5f, 1.5f, 0f);
        
        // A lucky reward is recognised by being diamonds or exactly 1000 coins.
        if(isDiamond || earnedCoin == 1000)
        {
            GameObject lsText = text.transform.Find("luckyShotText").gameObject;
            lsText.SetActive(true);
            if(isDiamond)
            {
                lsText.transform.localPosition = new Vector3(0f, lsText.transform.localPosition.y, 0f);
                text.GetComponent<TextMesh>().color = hexToColor("C2235D");
            }
            
			newScale = new Vector3(2f, 2f, 0f);
            LeanTween.scale(text, newScale, 1f).setEaseOutBack();
            yield return new WaitForSeconds(1f);

            // Here the credit is deferred to _LuckyShotAnim, after the flying icon lands.
            StartCoroutine(_LuckyShotAnim(isDiamond, text.transform.position, earnedCoin));
        }
        else
        {
            text.transform.Find("luckyShotText").gameObject.SetActive(false);
            LeanTween.scale(text, newScale, 0.5f).setEaseOutBack();
            yield return new WaitForSeconds(0.5f);

            // A normal reward is credited after the 0.5 s pop-in.
            SingletonBehaviour<GameManager>.instance.CoinAdd(earnedCoin);
        }
        // The label is hidden again after the reward.
        text.SetActive (false);
    }

    

    public Color hexToColor(string hex)
    {
        // Accepts RRGGBB or RRGGBBAA with an optional 0x or # prefix. Alpha defaults to 255. Fewer
        // than six remaining characters or non-hex digits make the parse or Substring throw.
        hex = hex.Replace ("0x", "");//in case the string is formatted 0xFFFFFF
        hex = hex.Replace ("#", "");//in case the string is formatted #FFFFFF
        byte a = 255;//assume fully visible unless specified in hex
        byte r = byte.Parse (hex.Substring (0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse (hex.Substring (2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse (hex.Substring (4, 2), System.Globalization.NumberStyles.HexNumber);
        //Only use alpha if the string has enough characters
        if (hex.Length == 8) {
            a = byte.Parse (hex.Substring (6, 2), System.Globalization.NumberStyles.HexNumber);
        }
        return new Color32 (r, g, b, a);
    }

    IEnumerator _LuckyShotAnim(bool isDiamond, Vector3 startPos, int earnedCoin)
    {
        // The target positions are treated as screen coordinates and converted to world space
        // below.
        Vector3 targetPos = SingletonBehaviour<GameManager>.instance.CoinPlace.position;
        GameObject obj;
        if (isDiamond)
        {
            obj = Instantiate(luckyDiamondPrefab, startPos, Quaternion.identity);
            targetPos = SingletonBehaviour<GameManager>.instance.DiamondPlace.position;
        }
        else
        {
            obj = Instantiate(luckyCoinPrefab, startPos, Quaternion.identity);
        }

        float coincaseanimTime = 0.7f;

		Vector3 ctp = Camera.main.ScreenToWorldPoint (targetPos);

        LeanTween.move(obj, new Vector3(ctp.x, ctp.y, 0), coincaseanimTime).setEaseInBack();
        // The icon fades to 0.2 alpha while it moves, over the same 0.7 s.
        LeanTween.alpha(obj, 0.2f, coincaseanimTime).setEaseInBack();

        yield return new WaitForSeconds(coincaseanimTime);
        
        if(isDiamond)
        {
            // For diamonds, earnedCoin carries the diamond count, which is 2 from _Die.
            SingletonBehaviour<GameManager>.instance.DiamondAdd(earnedCoin);
        }
        else
        {
            SingletonBehaviour<GameManager>.instance.CoinAdd(earnedCoin);
        }
        Destroy(obj);
    }
}
