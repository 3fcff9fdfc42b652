/*
 * Turns an arrow entering a body collider into one point of dragon damage.
 */
using UnityEngine;

public class DragonBodyCollide : MonoBehaviour {

	void OnTriggerEnter2D(Collider2D coll) {
		
		if (coll.gameObject.tag == "Arrow") {

			// This looks for the dragon on the parent and then on the grandparent, so parts can be
			// nested one or two levels deep.
			if (transform.parent.GetComponent<DragonBehaviour> ()) {
				transform.parent.GetComponent<DragonBehaviour> ().BodyShotDragon ();
			} else if (transform.parent.parent.GetComponent<DragonBehaviour> ()) {
				transform.parent.parent.GetComponent<DragonBehaviour> ().BodyShotDragon ();
			}
		}
	} 
}
