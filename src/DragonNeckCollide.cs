/*
 * Turns an arrow entering the neck collider into a neck shot on the DragonBehaviour three levels
 * up, which costs 35 health.
 */
using UnityEngine;

public class DragonNeckCollide : MonoBehaviour {

	void OnTriggerEnter2D(Collider2D coll) {
		
		if (coll.gameObject.tag == "Arrow") {
			transform.parent.parent.parent.GetComponent<DragonBehaviour> ().NeckShotDragon ();
		}
	} 
}
