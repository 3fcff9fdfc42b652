/*
 * Drives one flame projectile: it pushes the flame down and left, grows it, and reports any hit on
 * the player.
 */
using UnityEngine;

public class DragonFlameMovement : MonoBehaviour {

	void Start () {
		Vector2 force = new Vector2 (-0.5f, -0.3f);
		float power = 500f;

		// (-0.5, -0.3) × 500 gives a one-time force of (-250, -150), applied once in Start.
		GetComponent<Rigidbody2D> ().AddForce (force * power, ForceMode2D.Force);
		LeanTween.scale (gameObject, new Vector3 (3f, 3f, 1f), 2f);

		Destroy (gameObject, 10f);
	}


	void OnTriggerEnter2D(Collider2D coll) {

		// Only colliders whose parent is tagged "Player" count as a hit, and the null check lets
		// root colliders through safely.
		if (coll.transform.parent != null) {
			if (coll.transform.parent.tag == "Player") {
				
				SingletonBehaviour<GameManager>.instance.DragonFlameCollide ();
			}
		}
	}
}
