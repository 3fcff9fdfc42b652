/*
 * Runs one training arrow from aiming to flight. While the arrow sits hidden and kinematic on the
 * bow, Update reads a drag on the left of the screen, turns its length into a clamped speed and
 * pull stage, and turns arrow and bow toward the pull-back direction while redrawing a preview
 * path. On release, ThrowArrow makes the body dynamic, applies an impulse along the arrow's right
 * axis and shows it; a Chukonu bow also fires two delayed clones. In flight the arrow faces its
 * velocity and sticks into enemy parts unless it is strong.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class ArrowMovementTraining : MonoBehaviour
{
    [SerializeField]
    private Transform tipOfArrow;
    [SerializeField]
    private LineRenderer lineRenderer;
    [SerializeField]
    private Material currentLineMaterial;
    [SerializeField]
    private GameObject trajectoryPrefab;

    private Vector3 touchStartPos;
    private Vector3 touchEndPos;
    private Rigidbody2D rigidBody;
    private Collider2D colli;
    /// <summary>
    /// Aim direction while on the bow, and the velocity direction once thrown; zero means no aim
    /// has been taken yet, which blocks both rotation branches in Update.
    /// </summary>
    private Vector3 lookDir = Vector3.zero;
    /// <summary>
    /// Speed thresholds in drag units times 20: above maxSpeed is pull stage 4 and clamped, above
    /// bow3Speed stage 3, above minSpeed stage 2, otherwise stage 1 and raised to minSpeed.
    /// </summary>
    private float maxSpeed = 30;
    private float bow3Speed = 20;
    private float minSpeed = 10;
    /// <summary>
    /// Set only by ThrowArrow and _ThrowArrowChu; once true, input is ignored and the arrow rotates
    /// with its velocity.
    /// </summary>
    public bool isThrown = false;
    private List<LineRenderer> lrList;
    private float startTime;
    /// <summary>
    /// Delay after Start before a drag can set a speed or a release can throw, taken from the
    /// manager's arrow start animation time.
    /// </summary>
    private float throwInterval;
    private GameObject flamePS;
    /// <summary>
    /// Last reported pull stage, 0 before any pull, so each BowPull call and its sound fire only
    /// when the stage changes rather than every frame.
    /// </summary>
    private int bowState = 0;
    /// <summary>
    /// Preview speed from the current drag; zero until the first drag after throwInterval, which
    /// keeps the bow from turning before then.
    /// </summary>
    private float trajectorySpeed = 0;

    public Transform TipOfArrow
    {
        get { return tipOfArrow; }
    }

    private void OnEnable()
    {
        // Fades the arrow to fully transparent at once; ThrowArrow and _ThrowArrowChu set it back
        // to opaque at launch.
        LeanTween.alpha(gameObject, 0, 0);
        rigidBody = GetComponent<Rigidbody2D>();
        // Kinematic with zero velocity keeps the arrow still on the bow until a throw makes it
        // dynamic; clones made by Instantiate pass through here too.
        rigidBody.isKinematic = true;
        rigidBody.velocity = Vector2.zero;
        colli = GetComponent<Collider2D>();
    }

    private void Start()
    {
        lineRenderer.useWorldSpace = true;
        lineRenderer.SetWidth(0.02f, 0.02f);
        lineRenderer.material = currentLineMaterial;
        lrList = new List<LineRenderer>();
        // startTime and throwInterval together gate aiming speed and throwing, measured from when
        // this arrow starts.
        throwInterval = SingletonBehaviour<TrainingManager>.instance.ArrowStartAnimTime;
        startTime = Time.time;
        bowState = 0;
    }
     
    void Update()
    {
        // Checked before the pause test, so arrows that have fallen out of view are removed even
        // while paused.
        if (transform.position.y < -6)
        {
            Destroy(gameObject);
        }

        if (SingletonBehaviour<TrainingManager>.instance.IsGamePaused)
        {
            return;
        }

        if (!isThrown)
        {
            // With two or more touches each touch is read separately; otherwise the mouse branch
            // below handles input.
            if (Input.touchCount > 1)
            {
                Touch[] myTouches = Input.touches;

                for (int i = 0; i < Input.touchCount; i++)
                {
                    Vector3 touchPos = Camera.main.ScreenToWorldPoint(myTouches[i].position);

                    // Only touches on the left of the world origin that are not over a UI element
                    // count, so the right side and UI buttons stay free for other controls.
                    if (myTouches[i].phase == TouchPhase.Began && touchPos.x < 0 && EventSystem.current.IsPointerOverGameObject(myTouches[i].fingerId) == false)
                    {
                        touchStartPos = new Vector3(touchPos.x, touchPos.y, 0);
                    }
                    else if (myTouches[i].phase == TouchPhase.Ended && touchPos.x < 0 && EventSystem.current.IsPointerOverGameObject(myTouches[i].fingerId) == false)
                    {
                        // Releasing too early or while a non-permeable shield is up does not
                        // throw; the bow is reset to empty and the arrow stays.
                        if (Time.time - startTime > throwInterval && !SingletonBehaviour<TrainingManager>.instance.IsNonPermeableShieldActive)
                        {
                            touchEndPos = new Vector3(touchPos.x, touchPos.y, 0);
                            ThrowArrow();                            
                        }
                        else
                        {
                            SingletonBehaviour<TrainingManager>.instance.BowEmpty();
                        }
                    }
                    else if (myTouches[i].phase == TouchPhase.Moved && touchPos.x < 0 && EventSystem.current.IsPointerOverGameObject(myTouches[i].fingerId) == false)
                    {
                        touchEndPos = new Vector3(touchPos.x, touchPos.y, 0);

                        // Pull-back direction, from the current finger position back toward the
                        // start; dragging down and left aims up and right.
                        Vector3 dir = (touchStartPos - touchEndPos).normalized;

                        // Aims pointing left are ignored and the last rightward aim is kept.
                        if (dir.x > 0)
                        {
                            lookDir = dir;
                        }

                        if (Time.time - startTime > throwInterval)
                        {
                            // Example: a drag of 0.4 gives 8, stage 1, raised to 10; 0.8 gives 16,
                            // stage 2; 1.2 gives 24, stage 3; 2 gives 40, stage 4, clamped to 30.
                            trajectorySpeed = Vector3.Distance(touchStartPos, touchEndPos) * 20;

                            if (trajectorySpeed > maxSpeed)
                            {
                                if (bowState != 4)
                                {
                                    SingletonBehaviour<TrainingManager>.instance.BowPull4();
                                    SingletonBehaviour<SoundController>.instance.PlayYayGerme4Sound();
                                    bowState = 4;
                                }
                                trajectorySpeed = maxSpeed;
                            }
                            else if (trajectorySpeed > bow3Speed)
                            {
                                if (bowState != 3)
                                {
                                    SingletonBehaviour<TrainingManager>.instance.BowPull3();
                                    SingletonBehaviour<SoundController>.instance.PlayYayGerme3Sound();
                                    bowState = 3;
                                }
                            }
                            else if (trajectorySpeed > minSpeed)
                            {
                                if (bowState != 2)
                                {
                                    SingletonBehaviour<TrainingManager>.instance.BowPull2();
                                    SingletonBehaviour<SoundController>.instance.PlayYayGerme2Sound();
                                    bowState = 2;
                                }
                            }
                            else
                            {
                                if (bowState != 1)
                                {
                                    SingletonBehaviour<TrainingManager>.instance.BowPull1();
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
                Vector3 touchPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                // Unlike touches, the mouse must also be in the lower half of the world (y below
                // 0) to start, release or drag.
                if ( Input.GetMouseButtonDown(0) && touchPos.x < 0 && touchPos.y < 0 && EventSystem.current.IsPointerOverGameObject() == false)
                {
                    //We get starting position
                    touchStartPos = new Vector3(touchPos.x, touchPos.y, 0);
                }
                else if (Input.GetMouseButtonUp(0) && touchPos.x < 0 && touchPos.y < 0 && EventSystem.current.IsPointerOverGameObject() == false)
                {
                    if (Time.time - startTime > throwInterval && !SingletonBehaviour<TrainingManager>.instance.IsNonPermeableShieldActive)
                    {
                        touchEndPos = new Vector3(touchPos.x, touchPos.y, 0);
                        ThrowArrow();
                    }
                    else
                    {
                        SingletonBehaviour<TrainingManager>.instance.BowEmpty();
                    }
                }
                else if (Input.GetMouseButton(0) && touchPos.x < 0 && touchPos.y < 0)
                {
                    touchEndPos = new Vector3(touchPos.x, touchPos.y, 0);

                    Vector3 dir = (touchStartPos - touchEndPos).normalized;

                    if (dir.x > 0)
                    {
                        lookDir = dir;
                    }

                    if (Time.time - startTime > throwInterval)
                    {
                        trajectorySpeed = Vector3.Distance(touchStartPos, touchEndPos) * 20;

                        if (trajectorySpeed > maxSpeed)
                        {
                            if (bowState != 4)
                            {
                                SingletonBehaviour<TrainingManager>.instance.BowPull4();
                                SingletonBehaviour<SoundController>.instance.PlayYayGerme4Sound();
                                bowState = 4;
                            }
                            trajectorySpeed = maxSpeed;
                        }
                        else if (trajectorySpeed > bow3Speed)
                        {
                            if (bowState != 3)
                            {
                                SingletonBehaviour<TrainingManager>.instance.BowPull3();
                                SingletonBehaviour<SoundController>.instance.PlayYayGerme3Sound();
                                bowState = 3;
                            }
                        }
                        else if (trajectorySpeed > minSpeed)
                        {
                            if (bowState != 2)
                            {
                                SingletonBehaviour<TrainingManager>.instance.BowPull2();
                                SingletonBehaviour<SoundController>.instance.PlayYayGerme2Sound();
                                bowState = 2;
                            }
                        }
                        else
                        {
                            if (bowState != 1)
                            {
                                SingletonBehaviour<TrainingManager>.instance.BowPull1();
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
            // In flight the arrow is turned to follow its physics velocity.
            lookDir = rigidBody.velocity;
        }

        if (isThrown)
        {
            // Once a hit makes the body kinematic again the rotation freezes where the arrow
            // stuck.
            if (rigidBody.isKinematic == false && lookDir != Vector3.zero)
            {
                Quaternion toRotation = Quaternion.LookRotation(lookDir, transform.TransformDirection(Vector3.up));
                // Keeping only the z and w components leaves a rotation about the z axis, so the
                // 2D sprite turns in the screen plane.
                transform.rotation = new Quaternion(0, 0, toRotation.z, toRotation.w);
            }
        }
        else if (lookDir != Vector3.zero && trajectorySpeed != 0)
        {
            Quaternion toRotation = Quaternion.LookRotation(lookDir, transform.TransformDirection(Vector3.up));
            Quaternion bowRotation = new Quaternion(0, 0, toRotation.z, toRotation.w);

            // Accepts only aim angles below 85 or above 275 degrees, within about 85 degrees of
            // pointing right; other angles leave arrow, bow and preview as they were.
            if (bowRotation.eulerAngles.z < 85f && bowRotation.eulerAngles.z >= 0 ||
                bowRotation.eulerAngles.z > 275f && bowRotation.eulerAngles.z <= 360f)
            {
                transform.rotation = bowRotation;
                SingletonBehaviour<TrainingManager>.instance.ChangeBowRotation(bowRotation);
                float arrowMass = 0.0347f;
                float timeModifier = 2.3f;

                // A preview is drawn only when no shield is shown or it is permeable; otherwise
                // the shield wait warning flashes instead.
                if (!SingletonBehaviour<TrainingManager>.instance.Shield.activeSelf || 
                    SingletonBehaviour<TrainingManager>.instance.CurrentShield == ShieldType.Permeable)
                {
                    if (SingletonBehaviour<TrainingManager>.instance.CurrentBow == BowType.Bow3)
                    {
                        // Preview start velocity is lookDir times trajectorySpeed / 50 /
                        // arrowMass; at the maximum 30 that is 30 / 50 / 0.0347, about 17.3. The
                        // last argument limits the preview's reach: 2.3 for Bow3, 4.6 for Bow4,
                        // 6.9 for Bow5 and the sorcerer and Elvis bows.
                        PlotTrajectory(transform.position, lookDir * trajectorySpeed / 50 / arrowMass, 0.05f, 1f * timeModifier);
                    }
                    else if (SingletonBehaviour<TrainingManager>.instance.CurrentBow == BowType.Bow4)
                    {
                        PlotTrajectory(transform.position, lookDir * trajectorySpeed / 50 / arrowMass, 0.05f, 2f * timeModifier);
                    }
                    else if (SingletonBehaviour<TrainingManager>.instance.CurrentBow == BowType.Bow5 ||
                             SingletonBehaviour<TrainingManager>.instance.CurrentBow == BowType.SorcererBow ||
                             SingletonBehaviour<TrainingManager>.instance.CurrentBow == BowType.ElvisBow)
                    {
                        PlotTrajectory(transform.position, lookDir * trajectorySpeed / 50 / arrowMass, 0.05f, 3f * timeModifier);
                    }
                    else if (SingletonBehaviour<TrainingManager>.instance.CurrentCharacter == CharacterType.Janissary ||
                             SingletonBehaviour<TrainingManager>.instance.CurrentCharacter == CharacterType.Bogatyr ||
                             SingletonBehaviour<TrainingManager>.instance.CurrentCharacter == CharacterType.Templar)
                    {
                        PlotTrajectory(transform.position, lookDir * trajectorySpeed / 50 / arrowMass, 0.05f, 2.5f * timeModifier);
                    }
                }
                else
                {
                    StartCoroutine(_ShielWaitWarning());
                }
            }
        }
    }

    /// <summary>
    /// Shows the shield wait warning for 0.4 seconds and hides it again.
    /// </summary>
    private IEnumerator _ShielWaitWarning()
    {
        SingletonBehaviour<TrainingManager>.instance.ShieldWaitWarning.SetActive(true);
        yield return new WaitForSeconds(0.4f);
        SingletonBehaviour<TrainingManager>.instance.ShieldWaitWarning.SetActive(false);
    }

    private void OnTriggerEnter2D(Collider2D coll)
    {
        // Enemy bows and platforms are passed through without any effect.
        if (coll.tag == "EnemyBow" || coll.tag == "Platform")
        {
            return;
        }

        // A hit counts only when the struck collider's parent is tagged Enemy, so the collider
        // itself is a body part under the enemy.
        if (coll.transform.parent != null &&
            coll.transform.parent.tag == "Enemy")
        {
            if (SingletonBehaviour<TrainingManager>.instance.CurrentArrow != ArrowType.Strong)
            {
                // A non-strong arrow stops, becomes a child of the struck part so it moves with
                // it, and loses its collider so it triggers nothing further.
                rigidBody.isKinematic = true;
                rigidBody.velocity = Vector2.zero;

                transform.SetParent(coll.transform);
                colli.enabled = false;
            }
            else
            {
                //Arrow is strong, it should penetrate
                SingletonBehaviour<SoundController>.instance.PlayArrowPenetrateSound();
            }
        }
    }

    /// <summary>
    /// Launches this arrow from the last touchStartPos and touchEndPos; Update calls it only after
    /// the throw delay has passed and with no non-permeable shield up.
    /// </summary>
    private void ThrowArrow()
    {
        //Direction of arrow
        Vector3 arrowDir = transform.right;

        float distance = Vector3.Distance(touchStartPos, touchEndPos);
        // Same drag scale as the preview, clamped to 10 to 30: a drag of 0.3 gives 6, raised to
        // 10; a drag of 2 gives 40, cut to 30.
        float speed = distance * 20;

        if (speed > maxSpeed)
        {
            speed = maxSpeed;
        }
        else if (speed < minSpeed)
        {
            speed = minSpeed;
        }

        //Make it non-kinematic; and give it some velocity
        rigidBody.isKinematic = false;

        // The preview lines are removed here, before the arrow starts flying.
        RemoveTrajectoryLines();

        if (SingletonBehaviour<TrainingManager>.instance.CurrentBow == BowType.Chukonu)
        {
            // Chukonu fires two extra clones at 0.2 s and 0.4 s, at maxSpeed plus 3 to 6 or minus
            // 3 to 6.
            for (int i = 0; i < 2; i++)
            {
                // Each clone copies this arrow's position and rotation; its OnEnable makes it
                // hidden and kinematic again until its own delayed launch.
                GameObject newArrow = Instantiate(gameObject);
                float randomMagnitude = Random.Range(-6f, -3f);

                if (i == 0)
                {
                    randomMagnitude = Random.Range(6f, 3f);
                }

                // The first clone launches after 0.2 seconds, the second after 0.4.
                newArrow.GetComponent<ArrowMovementTraining>().ThrowArrowChukonu(maxSpeed + randomMagnitude, 0.2f * (i + 1));
            }

            // With the Chukonu the main arrow always flies at maxSpeed whatever the drag length.
            rigidBody.AddForce(arrowDir * maxSpeed, ForceMode2D.Impulse);
        }
        else
        {
            rigidBody.AddForce(arrowDir * speed, ForceMode2D.Impulse);
        }

        // Standard and flamed arrows have their own throw sounds; every other arrow type plays the
        // strong sound.
        if (SingletonBehaviour<TrainingManager>.instance.CurrentArrow == ArrowType.Standard)
        {
            SingletonBehaviour<SoundController>.instance.PlayArrowThrowSound();
        }
        else if (SingletonBehaviour<TrainingManager>.instance.CurrentArrow == ArrowType.Flamed)
        {
            SingletonBehaviour<SoundController>.instance.PlayArrowThrowFlamedSound();
        }
        else
        {
            SingletonBehaviour<SoundController>.instance.PlayArrowThrowStrongSound();
        }

        isThrown = true;

        LeanTween.alpha(gameObject, 1, 0);

        // Resets the bow's pose once the arrow has left.
        SingletonBehaviour<TrainingManager>.instance.BowEmpty();
    }

    /// <summary>
    /// Used on Chukonu clones; the launch happens after waitTime through a coroutine, so this
    /// returns at once.
    /// </summary>
    public void ThrowArrowChukonu(float speed, float waitTime)
    {
        StartCoroutine(_ThrowArrowChu(speed, waitTime));
    }

    private IEnumerator _ThrowArrowChu(float speed, float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        // The direction is the clone's own right axis at launch time.
        Vector3 dir = transform.right;

        //Make it non-kinematic; and give it some velocity
        rigidBody.isKinematic = false;

        rigidBody.AddForce(dir * speed, ForceMode2D.Impulse);

        isThrown = true;

        LeanTween.alpha(gameObject, 1, 0);
    }

    /// <summary>
    /// Projectile position after time seconds: start + v t + ½ g t², using the 3D physics gravity.
    /// Example: v (10, 0) and gravity (0, -10) at t 0.1 give start + (1, -0.05).
    /// </summary>
    public Vector3 PlotTrajectoryAtTime(Vector3 start, Vector3 startVelocity, float time)
    {
        return start + startVelocity * time + Physics.gravity * time * time * 0.5f;
    }

    /// <summary>
    /// Samples the path every timestep seconds and joins each pair of samples with its own
    /// two-point LineRenderer object, until a sample lies farther than maxDistance in a straight
    /// line from start; old lines are destroyed first.
    /// </summary>
    public void PlotTrajectory(Vector3 start, Vector3 startVelocity, float timestep, float maxDistance)
    {
        int numLines = 1;

        RemoveTrajectoryLines();

        lrList = new List<LineRenderer>();

        Vector3 prev = start;

        for (int i = 1; ; i++)
        {
            float timeOffset = timestep * i;
            Vector3 next = PlotTrajectoryAtTime(start, startVelocity, timeOffset);

            float dist = Vector3.Distance(start, next);

            if (dist > maxDistance)
            {
                break;
            }

            numLines++;

            LineRenderer lr = CreateAndGetLine();

            lrList.Add(lr);

            lr.SetVertexCount(2);
            lr.SetPosition(0, prev);
            lr.SetPosition(1, next);

            float distance = Vector3.Distance(prev, next);

            // Scaling the texture by segment length keeps the line texture's repeat rate the same
            // on long and short segments.
            lr.material.mainTextureScale = new Vector2(distance * 12, 1);

            prev = next;
        }
    }

    private void RemoveTrajectoryLines()
    {
        for (int i = 0; i < lrList.Count; i++)
        {
            // The copy that PlotTrajectory's material access made goes with its line.
            Destroy(lrList[i].material);
            Destroy(lrList[i].gameObject);
        }
    }

    private LineRenderer CreateAndGetLine()
    {
        // Each segment is a separate new GameObject with its own renderer, which
        // RemoveTrajectoryLines later destroys.
        GameObject go = new GameObject();

        go.transform.position = transform.position;

        LineRenderer lr = go.AddComponent<LineRenderer>();

        lr.SetWidth(0.08f, 0.08f);

        lr.material = currentLineMaterial;

        return lr;
    }
}
