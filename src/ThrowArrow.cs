/*
 * Lets the player aim and fire a bow by dragging on the left half of the screen. Start loads the
 * chosen arrow and bow from InventoryController and spawns a resting arrow; each Update turns the
 * drag into an aim direction and a pull strength, swaps in one of four bow prefabs as the strength
 * crosses thresholds, and turns bow, head and arrow together. Release calls ThrowAnArrow, which
 * hands the arrow to 2D physics, plays a throw sound and rebuilds the bow with a fresh arrow.
 * playerBow and activeArrow are replaced as this goes on, so every step reads them anew.
 */
using UnityEngine;
using System.Collections;

public class ThrowArrow : MonoBehaviour
{
    [SerializeField] GameObject playerHead;
    [SerializeField] GameObject playerBow;
    [SerializeField] GameObject[] playerBowPrefabs;
    [SerializeField] GameObject[] arrowPrefabs;
    [SerializeField] Sprite[] arrowUpSprites;
    [SerializeField] Sprite[] arrowRightSprites;
    [SerializeField] Sprite[] bow1Sprites;
    [SerializeField] Sprite[] bow2Sprites;
    [SerializeField] Sprite[] bow3Sprites;
    [SerializeField] Sprite[] bow4Sprites;

    Vector3 lookDir = Vector3.zero;
    GameObject activeArrow;
    GameObject arrowPrefab;
    Vector3 touchStartPos, touchEndPos;
    Sprite bow1, bow2, bow3, bow4;
    /// <summary>
    /// Pull thresholds for trajectorySpeed: above maxSpeed is stage 4, above bow3Speed stage 3,
    /// above minSpeed stage 2, anything else stage 1.
    /// </summary>
    float maxSpeed = 50f, bow3Speed = 20f, minSpeed = 10f, trajectorySpeed;
    /// <summary>
    /// Starts at 0, which matches no stage, so the first drag frame always swaps the bow and plays
    /// a grunt.
    /// </summary>
    int bowState;

    void Start()
    {
        ArrowType at = SingletonBehaviour<InventoryController>.instance.CurrentArrow;
        // Enums are cast to indexes, so arrowPrefabs needs an entry per ArrowType value and each
        // bow sprite array an entry per BowType value.
        arrowPrefab = arrowPrefabs[(int)at];

        int bowId = (int)SingletonBehaviour<InventoryController>.instance.CurrentBow;
        bow1 = bow1Sprites[bowId];
        bow2 = bow2Sprites[bowId];
        bow3 = bow3Sprites[bowId];
        bow4 = bow4Sprites[bowId];
        playerBow.GetComponent<SpriteRenderer>().sprite = bow1;

        InstantiatePlayerArrow();
    }

