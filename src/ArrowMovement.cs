/*
 * Drives one arrow from aiming to flight. While the arrow is unthrown, Update reads a drag on the
 * left half of the screen, either through per-touch phases when two or more fingers are down or
 * through the mouse path otherwise. The drag from touchStartPos to touchEndPos becomes an aim
 * direction and a clamped speed; the speed selects one of four bow-pull stages and feeds a
 * segmented trajectory preview. A release after the start delay calls ThrowArrow, which makes the
 * body dynamic, pushes it along transform.right and clears the preview; Chukonu bows also clone
 * the arrow twice and launch the copies after short delays. Once thrown, the arrow turns to face
 * its velocity, and OnTriggerEnter2D decides whether it sticks in an enemy, passes through, knocks
 * off a helmet or collects a pickup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class ArrowMovement : MonoBehaviour
{
    /// <summary>
    /// Spawned at the tip when an enemy part is hit; each instance is parented to the hit collider
    /// so it moves with that part.
    /// </summary>
    [SerializeField]
    private GameObject bloodParticleSystem;

    [SerializeField]
    private Transform tipOfArrow;

    [SerializeField]
    private GameObject trajectoryPrefab;

    [SerializeField]
    private GameObject trajectoryPoint;

    /// <summary>
    /// Assigned to every preview segment as CreateAndGetLine builds it.
    /// </summary>
    [SerializeField]
    private Material currentLineMaterial;

    /// <summary>
    /// Drag anchor recorded on press; start minus end gives the aim, and the drag length times 20
    /// gives the speed.
    /// </summary>
    private Vector3 touchStartPos;

    private Vector3 touchEndPos;

    public Transform TipOfArrow
    {
        get
        {
            return tipOfArrow;
        }
    }

    /// <summary>
    /// Before release this holds the aim, updated only when its x is positive, so a backward drag
    /// keeps the last forward aim. After release it holds the velocity. A zero value means no
    /// rotation is applied.
    /// </summary>
    private Vector3 lookDir = Vector3.zero;

    private Rigidbody2D rigidBody;

    private Collider2D colli;

    /// <summary>
    /// Set by ThrowArrow and by the Chukonu coroutine; once true, input is no longer read and the
    /// arrow follows its velocity.
    /// </summary>
    public bool isThrown = false;

    /// <summary>
    /// Drag speeds are length times 20, so with these values a drag up to 0.5 units is stage 1, up
    /// to 1 unit stage 2, up to 1.5 units stage 3 and beyond that stage 4. maxSpeed and minSpeed
    /// also clamp the launch speed.
    /// </summary>
    private float maxSpeed = 30f;
    private float bow3Speed = 20f;
    private float minSpeed = 10f;

    /// <summary>
    /// Segments of the current preview. The list is created in Start, and RemoveTrajectoryLines
    /// reads it, so Start must run before any removal.
    /// </summary>
    private List<LineRenderer> lrList;

    /// <summary>
    /// Throws and stage changes wait until throwInterval seconds have passed since Start; an
    /// earlier release only resets the bow through BowEmpty.
    /// </summary>
    private float startTime;
    private float throwInterval;

    /// <summary>
    /// Last announced pull stage (1 to 4, or 0 before any). BowPull and its sound fire only when
    /// the stage changes, not on every frame of a drag.
    /// </summary>
    private int bowState;

    /// <summary>
    /// Stays zero until the start delay has passed, and the preview is not drawn while it is zero.
    /// </summary>
    private float trajectorySpeed;

    /// <summary>
    /// When the "FTOn" preference is 1 and the device supports pressure, ThrowArrow uses
    /// touchPressure instead of the drag length.
    /// </summary>
    private bool isFTOn;
    private float touchPressure;

    /// <summary>
    /// A zero-duration fade to alpha 0 hides the arrow immediately, and the body is held kinematic
    /// and still; ThrowArrow and the Chukonu coroutine restore full alpha. Clones made by
    /// Instantiate run this too, so they start hidden and still.
    /// </summary>
    private void OnEnable()
    {
        LeanTween.alpha(gameObject, 0f, 0f);

        rigidBody = GetComponent<Rigidbody2D>();
        rigidBody.isKinematic = true;
        rigidBody.velocity = Vector2.zero;
        colli = GetComponent<Collider2D>();
    }

    private void Start()
    {
        lrList = new List<LineRenderer>();

        // Read once, so later changes to ArrowStartAnimTime do not affect this arrow.
        throwInterval = SingletonBehaviour<GameManager>.instance.ArrowStartAnimTime;

        startTime = Time.time;

        bowState = 0;

        GenerateUniqueName();

        isFTOn = EncryptedPlayerPrefs.GetInt("FTOn", 0) == 1 ? true : false;
    }

    private void Update()
    {
        // While the game is over, paused or frozen, no input is read, but a flying arrow still
        // turns toward its velocity. Keeping only the z and w components of the look rotation
        // leaves a turn about the Z axis.
        if (SingletonBehaviour<GameManager>.instance.IsGameOver || SingletonBehaviour<GameManager>.instance.IsGamePaused || Time.timeScale == 0f)
        {
            if(!rigidBody.isKinematic && isThrown)
            {
                Quaternion targetRotation = Quaternion.LookRotation(rigidBody.velocity, transform.TransformDirection(Vector3.up));
                transform.rotation = new Quaternion(0f, 0f, targetRotation.z, targetRotation.w);
            }

            return;
        }

        // Destroy is deferred until after this frame, so the rest of Update still runs.
        if (transform.position.y < -6f)
        {
            Destroy(gameObject);
        }

        if (!isThrown)
        {
            if (Input.touchCount > 1)
            {
                Touch[] touches = Input.touches;

                for(int i = 0; i < Input.touchCount; i++)
                {
                    Vector3 currentTouchPosition = Camera.main.ScreenToWorldPoint(touches[i].position);

                    // Only touches with world x < 0 count, and every phase skips the top-left
                    // corner region where x < -3.5 and y > 3.
                    if (touches[i].phase == TouchPhase.Began && currentTouchPosition.x < 0f)
                    {
                        if(currentTouchPosition.x < -3.5f && currentTouchPosition.y > 3f)
                        {
                            continue;
                        }                        

                        touchStartPos = new Vector3(currentTouchPosition.x, currentTouchPosition.y, 0);
                    }

                    if (touches[i].phase == TouchPhase.Ended && currentTouchPosition.x < 0f)
                    {
                        if (currentTouchPosition.x < -3.5f && currentTouchPosition.y > 3f)
                        {
                            continue;
                        }

                        // A release over a UI element does not throw.
                        if (EventSystem.current.IsPointerOverGameObject(touches[i].fingerId))
                        {
                            continue;
                        }

                        // A throw needs the start delay to have passed and no non-permeable
                        // shield; otherwise the bow is reset unless the game is over.
                        if (Time.time - startTime > throwInterval && !SingletonBehaviour<GameManager>.instance.IsNonPermeableShieldActive)
                        {
                            touchEndPos = new Vector3(currentTouchPosition.x, currentTouchPosition.y, 0);

                            ThrowArrow();
                        }
                        else
                        {
                            if (!SingletonBehaviour<GameManager>.instance.IsGameOver)
                            {
                                SingletonBehaviour<GameManager>.instance.BowEmpty();
                            }
                        }
                    }

                    if (touches[i].phase == TouchPhase.Moved && currentTouchPosition.x < 0f)
                    {
                        if (currentTouchPosition.x < -3.5f && currentTouchPosition.y > 3f)
                        {
                            continue;
                        }

                        touchEndPos = new Vector3(currentTouchPosition.x, currentTouchPosition.y, 0);
                        touchPressure = touches[i].pressure;

                        // The aim points from the finger back toward the press point, like a drawn
                        // bowstring.
                        Vector3 direction = (touchStartPos - touchEndPos).normalized;
                        if(direction.x > 0f)
                        {
                            lookDir = direction;
                        }

                        if (Time.time - startTime > throwInterval)
                        {
                            // For example, a 1.2-unit drag gives 24, which is stage 3 and kept; a
                            // 2-unit drag gives 40, which is stage 4 and cut to 30; a 0.3-unit
                            // drag gives 6, which is stage 1 and raised to 10.
                            trajectorySpeed = Vector3.Distance(touchStartPos, touchEndPos) * 20f;

                            if (trajectorySpeed > maxSpeed)
                            {
                                if (!SingletonBehaviour<GameManager>.instance.IsGameOver && bowState != 4)
                                {
                                    SingletonBehaviour<GameManager>.instance.BowPull4();
                                    SingletonBehaviour<SoundController>.instance.PlayYayGerme4Sound();
                                    bowState = 4;
                                }

                                trajectorySpeed = maxSpeed;
                            }
                            else if (trajectorySpeed > bow3Speed)
                            {
                                if (!SingletonBehaviour<GameManager>.instance.IsGameOver && bowState != 3)
                                {
                                    SingletonBehaviour<GameManager>.instance.BowPull3();
                                    SingletonBehaviour<SoundController>.instance.PlayYayGerme3Sound();
                                    bowState = 3;
                                }
                            }
                            else if (trajectorySpeed > minSpeed)
                            {
                                if (!SingletonBehaviour<GameManager>.instance.IsGameOver && bowState != 2)
                                {
                                    SingletonBehaviour<GameManager>.instance.BowPull2();
                                    SingletonBehaviour<SoundController>.instance.PlayYayGerme2Sound();
                                    bowState = 2;
                                }
                            }
                            else
                            {
                                if (!SingletonBehaviour<GameManager>.instance.IsGameOver &&  bowState != 1)
                                {
                                    SingletonBehaviour<GameManager>.instance.BowPull1();
                                    SingletonBehaviour<SoundController>.instance.PlayYayGerme1Sound();
                                    bowState = 1;
                                }

                                trajectorySpeed = minSpeed;
                            }
                        }
                    }
                }
            }
            else
            {
                Vector3 currentTouchPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                // Same corner exclusion as the touch path, computed once for all three checks.
                bool isInCorner = currentTouchPosition.x < -3.5f && currentTouchPosition.y > 3f;

                // Press, release and hold are tested in that order, so a single frame handles at
                // most one of them.
                if (Input.GetMouseButtonDown(0) && currentTouchPosition.x < 0f && !isInCorner)
                {
                    touchStartPos = new Vector3(currentTouchPosition.x, currentTouchPosition.y, 0);
                }
                else if (Input.GetMouseButtonUp(0) && currentTouchPosition.x < 0f && !isInCorner && !EventSystem.current.IsPointerOverGameObject())
                {
                    // Same throw rule as the touch release; the pointer check above uses the mouse
                    // pointer, not a finger ID.
                    if (Time.time - startTime > throwInterval && !SingletonBehaviour<GameManager>.instance.IsNonPermeableShieldActive)
                    {
                        touchEndPos = new Vector3(currentTouchPosition.x, currentTouchPosition.y, 0);

                        ThrowArrow();
                    }
                    else
                    {
                        if (!SingletonBehaviour<GameManager>.instance.IsGameOver)
                        {
                            SingletonBehaviour<GameManager>.instance.BowEmpty();
                        }
                    }
                }
                else if (Input.GetMouseButton(0) && currentTouchPosition.x < 0f && !isInCorner)
                {
                    touchEndPos = new Vector3(currentTouchPosition.x, currentTouchPosition.y, 0);
                    // A single finger reaches this mouse path; the mouse alone has no pressure.
                    if (Input.touchCount > 0)
                        touchPressure = Input.touches[0].pressure;

                    Vector3 direction = (touchStartPos - touchEndPos).normalized;
                    if (direction.x > 0f)
                    {
                        lookDir = direction;
                    }

                    // Same stage ladder and clamping as the touch path.
                    if (Time.time - startTime > throwInterval)
                    {
                        trajectorySpeed = Vector3.Distance(touchStartPos, touchEndPos) * 20f;

                        if (trajectorySpeed > maxSpeed)
                        {
                            if (!SingletonBehaviour<GameManager>.instance.IsGameOver && bowState != 4)
                            {
                                SingletonBehaviour<GameManager>.instance.BowPull4();
                                SingletonBehaviour<SoundController>.instance.PlayYayGerme4Sound();
                                bowState = 4;
                            }

                            trajectorySpeed = maxSpeed;
                        }
                        else if (trajectorySpeed > bow3Speed)
                        {
                            if (!SingletonBehaviour<GameManager>.instance.IsGameOver && bowState != 3)
                            {
                                SingletonBehaviour<GameManager>.instance.BowPull3();
                                SingletonBehaviour<SoundController>.instance.PlayYayGerme3Sound();
                                bowState = 3;
                            }
                        }
                        else if (trajectorySpeed > minSpeed)
                        {
                            if (!SingletonBehaviour<GameManager>.instance.IsGameOver && bowState != 2)
                            {
                                SingletonBehaviour<GameManager>.instance.BowPull2();
                                SingletonBehaviour<SoundController>.instance.PlayYayGerme2Sound();
                                bowState = 2;
                            }
                        }
                        else
                        {
                            if (!SingletonBehaviour<GameManager>.instance.IsGameOver && bowState != 1)
                            {
                                SingletonBehaviour<GameManager>.instance.BowPull1();
                                SingletonBehaviour<SoundController>.instance.PlayYayGerme1Sound();
                                bowState = 1;
                            }

                            trajectorySpeed = minSpeed;
                        }
                    }
                }
            }
        }
        else
        {
            // After release the arrow faces its velocity; the Vector2 widens to a Vector3 with z =
            // 0.
            lookDir = rigidBody.velocity;
        }

        if (isThrown)
        {
            // No turning while kinematic, which is the state after the arrow sticks in an enemy.
            if (!rigidBody.isKinematic && lookDir != Vector3.zero)
            {
                Quaternion targetRotation = Quaternion.LookRotation(lookDir, transform.TransformDirection(Vector3.up));
                transform.rotation = new Quaternion(0f, 0f, targetRotation.z, targetRotation.w);
            }
        }
        else
        {
            // A preview needs both a forward aim and a speed from a drag that came after the start
            // delay.
            if(lookDir != Vector3.zero && trajectorySpeed != 0f)
            {
                Quaternion targetRotation = Quaternion.LookRotation(lookDir, transform.TransformDirection(Vector3.up));
                Quaternion rotation = new Quaternion(0f, 0f, targetRotation.z, targetRotation.w);

                // The aim is applied only within 85 degrees of horizontal, that is z in [0, 85) or
                // (275, 360]. Steeper aims are ignored, and the arrow and bow keep their last
                // angle.
                if (rotation.eulerAngles.z >= 0f && rotation.eulerAngles.z < 85f || (rotation.eulerAngles.z > 275f && rotation.eulerAngles.z <= 360f))
                {
                    transform.rotation = rotation;

                    SingletonBehaviour<GameManager>.instance.ChangeBowRotation(rotation);

                    // Preview launch velocity is lookDir times speed / 50 / 0.0347; for example,
                    // speed 30 gives about 17.3 units per second. distance is the base preview
                    // length before scaling.
                    float travelTime = 0.0347f;
                    float distance = 2.3f;

                    // Bow types are checked before characters, so the character lengths apply only
                    // when the bow matches none of the listed bows. The lengths are 2.3 for Bow3,
                    // 4.6 for Bow4, 6.9 for Bow5, SorcererBow and ElvisBow, and 5.75 for the
                    // characters. With no match, no new preview is drawn.
                    if (!SingletonBehaviour<GameManager>.instance.Shield.activeSelf || SingletonBehaviour<InventoryController>.instance.CurrentShield == ShieldType.Permeable)
                    {
                        if (SingletonBehaviour<InventoryController>.instance.CurrentBow == BowType.Bow3)
                        {
                            PlotTrajectory(transform.position, lookDir * trajectorySpeed / 50f / travelTime, 0.05f, distance);
                        }
                        else if (SingletonBehaviour<InventoryController>.instance.CurrentBow == BowType.Bow4)
                        {
                            PlotTrajectory(transform.position, lookDir * trajectorySpeed / 50f / travelTime, 0.05f, 2f * distance);
                        }
                        else if (
                            SingletonBehaviour<InventoryController>.instance.CurrentBow == BowType.Bow5
                            || SingletonBehaviour<InventoryController>.instance.CurrentBow == BowType.SorcererBow
                            || SingletonBehaviour<InventoryController>.instance.CurrentBow == BowType.ElvisBow
                        )
                        {
                            PlotTrajectory(transform.position, lookDir * trajectorySpeed / 50f / travelTime, 0.05f, 3f * distance);
                        }
                        else if(
                            SingletonBehaviour<InventoryController>.instance.CurrentCharacter == CharacterType.Janissary
                            || SingletonBehaviour<InventoryController>.instance.CurrentCharacter == CharacterType.Bogatyr
                            || SingletonBehaviour<InventoryController>.instance.CurrentCharacter == CharacterType.Templar
                        )
                        {
                            PlotTrajectory(transform.position, lookDir * trajectorySpeed / 50f / travelTime, 0.05f, 2.5f * distance);
                        }
                    }
                    else
                    {
                        SingletonBehaviour<GameManager>.instance.ShieldWaitWarning.SetActive(true);
                    }
                }
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D coll)
    {
        // Enemy bows and platforms are passed through with no effect.
        if (coll.tag == "EnemyBow" || coll.tag == "Platform")
        {
            return;
        }

        // A helmet on a non-Bogatyr enemy stops a non-Strong arrow. The arrow is destroyed, and
        // the helmet is detached, has its collider disabled, and is pushed right with a force of
        // 100. Because Destroy is deferred, the enemy check below still runs.
        if (coll.tag == "Helmet" && SingletonBehaviour<InventoryController>.instance.CurrentArrow != ArrowType.Strong && coll.transform.parent.parent.GetComponent<EnemyBehaviour>().Type != EnemyType.Bogatyr)
        {
            SingletonBehaviour<SoundController>.instance.PlayHelmetDownSound();

            Destroy(gameObject);

            coll.transform.SetParent(null);

            Rigidbody2D helmetRigidbody = coll.GetComponent<Rigidbody2D>();

            coll.GetComponent<PolygonCollider2D>().enabled = false;

            helmetRigidbody.isKinematic = false;
            helmetRigidbody.AddForce(new Vector2(100f, 0f));
        }

        // A hit counts as an enemy part when the parent, grandparent or great-grandparent of the
        // collider is tagged "Enemy".
        if ((coll.transform.parent != null && coll.transform.parent.tag == "Enemy") ||
            (coll.transform.parent != null && coll.transform.parent.parent != null && coll.transform.parent.parent.tag == "Enemy") || 
            (coll.transform.parent != null && coll.transform.parent.parent != null && coll.transform.parent.parent.parent != null && coll.transform.parent.parent.parent.tag == "Enemy"
            )
            )
        {
            // Non-Strong arrows stop, become children of the hit part so they move with it, and
            // disable their collider so no further triggers fire. Strong arrows keep flying.
            if (SingletonBehaviour<InventoryController>.instance.CurrentArrow != ArrowType.Strong)
            {
                rigidBody.isKinematic = true;
                rigidBody.velocity = Vector2.zero;

                transform.SetParent(coll.transform);

                colli.enabled = false;
            }
            else
            {
                SingletonBehaviour<SoundController>.instance.PlayArrowPenetrateSound();
            }

            GameObject blood = Instantiate(bloodParticleSystem, tipOfArrow.position, Quaternion.Euler(0f, 270f, 0f));
            SingletonBehaviour<SoundController>.instance.PlayBloodSquirtSound();
            blood.transform.SetParent(coll.transform);
        }
        else if (coll.tag == "HealthPotion")
        {
            // Pickups are consumed; a Strong arrow survives the hit and can keep going.
            Destroy(coll.gameObject);

            SingletonBehaviour<SoundController>.instance.PlayPotionShatterSound();

            SingletonBehaviour<GameManager>.instance.PlayerHealthPotion();

            if (SingletonBehaviour<InventoryController>.instance.CurrentArrow != ArrowType.Strong)
            {
                Destroy(gameObject);
            }
        }
        else if (coll.tag == "CoinCase" || coll.tag == "CoinCaseBlue" || coll.tag == "CoinCaseRed")
        {
            SingletonBehaviour<GameManager>.instance.PlayerCoinCase(coll.gameObject);

            if (SingletonBehaviour<InventoryController>.instance.CurrentArrow != ArrowType.Strong)
            {
                Destroy(gameObject);
            }
        }
        else if (coll.tag == "HelmetPrefab")
        {
            // The hit object's first child is removed and the object is reported, and the arrow
            // keeps flying.
            Destroy(coll.transform.GetChild(0).gameObject);

            SingletonBehaviour<GameManager>.instance.PlayerShotHelmet(coll.gameObject);
        }
    }

    /// <summary>
    /// The force goes along transform.right, which Update has already turned to the aim, so lookDir
    /// is not read here.
    /// </summary>
    private void ThrowArrow()
    {
        Vector3 direction = transform.right;

        float speed = Vector3.Distance(touchStartPos, touchEndPos) * 20f;

        if (Input.touchPressureSupported && isFTOn)
        {
            // For example, a pressure of 1.5 gives 15. Either source is then clamped to [10, 30].
            speed = touchPressure * 10f;
        }

        if (speed > maxSpeed)
        {
            speed = maxSpeed;
        }
        else if (speed < minSpeed)
        {
            speed = minSpeed;
        }

        rigidBody.isKinematic = false;

        // The preview lines are removed before cloning, and the copies are made before isThrown is
        // set.
        RemoveTrajectoryLines();

        if (SingletonBehaviour<InventoryController>.instance.CurrentBow == BowType.Chukonu)
        {
            for (int i = 0; i < 2; i++)
            {
                GameObject sidewaysArrow = Instantiate(gameObject);

                // Copy 0 gets +3 to +6 and copy 1 gets -6 to -3, so the copies fly at 33–36 and
                // 24–27. This arrow uses maxSpeed whatever the drag length.
                float randomSpeed = UnityEngine.Random.Range(-6f, -3f);

                if(i == 0)
                {
                    randomSpeed = UnityEngine.Random.Range(6f, 3f);                    
                }

                sidewaysArrow.GetComponent<ArrowMovement>().ThrowArrowChukonu(maxSpeed + randomSpeed, 0.2f * (i + 1));
            }

            this.rigidBody.AddForce(direction * maxSpeed, ForceMode2D.Force);
        }
        else
        {
            this.rigidBody.AddForce(direction * speed, ForceMode2D.Force);
        }

        // Every arrow type other than Standard and Flamed plays the strong throw sound.
        if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Standard)
        {
            SingletonBehaviour<SoundController>.instance.PlayArrowThrowSound();
        }
        else if(SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Flamed)
        {
            SingletonBehaviour<SoundController>.instance.PlayArrowThrowFlamedSound();
        }
        else
        {
            SingletonBehaviour<SoundController>.instance.PlayArrowThrowStrongSound();
        }

        isThrown = true;

        LeanTween.alpha(gameObject, 1f, 0f);

        SingletonBehaviour<GameManager>.instance.BowEmpty();
    }

    /// <summary>
    /// Called on the copies from ThrowArrow; the delay staggers them 0.2 s and 0.4 s behind the
    /// original.
    /// </summary>
    public void ThrowArrowChukonu(float speed, float waitTime)
    {
        StartCoroutine(_ThrowArrowChu(speed, waitTime));
    }

    /// <summary>
    /// After the delay, the copy launches along its own transform.right, which it took from the
    /// original when it was cloned.
    /// </summary>
    IEnumerator _ThrowArrowChu(float speed, float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        Vector3 dir = transform.right;

        rigidBody.isKinematic = false;

        rigidBody.AddForce(dir * speed, ForceMode2D.Force);

        isThrown = true;

        LeanTween.alpha(gameObject, 1f, 0f);
    }

    /// <summary>
    /// BodyScript passes the arrow's name to BodyShotEnemy. Two random parts make equal names
    /// between arrows unlikely, though not impossible.
    /// </summary>
    private void GenerateUniqueName()
    {
        gameObject.name = "Arrow_" + UnityEngine.Random.Range(1.1f, 100.1f) + "AA" + UnityEngine.Random.value;
    }

    /// <summary>
    /// Constant-acceleration position start + v·t + ½·g·t² using Physics.gravity; t = 0 returns
    /// start.
    /// </summary>
    public Vector3 PlotTrajectoryAtTime(Vector3 start, Vector3 startVelocity, float time)
    {
        return start + startVelocity * time + Physics.gravity * time * time * 0.5f;
    }

    /// <summary>
    /// The path is sampled every timestep seconds, with one line segment between consecutive
    /// samples. Sampling stops at the first sample whose straight-line distance from start exceeds
    /// maxDistance. For example, 17.3 units per second with a 0.05 step moves about 0.87 units per
    /// step, so a 2.3-unit limit gives roughly two segments.
    /// </summary>
    public void PlotTrajectory(Vector3 start, Vector3 startVelocity, float timestep, float maxDistance)
    {
        RemoveTrajectoryLines();        

        lrList = new List<LineRenderer>();

        Vector3 prev = start;

        for (int i = 1; ; i++)
        {
            float t = timestep * i;
            Vector3 pos = PlotTrajectoryAtTime(start, startVelocity, t);

            float distance = Vector3.Distance(start, pos);

            if(distance > maxDistance)
            {
                break;
            }

            LineRenderer lr = CreateAndGetLine();

            lrList.Add(lr);

            lr.SetVertexCount(2);
            lr.SetPosition(0, prev);
            lr.SetPosition(1, pos);

            float d = Vector3.Distance(prev, pos);

            // Tiling grows by 12 repeats per unit of segment length, so the texture pattern keeps
            // the same spacing on short and long segments.
            lr.material.mainTextureScale = new Vector2(d * 12f, 1f); 
            
            prev = pos;
        }
    }

    private void RemoveTrajectoryLines()
    {
        // The Unity bool check skips segments that were already destroyed. The list is not cleared
        // here; PlotTrajectory replaces it.
        for (int i = 0; i < lrList.Count; i++)
        {
            if (lrList[i])
            {
                // The copy that PlotTrajectory's material access made goes with its line.
                Destroy(lrList[i].material);
                Destroy(lrList[i].gameObject);
            }
        }
    }

    /// <summary>
    /// Each segment is a new root object, not a child of the arrow, so it stays in place as the
    /// arrow moves and has to be destroyed explicitly.
    /// </summary>
    private LineRenderer CreateAndGetLine()
    {
        GameObject child = new GameObject();
        child.transform.position = transform.position;
        LineRenderer lr = child.AddComponent<LineRenderer>();
        lr.SetWidth(0.08f, 0.08f);
        lr.material = currentLineMaterial;
        return lr;
    }

    /// <summary>
    /// Removing the preview here keeps segments from staying in the scene after the arrow is gone.
    /// </summary>
    private void OnDestroy()
    {
        RemoveTrajectoryLines();
    }
}
