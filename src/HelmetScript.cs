/*
 * Detaches and destroys its object once it drops below a height of -10.
 */
using UnityEngine;

public class HelmetScript : MonoBehaviour
{

    void Update()
    {
        if (transform.position.y < -10) // Player fell down
        {
            transform.SetParent(null);
            Destroy(gameObject);
        }
    }
}
