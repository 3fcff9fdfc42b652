/*
 * Spins the object around a random axis picked once at start.
 */
using UnityEngine;

public class AutoRotate : MonoBehaviour
{
    private Vector3 rotation;

    void Start()
    {
        rotation = Random.onUnitSphere * 50;
    }

    void Update()
    {
        transform.Rotate(rotation * Time.deltaTime);
    }
}
