/*
 * Drives an enemy's arrow from its hidden wait through flight to impact. OnEnable hides the arrow
 * and holds it kinematic. Start picks a random wait of 1 to 4 seconds. Update triggers the owner's
 * bow animation ThrowAnimTime before the wait ends, then launches the arrow with a speed drawn by
 * enemy type. The spawner sets ThrowAnimTime, the two shot speeds, EnemyGO and EType, which the
 * throw uses once the wait runs out. Collisions knock off helmets, bleed on player parts or stick
 * in shields.
 */
using UnityEngine;

public class EnemyArrowMovement : MonoBehaviour {

    [SerializeField]
    private GameObject bloodParticleSystem;
    [SerializeField]
    private Transform tipOfArrow;

    public float testSpeed;

    private Rigidbody2D rigidBody;
    private Collider2D colli;
    private Vector3 lookDir = Vector3.zero;

    public bool isThrown;
    float startTime, randomWaitTime;
    float throwAnimTime, headShotSpeed, footShotSpeed;
    GameObject enemyGO; // Enemy that arrow belongs to
    EnemyType eType;
    bool isBowAnimPlaying;

    public float ThrowAnimTime {
        get { return throwAnimTime; }
        set { throwAnimTime = value; }
    }

    public float HeadShotSpeed {
        get { return headShotSpeed; }
        set { headShotSpeed = value; }
    }

    public float FootShotSpeed {
        get { return footShotSpeed; }
        set { footShotSpeed = value; }
    }

    public GameObject EnemyGO {
        get { return enemyGO; }
        set { enemyGO = value; }
    }

    public EnemyType EType {
        get { return eType; }
        set { eType = value; }
    }

    private void OnEnable() {
        // A zero-duration tween makes the arrow invisible at once; ThrowArrow sets alpha back to
        // 1.
        LeanTween.alpha(this.gameObject, 0f, 0f);
        rigidBody = GetComponent<Rigidbody2D>();
        rigidBody.isKinematic = true;
        rigidBody.velocity = Vector2.zero;
        colli = GetComponent<Collider2D>();
    }

    // Use this for initialization
    void Start() {
        isBowAnimPlaying = false;
        startTime = Time.time;
        randomWaitTime = Random.Range(1f, 4f);
    }

    // Update is called once per frame
    void Update() {
        // While the game is over or paused, a thrown arrow only keeps pointing along its velocity.
        // The throw check is skipped, though Time.time keeps advancing.
        if (GameManager.instance.IsGameOver || GameManager.instance.IsGamePaused) {
            if (!rigidBody.isKinematic && isThrown) {
                Quaternion toDirection = Quaternion.LookRotation(rigidBody.velocity, transform.TransformDirection(Vector3.up));
                transform.rotation = new Quaternion(0f, 0f, toDirection.z, toDirection.w);
            }
            return;
        }
        // Arrows that fall below y = -6, or whose enemy is gone, are removed. Destroy takes effect
        // at the end of the frame, so the rest of Update is skipped.
        if (transform.position.y < -6f || !EnemyGO) {
            Destroy(gameObject);
            return;
        }

        if (!isThrown) {
            lookDir = new Vector3(-0.5f, 0.5f, 0f);
            float currentTime = Time.time - startTime;
            if (currentTime > randomWaitTime) {
                ThrowArrow();
            }
            else if (currentTime > randomWaitTime - throwAnimTime && !isBowAnimPlaying) {
                isBowAnimPlaying = true;
                EnemyGO.GetComponent<EnemyBehaviour>().PlayBowAnim();
            }
        }
        else {
            lookDir = rigidBody.velocity;
        }

        if (lookDir != Vector3.zero) {
            // Only the z and w parts of the look rotation are kept, so the sprite turns about the
            // z axis to face lookDir.
            Quaternion toDirection = Quaternion.LookRotation(lookDir, transform.TransformDirection(Vector3.up));
            transform.rotation = new Quaternion(0f, 0f, toDirection.z, toDirection.w);
        }
    }

    /// <summary>
    /// Restarts the wait from now; randomWaitTime is not rerolled.
    /// </summary>
    public void ResetStartTime() {
        startTime = Time.time;
    }

    private void OnTriggerEnter2D(Collider2D coll) {
        if (coll.tag == "Helmet") {
            SoundController.instance.PlayHelmetDownSound(0);
            // With the Bogatyr character the helmet stays on and the arrow is not destroyed, so
            // only the sound plays.
            if(InventoryController.instance.CurrentCharacter != CharacterType.Bogatyr) {
                coll.transform.SetParent(null);
                Rigidbody2D helmetBody = coll.GetComponent<Rigidbody2D>();
                coll.GetComponent<PolygonCollider2D>().enabled = false;
                helmetBody.isKinematic = false;
                helmetBody.AddForce(new Vector2(-100f, 0f));
                Destroy(gameObject);
            }
        }
        else if (coll.transform.parent != null && coll.transform.parent.tag == "Player") {
            // Stops the arrow and disables its collider so it triggers no further hits; the blood
            // effect, not the arrow, is parented to the hit part.
            rigidBody.isKinematic = true;
            rigidBody.velocity = Vector2.zero;
            colli.enabled = false;
            GameObject blood = Instantiate(bloodParticleSystem, tipOfArrow.position, Quaternion.Euler(0f, 90f, 0f));
            SoundController.instance.PlayBloodSquirtSound(0);
            blood.transform.SetParent(coll.transform);
        }
        else if (coll.tag == "Shield") {
            // The arrow is made kinematic and parented to the shield so it moves with it; its
            // collider stays enabled.
            SoundController.instance.PlayArrowCrackSound(0);
            rigidBody.isKinematic = true;
            rigidBody.velocity = Vector2.zero;
            transform.SetParent(coll.transform);
        }
    }

    void ThrowArrow() {
        Vector2 throwDir = new Vector2(-0.5f, 0.5f);
        float speed = GetSpeedByEnemyType();
        rigidBody.isKinematic = false;
        // A single force along the fixed up-left direction, scaled by the chosen speed.
        rigidBody.AddForce(throwDir * speed, ForceMode2D.Force);
        SoundController.instance.PlayArrowThrowSound(0);
        LeanTween.alpha(gameObject, 1f, 0f);
        isThrown = true;
        isBowAnimPlaying = false;
    }

    /// <summary>
    /// Green and yellow get speeds between foot and head speed, while red, janissary and bogatyr
    /// get speeds around head speed. With foot 10 and head 16, diff is 6: green gets 8 to 12,
    /// yellow 9 to 14, red 14.5 to 17.5 and templar 14.5 to 16.5. Any other type gets 10.
    /// </summary>
    float GetSpeedByEnemyType() {
        float returnVal = 10f;
        float diff = (headShotSpeed - footShotSpeed);
        switch (eType) {
            case EnemyType.Green:
                returnVal = Random.Range(footShotSpeed - 2f, footShotSpeed + (diff / 3f));
                break;
            case EnemyType.Yellow:
                returnVal = Random.Range(footShotSpeed - 1f, footShotSpeed + (diff * 2f / 3f));
                break;
            case EnemyType.Red:
            case EnemyType.Janissary:
            case EnemyType.Bogatyr:
                returnVal = Random.Range(headShotSpeed - 1.5f, headShotSpeed + 1.5f);
                break;
            case EnemyType.Templar:
                returnVal = Random.Range(headShotSpeed - 1.5f, headShotSpeed + 0.5f);
                break;
        }
        return returnVal;
    }
}