    void Update()
    {
        // While any of these panels is open the whole Update is skipped, including the rotation
        // step at its end.
        if (SingletonBehaviour<IUMainMenu>.instance.IAPPanel.activeSelf
            || SingletonBehaviour<IUMainMenu>.instance.SettingsPanel.activeSelf
            || SingletonBehaviour<IUMainMenu>.instance.RatePanel.activeSelf
            || SingletonBehaviour<DailyRewardController>.instance.DailyRewardPopup.activeSelf)
        {
            return;
        }

        //pressed the screen
        Vector3 tapPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // Only world x below 0 takes input. Down, up and held are tested with else-if, so the
        // press frame only records the start and the release frame only throws.
        if (Input.GetMouseButtonDown(0) && tapPos.x < 0)
        {
            // The top-left corner (x below -3.5, y above 3) takes no input, nor does any press
            // over a UI element.
            if (tapPos.x < -3.5f && tapPos.y > 3f)
            {

            }
            else
            {
                if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
                {
                    touchStartPos = new Vector3(tapPos.x, tapPos.y, 0f);
                }
            }
        }
        //finished pressing the screen
        else if (Input.GetMouseButtonUp(0) && tapPos.x < 0)
        {
            if (tapPos.x < -3.5f && tapPos.y > 3f)
            {

            }
            else
            {
                if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
                {
                    touchEndPos = new Vector3(tapPos.x, tapPos.y, 0f);
                    ThrowAnArrow();
                }
            }
        }
        //continuing to pull the bow string
        else if (Input.GetMouseButton(0) && tapPos.x < 0)
        {
            if (tapPos.x < -3.5f && tapPos.y > 3f)
            {

            }
            else
            {
                if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
                {
                    touchEndPos = new Vector3(tapPos.x, tapPos.y, 0f);

                    //angle between [-90,90]
                    Vector3 dir = (touchStartPos - touchEndPos).normalized;

                    // dir points from the finger back to the press point, so pulling left aims
                    // right; only directions with positive x are kept, so the last aim holds if
                    // the drag crosses right of the start.
                    if (dir.x > 0)
                    {
                        lookDir = dir;
                    }

                    // Drag length times 20: 0.4 units gives 8, stage 1 raised to 10; 1.5 units
                    // gives 30, stage 3; 3 units gives 60, stage 4 clamped to 50.
                    trajectorySpeed = Vector3.Distance(touchStartPos, touchEndPos) * 20;


                    if (trajectorySpeed > maxSpeed)
                    {
                        // bowState lets each stage swap the bow and play its grunt once on entry,
                        // not every frame the pull stays there.
                        if (bowState != 4)
                        {
                            BowPull4();
                            SingletonBehaviour<SoundController>.instance.PlayYayGerme4Sound(0f);
                            bowState = 4;
                        }

                        trajectorySpeed = maxSpeed;
                    }
                    else if (trajectorySpeed > bow3Speed)
                    {
                        if (bowState != 3)
                        {
                            BowPull3();
                            SingletonBehaviour<SoundController>.instance.PlayYayGerme3Sound(0f);
                            bowState = 3;
                        }
                    }
                    else if (trajectorySpeed > minSpeed)
                    {
                        if (bowState != 2)
                        {
                            BowPull2();
                            SingletonBehaviour<SoundController>.instance.PlayYayGerme2Sound(0f);
                            bowState = 2;
                        }
                    }
                    else
                    {
                        if (bowState != 1)
                        {
                            BowPull1();
                            SingletonBehaviour<SoundController>.instance.PlayYayGerme1Sound(0f);
                            bowState = 1;
                        }
                        trajectorySpeed = minSpeed;
                    }
                }
            }
        }


        if (lookDir != Vector3.zero)
        {
            // Keeping only the z and w parts of the LookRotation leaves a rotation about the z
            // axis alone.
            Quaternion q = Quaternion.LookRotation(lookDir, transform.TransformDirection(Vector3.up));
            Quaternion q2 = new Quaternion(
                0f,
                0f,
                q.z,
                q.w);
            // Applied only while the z angle is within 85 degrees of zero either way; otherwise
            // the bow keeps its last rotation. Running each frame, this also re-aims a bow swapped
            // in earlier in the same Update.
            if ((q2.eulerAngles.z >= 0 && q2.eulerAngles.z < 85)
                || (q2.eulerAngles.z > 275 && q2.eulerAngles.z <= 360))
            {
                ChangeBowRotation(q2);
            }
        }
    }

