/*
 * Runs a computer opponent in the multiplayer scene. Start waits three seconds, reads the bot's
 * items from InventoryController, picks the arrow prefab, reports the items, places the enemy and
 * spawns the first arrow. Each spawned arrow starts AimFire, which jitters the enemy bow around
 * the angle from CalcBowAngle while stepping the pull animation, then calls Throw. Update sees the
 * thrown flag and spawns the next arrow, so the bot keeps firing while the game runs unpaused.
 * StartNewRound repositions the bot and clears stuck arrows, and RematchRequest answers a rematch
 * after a random delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BotController : SingletonBehaviour<BotController>
{

    [SerializeField] private GameObject botArrowNormal;
    [SerializeField] private GameObject botArrowFlamed;
    [SerializeField] private GameObject botArrowStrong;
    [SerializeField] private Sprite[] arrowLeftSprites;


    private GameObject botArrowPrefab;
    private GameObject activeArrow;
    private List<GameObject> botArrows;


    private BowType botBowType;
    private ArrowType botArrowType;
    private float idealZAngle;
    private int botShieldUse = 1;
    private string pName;


    private bool aiming;


    public BowType BotBowType
    {
        get
        {
            return botBowType;
        }
    }

    public ArrowType BotArrowType
    {
        get
        {
            return botArrowType;
        }
    }


    IEnumerator Start()
    {
        pName = SingletonBehaviour<InventoryController>.instance.MultiEnemyName;

        yield return new WaitForSeconds(3f);

        int[] items = SingletonBehaviour<InventoryController>.instance.MultiBotItems;
        // Index 0 holds the bow type and index 3 the arrow type, so the array needs at least four
        // entries.
        botBowType = (BowType)items[0];
        botArrowType = (ArrowType)items[3];

        // Normal is the fallback for any arrow type other than Flamed or Strong.
        botArrowPrefab = botArrowNormal;

        if (botArrowType == ArrowType.Flamed)
        {
            botArrowPrefab = botArrowFlamed;
        }
        else if (botArrowType == ArrowType.Strong)
        {
            botArrowPrefab = botArrowStrong;
        }

        SingletonBehaviour<MultiGameContPhoton>.instance.EnemyCurrentItemsListReceived(items);

        botArrows = new List<GameObject>();


        SetRandomPosition();
        InstantiateBotArrow();
    }

    void Update()
    {
        if (SingletonBehaviour<MultiGameContPhoton>.instance.IsGameOver || SingletonBehaviour<MultiGameContPhoton>.instance.IsGamePaused)
        {
            return;
        }

        // activeArrow stays null until Start has finished its three-second wait, so this check
        // also keeps Update idle before setup.
        if (activeArrow != null && activeArrow.GetComponent<BotArrowMovement>().isThrown)
        {
            InstantiateBotArrow();
        }
    }

    void SetRandomPosition()
    {
        // The start position is drawn between -6 and -3 on x and between -3 and 1 on y.
        float xPos = Random.Range(-6f, -3f);
        float yPos = Random.Range(-3f, 1f);

        Vector3 botPos = new Vector3(xPos, yPos, 0f);

        SingletonBehaviour<MultiGameContPhoton>.instance.SetEnemyStartPosition(botPos);
        SingletonBehaviour<MultiGameContPhoton>.instance.SetEnemyName(pName);
    }

    void InstantiateBotArrow()
    {
        Vector3 pos = SingletonBehaviour<MultiGameContPhoton>.instance.EnemyBow.transform.Find("arrow").position;

        activeArrow = Instantiate(botArrowPrefab, pos, Quaternion.identity);
        botArrows.Add(activeArrow);

        // The bow type's integer value indexes the sprite array, so arrowLeftSprites needs an
        // entry for each bow type used.
        activeArrow.GetComponent<SpriteRenderer>().sprite = arrowLeftSprites[(int)botBowType];

        StartCoroutine(AimFire());
    }

    IEnumerator AimFire()
    {
        // Keeps the arrow this run was started for, because StartNewRound can replace activeArrow
        // during the waits.
        GameObject aaCopy = activeArrow;

        aiming = true;
        CalcBowAngle();
        ChangeBowAngle();
        yield return new WaitForSeconds(0.05f);

        // Each pause or game-over check ends the run without throwing, so the arrow stays on the
        // bow and Update spawns no replacement.
        if (SingletonBehaviour<MultiGameContPhoton>.instance.IsGameOver || SingletonBehaviour<MultiGameContPhoton>.instance.IsGamePaused)
        {
            aiming = false;
            yield break;
        }

        SingletonBehaviour<MultiGameContPhoton>.instance.BowPullEnemy2();

        ChangeBowAngle();
        yield return new WaitForSeconds(0.05f);

        if (SingletonBehaviour<MultiGameContPhoton>.instance.IsGameOver || SingletonBehaviour<MultiGameContPhoton>.instance.IsGamePaused)
        {
            aiming = false;
            yield break;
        }

        SingletonBehaviour<MultiGameContPhoton>.instance.BowPullEnemy3();


        ChangeBowAngle();
        yield return new WaitForSeconds(0.05f);

        if (SingletonBehaviour<MultiGameContPhoton>.instance.IsGameOver || SingletonBehaviour<MultiGameContPhoton>.instance.IsGamePaused)
        {
            aiming = false;
            yield break;
        }

        SingletonBehaviour<MultiGameContPhoton>.instance.BowPullEnemy4();


        ChangeBowAngle();
        yield return new WaitForSeconds(Random.Range(0.1f, 0.3f));
        ChangeBowAngle();
        yield return new WaitForSeconds(Random.Range(0.1f, 0.3f));

        ChangeBowAngle();
        // The last wait lies between ArrowStartAnimTime and half a second more. With the earlier
        // waits, each shot takes at least 0.35 seconds plus ArrowStartAnimTime.
        float rWaitTime = Random.Range(SingletonBehaviour<MultiGameContPhoton>.instance.ArrowStartAnimTime, //cas animace odstreleni
                                       SingletonBehaviour<MultiGameContPhoton>.instance.ArrowStartAnimTime + 0.5f); 

        yield return new WaitForSeconds(rWaitTime);


        if (SingletonBehaviour<MultiGameContPhoton>.instance.IsGameOver || SingletonBehaviour<MultiGameContPhoton>.instance.IsGamePaused)
        {
            aiming = false;
            yield break;
        }


        //fires if aiming arrow is not yet destroyed
        if (aaCopy == activeArrow)
        {
            activeArrow.GetComponent<BotArrowMovement>().Throw();
        }

        aiming = false;
    }

    void CalcBowAngle()
    {
        Vector3 target = SingletonBehaviour<MultiGameContPhoton>.instance.PlayerHead.transform.position;
        target = new Vector3(target.x, target.y + 1.8f, target.z);

        Vector3 moveDir = (target - activeArrow.transform.position).normalized;
        // Vector3.Angle is unsigned, 0 to 180, so the sign is set by height. A normalized
        // direction of (-1, 1) gives 45, which becomes -45 when the arrow is below the target, and
        // a target straight to the left gives 0.
        float zAngle = Vector3.Angle(Vector3.left, moveDir);

        if (activeArrow.transform.position.y < target.y)
        {
            zAngle = -zAngle;
        }

        idealZAngle = zAngle;
    }

    void ChangeBowAngle()
    {
        // For example, an idealZAngle of -20 gives the bow a random angle from -25 to -15 and the
        // head half of that, -12.5 to -7.5.
        float currentZAngle = Random.Range(idealZAngle - 5f, idealZAngle + 5f);


        SingletonBehaviour<MultiGameContPhoton>.instance.EnemyBow.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, currentZAngle));
        SingletonBehaviour<MultiGameContPhoton>.instance.EnemyHead.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, currentZAngle / 2f));
    }

    public void PlayerArrowThrown(Vector3 arrowDir)
    {
        Vector3 pNew = SingletonBehaviour<MultiGameContPhoton>.instance.PlayerBow.transform.position;
        Vector3 bNew = SingletonBehaviour<MultiGameContPhoton>.instance.EnemyBow.transform.position;

        pNew = new Vector3(pNew.x, pNew.y, 0f);
        bNew = new Vector3(bNew.x, bNew.y, 0f);
        arrowDir = new Vector3(arrowDir.x, arrowDir.y, 0f);
    }

    public void StartNewRound()
    {
        SetRandomPosition();

        // Arrows still kinematic are stuck ones or the unthrown one on the bow. Flying arrows are
        // left to destroy themselves once they drop below -5.
        DestroyBotArrows();

        Destroy(activeArrow);
        // Replacing activeArrow makes the old AimFire's aaCopy check fail, so only the new arrow's
        // run fires.
        InstantiateBotArrow();

        botShieldUse = 1;
    }

    public void DestroyBotArrows()
    {
        for (int i = 0; i < botArrows.Count; i++)
        {
            // The Unity bool test skips entries already destroyed, such as arrows that dropped
            // below -5.
            if (botArrows[i] && botArrows[i].GetComponent<Rigidbody2D>().isKinematic)
            {
                Destroy(botArrows[i]);
            }
        }

        // The new list also drops references to arrows still in flight.
        botArrows = new List<GameObject>();
    }

    public void RematchRequest()
    {
        StartCoroutine(_RematchDecision());
    }

    IEnumerator _RematchDecision()
    {
        yield return new WaitForSeconds(Random.Range(0f, 3f));

        bool accept = true;

        // The bot declines about half of all rematch requests.
        if (Random.value < 0.5f)
        {
            accept = false;
        }

        SingletonBehaviour<MultiGameContPhoton>.instance.ReceivedRematchRPC(accept);
    }

}
