/*
 * Fades the shield sprite over a countdown and destroys the parent when time runs out while the
 * object is still at its start position.
 */
using UnityEngine;

public class ShieldTimer : MonoBehaviour
{
    [SerializeField] TextMesh tm;
    [SerializeField] SpriteRenderer shieldSR;

    float timeLeft = 1.2f;
    float totalTime = 1.2f;

    Vector3 startPos;

    public float TimeLeft
    {
        get { return timeLeft; }
        set
        {
            timeLeft = value;
            // Setting the time also resets the total, so the fade is measured against the newly
            // set duration.
            totalTime = value;
        }
    }

    void Start()
    {
        startPos = transform.position;
    }

    void Update()
    {
        float alpha = timeLeft / totalTime;
        // Adding 0.1 below 0.9 keeps the shield slightly visible. For example, with 0.6 of 1.2
        // seconds left, alpha goes from 0.5 to 0.6.
        if (alpha < 0.9f)
            alpha += 0.1f;
        shieldSR.color = new Color(1.0f, 1.0f, 1.0f, alpha);
        timeLeft -= Time.deltaTime;
        if (timeLeft <= 0.0f && transform.position == startPos)
        {
            if (transform.parent)
                Destroy(transform.parent.gameObject);
        }
    }
}