    void InstantiatePlayerArrow()
    {
        // Every bow prefab needs a child named Arrow; new arrows spawn at it and ChangeBowRotation
        // keeps the active arrow on it.
        Vector3 firePos = playerBow.transform.Find("Arrow").position;

        activeArrow = Instantiate(arrowPrefab, firePos, playerBow.transform.rotation);
        int bowId = (int)SingletonBehaviour<InventoryController>.instance.CurrentBow;
        activeArrow.GetComponent<SpriteRenderer>().sprite = arrowRightSprites[bowId];

        // The flamed arrow's own AudioSource is muted only when SFXOn is exactly 0.
        if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Flamed &&
            EncryptedPlayerPrefs.GetInt("SFXOn", 1) == 0)
        {
            activeArrow.GetComponent<AudioSource>().volume = 0;
        }
    }

    //This function is responsible for changing the rotation of bow with the mouse/finger position
    public void ChangeBowRotation(Quaternion q)
    {
        playerBow.transform.rotation = new Quaternion(
            0f,
            0f,
            q.z,
            q.w);

        // The head gets half of z with w unchanged, so it turns less than the bow.
        playerHead.transform.rotation = new Quaternion(
            0f,
            0f,
            q.z / 2f,
            q.w);

        activeArrow.transform.position = playerBow.transform.Find("Arrow").position;

        activeArrow.transform.rotation = new Quaternion(
            0f,
            0f,
            q.z,
            q.w);
    }

    void ThrowAnArrow()
    {
        Vector3 dir = (touchStartPos - touchEndPos).normalized;
        // The force follows the arrow's right vector, set from the aim by ChangeBowRotation, not
        // the raw drag.
        dir = activeArrow.transform.right;
        // Scaled by 40, twice Update's factor, then clamped to [10, 50]: a 1-unit drag gives 40, a
        // 0.2-unit drag gives 8, raised to 10.
        float trajectorySpeed = Vector3.Distance(touchStartPos, touchEndPos) * 40;

        if (trajectorySpeed > maxSpeed)
        {
            trajectorySpeed = maxSpeed;
        }
        else if (trajectorySpeed < minSpeed)
        {
            trajectorySpeed = minSpeed;
        }

        activeArrow.GetComponent<Rigidbody2D>().isKinematic = false;

        if (SingletonBehaviour<InventoryController>.instance.CurrentBow == BowType.Chukonu)
        {
            // A Chukonu shot adds two clones, made kinematic, stopped and hidden at once, then
            // fired 0.2 and 0.4 seconds later; the main arrow and both clones use maxSpeed
            // whatever the pull.
            for (int i = 0; i < 2; ++i)
            {
                GameObject arrow = Instantiate(activeArrow);
                arrow.GetComponent<Rigidbody2D>().isKinematic = true;
                arrow.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                LeanTween.alpha(arrow, 0f, 0f);
                StartCoroutine(_ThrowChukonu(arrow, 0.2f * (i + 1)));
            }

            activeArrow.GetComponent<Rigidbody2D>().AddForce(dir * maxSpeed, ForceMode2D.Force);
        }
        else
        {
            activeArrow.GetComponent<Rigidbody2D>().AddForce(dir * trajectorySpeed, ForceMode2D.Force);
        }

        // Enum value 0 gets the plain throw sound, Flamed the flamed one, any other type the
        // strong one.
        if ((int)SingletonBehaviour<InventoryController>.instance.CurrentArrow == 0)
        {
            SingletonBehaviour<SoundController>.instance.PlayArrowThrowSound(0.0f);
        }
        else if (SingletonBehaviour<InventoryController>.instance.CurrentArrow == ArrowType.Flamed)
        {
            SingletonBehaviour<SoundController>.instance.PlayArrowThrowFlamedSound(0.0f);
        }
        else
        {
            SingletonBehaviour<SoundController>.instance.PlayArrowThrowStrongSound(0.0f);
        }

        // The thrown arrow is destroyed 5 seconds after release.
        Destroy(activeArrow, 5);

        // Order matters here. The bow resets to stage 1 first, then a fresh arrow spawns on the
        // new bow, then the old aim is applied again to both. bowState goes back to its value at
        // Start, so the next pull shows each stage as the first pull did.
        BowPull1();
        bowState = 0;
        InstantiatePlayerArrow();
        ChangeBowRotation(playerBow.transform.rotation);
    }

    IEnumerator _ThrowChukonu(GameObject go, float waitTime)
    {
        // The clone waits where it was copied, hidden and held still; LeanTween.alpha with time 0
        // shows it at once.
        yield return new WaitForSeconds(waitTime);
        LeanTween.alpha(go, 1f, 0f);
        go.GetComponent<Rigidbody2D>().isKinematic = false;
        // The copy keeps the rotation of the arrow it was made from, so it flies along the aim the
        // shot was fired with.
        go.GetComponent<Rigidbody2D>().AddForce(go.transform.right * maxSpeed, ForceMode2D.Force);
    }

    public void BowPull1()
    {
        // Destroy takes effect at frame end, but playerBow points at the new bow at once, so later
        // Find("Arrow") calls use it. The new bow keeps the prefab's rotation at a fixed scale and
        // position.
        Destroy(playerBow);
        playerBow = Instantiate(playerBowPrefabs[0]);
        playerBow.transform.localScale = new Vector3(2, 2, 1);
        playerBow.transform.position = new Vector3(-5, -1f, 0);
        playerBow.GetComponent<SpriteRenderer>().sprite = bow1;
        playerBow.transform.Find("Arrow").GetComponent<SpriteRenderer>().enabled = false;
    }

    public void BowPull2()
    {
        Destroy(playerBow);
        playerBow = Instantiate(playerBowPrefabs[1]);
        playerBow.transform.localScale = new Vector3(2, 2, 1);
        playerBow.transform.position = new Vector3(-5, -1f, 0);
        playerBow.GetComponent<SpriteRenderer>().sprite = bow2;
        playerBow.transform.Find("Arrow").GetComponent<SpriteRenderer>().enabled = false;
    }

    public void BowPull3()
    {
        Destroy(playerBow);
        playerBow = Instantiate(playerBowPrefabs[2]);
        playerBow.transform.localScale = new Vector3(2, 2, 1);
        playerBow.transform.position = new Vector3(-5, -1f, 0);
        playerBow.GetComponent<SpriteRenderer>().sprite = bow3;
        playerBow.transform.Find("Arrow").GetComponent<SpriteRenderer>().enabled = false;
    }

    public void BowPull4()
    {
        Destroy(playerBow);
        playerBow = Instantiate(playerBowPrefabs[3]);
        playerBow.transform.localScale = new Vector3(2, 2, 1);
        playerBow.transform.position = new Vector3(-5, -1f, 0);
        playerBow.GetComponent<SpriteRenderer>().sprite = bow4;
        playerBow.transform.Find("Arrow").GetComponent<SpriteRenderer>().enabled = false;
    }
}
