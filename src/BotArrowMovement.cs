/*
 * Controls one bot-fired arrow from spawn to impact. OnEnable hides the arrow and freezes its
 * physics so it can sit on the enemy bow while BotController aims. Throw makes it visible,
 * releases the body, pushes it toward the player's head and sets isThrown, which BotController
 * polls to spawn the next arrow. In flight, Update turns the sprite along its velocity. The
 * trigger handler sticks the arrow into the player or a shield, or lets a Strong arrow pass on,
 * and reports hit parts to MultiGameContPhoton.
 */
using UnityEngine;

public class BotArrowMovement : MonoBehaviour
{

    private Rigidbody2D rigidBody;
    private Collider2D colli;
    private Vector3 lookDir = Vector3.zero;

    public bool isThrown;


    void OnEnable()
    {
        // LeanTween.alpha with a zero duration sets the alpha at once, so the arrow stays
        // invisible until Throw sets alpha back to 1.
        LeanTween.alpha(gameObject, 0f, 0);

        rigidBody = GetComponent<Rigidbody2D>();
        rigidBody.isKinematic = true;
        rigidBody.velocity = Vector2.zero;
        colli = GetComponent<Collider2D>();
    }

    void Start()
    {
        GenerateUniqueName();
    }

    void Update()
    {
        if (isThrown)
        {
            if (transform.position.y < -5f)
            {
                Destroy(gameObject);
            }

            lookDir = rigidBody.velocity;
            if (!rigidBody.isKinematic && lookDir != Vector3.zero)
            {
                Quaternion rotation = Quaternion.LookRotation(lookDir, transform.TransformDirection(Vector3.up));
                // Only the z and w components are kept, so the sprite turns about the z axis alone
                // and faces its direction of travel.
                transform.rotation = new Quaternion(0, 0, rotation.z, rotation.w);
            }
        }
    }

    void GenerateUniqueName()
    {
        // The name is passed to PlayerBodyShot and PlayerLegShot, so each arrow gets a randomized
        // name built from two random floats.
        gameObject.name = "Arrow_" + Random.Range(1.1f, 100.1f) + "AA" + Random.value;
    }

    void OnTriggerEnter2D(Collider2D coll)
    {
        //Ignoruj platformy a ramena Luku
        if (coll.tag == "PlayerBow" || coll.tag == "Platform")
            return;


        // Player hits arrive through colliders on child body parts whose parent is tagged Player.
        if ((coll.transform.parent != null) && (coll.transform.parent.tag == "Player"))
        {
            if (SingletonBehaviour<BotController>.instance.BotArrowType != ArrowType.Strong)
            {
                rigidBody.isKinematic = true;
                rigidBody.velocity = Vector2.zero;
                transform.SetParent(coll.transform);
                // Disabling the collider stops the stuck arrow from raising further triggers.
                // Strong arrows skip this branch and keep flying, so they can report more than one
                // part.
                colli.enabled = false;
            }
            else
            {
                SingletonBehaviour<SoundController>.instance.PlayArrowPenetrateSound(0f);
            }


            if (coll.gameObject.name == "head")
            {
                SingletonBehaviour<MultiGameContPhoton>.instance.PlayerHeadShot();
            }
            else if (coll.gameObject.name == "body1")
            {
                SingletonBehaviour<MultiGameContPhoton>.instance.PlayerBodyShot(gameObject.name);
            }
            else if (coll.tag == "Leg")
            {
                SingletonBehaviour<MultiGameContPhoton>.instance.PlayerLegShot(gameObject.name);
            }

        }
        else if (coll.gameObject.name == "shield")
        {
            SingletonBehaviour<SoundController>.instance.PlayArrowCrackSound(0f);

            // A shield hit sticks the arrow but leaves its collider enabled and reports no damage.
            rigidBody.isKinematic = true;
            rigidBody.velocity = Vector2.zero;
            transform.SetParent(coll.transform);
        }
    }

    public void Throw()
    {
        transform.position = SingletonBehaviour<MultiGameContPhoton>.instance.EnemyBow.transform.Find("arrow").position;
        transform.rotation = SingletonBehaviour<MultiGameContPhoton>.instance.EnemyBow.transform.rotation;


        Vector3 target = SingletonBehaviour<MultiGameContPhoton>.instance.PlayerHead.transform.position;
        // The aim point is 1.8 units above the player's head, the same point CalcBowAngle in
        // BotController aims at.
        target = new Vector3(target.x, target.y + 1.8f, target.z);
        Vector3 moveDir = (target - transform.position).normalized;



        // The random force between 20 and 30 varies the shot's reach from throw to throw.
        float force = Random.Range(20f, 30f);

        LeanTween.alpha(gameObject, 1f, 0);
        rigidBody.isKinematic = false;
        rigidBody.AddForce(moveDir * force, ForceMode2D.Force);

        SingletonBehaviour<SoundController>.instance.PlayArrowThrowSound(0f);

        isThrown = true;

        SingletonBehaviour<MultiGameContPhoton>.instance.BowPullEnemy1();
    }
}
