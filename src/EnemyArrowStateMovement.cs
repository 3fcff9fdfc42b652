/*
 * A flight-only arrow with no wait or throw: whatever sets its velocity launches it, and Update
 * turns it along that velocity and destroys it below y = -6. Hits on helmets, player parts and
 * shields are handled as for the waiting arrow, except that a helmet is always knocked off, with
 * no check of the current character.
 */
using UnityEngine;

public class EnemyArrowStateMovement : MonoBehaviour
{
    [SerializeField]
    private GameObject bloodParticleSystem;
    [SerializeField]
    private Transform tipOfArrow;

    private Rigidbody2D rigidBody;
    private Collider2D colli;
    private Vector3 lookDir = Vector3.zero;

    public bool isThrown;
    float startTime, randomWaitTime;
    float throwAnimTime, headShotSpeed, footShotSpeed;
    GameObject enemyGO; // Enemy that arrow belongs to
    EnemyType eType;
    bool isBowAnimPlaying;

    public float ThrowAnimTime
    {
        get { return throwAnimTime; }
        set { throwAnimTime = value; }
    }

    public float HeadShotSpeed
    {
        get { return headShotSpeed; }
        set { headShotSpeed = value; }
    }

    public float FootShotSpeed
    {
        get { return footShotSpeed; }
        set { footShotSpeed = value; }
    }

    public GameObject EnemyGO
    {
        get { return enemyGO; }
        set { enemyGO = value; }
    }

    public EnemyType EType
    {
        get { return eType; }
        set { eType = value; }
    }

    private void OnEnable()
    {
        rigidBody = GetComponent<Rigidbody2D>();
        colli = GetComponent<Collider2D>();
    }

    void Start()
    {
        isBowAnimPlaying = false;
        startTime = Time.time;
        randomWaitTime = Random.Range(1f, 4f);
    }

    void Update()
    {
        // Destroy takes effect at the end of the frame, so the rotation below still runs this
        // frame.
        if (transform.position.y < -6f)
        {
            Destroy(gameObject);
        }

        // Before launch the velocity is zero, and the check below leaves the rotation alone.
        lookDir = rigidBody.velocity;

        if (lookDir != Vector3.zero)
        {
            Quaternion toDirection = Quaternion.LookRotation(lookDir, transform.TransformDirection(Vector3.up));
            transform.rotation = new Quaternion(0f, 0f, toDirection.z, toDirection.w);
        }
    }

    private void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.tag == "Helmet")
        {
            SoundController.instance.PlayHelmetDownSound(0);
            // The helmet handling below still runs after Destroy, since removal waits until the
            // end of the frame.
            Destroy(gameObject);
            coll.transform.SetParent(null);
            Rigidbody2D helmetBody = coll.GetComponent<Rigidbody2D>();
            coll.GetComponent<PolygonCollider2D>().enabled = false;
            helmetBody.isKinematic = false;
            helmetBody.AddForce(new Vector2(-100f, 0f));
        }
        else if (coll.transform.parent != null && coll.transform.parent.tag == "Player")
        {
            // Stops the arrow and turns off its collider so one hit gives one blood effect.
            rigidBody.isKinematic = true;
            rigidBody.velocity = Vector2.zero;
            colli.enabled = false;
            GameObject blood = Instantiate(bloodParticleSystem, tipOfArrow.position, Quaternion.Euler(0f, 90f, 0f));
            SoundController.instance.PlayBloodSquirtSound(0);
            blood.transform.SetParent(coll.transform);
        }
        else if (coll.tag == "Shield")
        {
            // Sticks the arrow to the shield by parenting it there with no velocity.
            SoundController.instance.PlayArrowCrackSound(0);
            rigidBody.isKinematic = true;
            rigidBody.velocity = Vector2.zero;
            transform.SetParent(coll.transform);
        }

    }

}
