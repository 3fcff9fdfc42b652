using UnityEngine;

public class ArrowRotationMM : MonoBehaviour 
{
	private Rigidbody2D rigidBody;

	// Use this for initialization
	void Start ()
	{
		rigidBody = gameObject.GetComponent<Rigidbody2D>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		// A kinematic or resting body gives no direction to face.
		if (!rigidBody.isKinematic && rigidBody.velocity != Vector2.zero)
		{
			Quaternion q = Quaternion.LookRotation (rigidBody.velocity, transform.TransformDirection (Vector3.up));
			// Only z and w are kept, so the arrow turns in the 2D plane only.
			transform.rotation = new Quaternion (0, 0, q.z, q.w);
		}
	}
}
