/*
 * Records which body part an arrow last entered. The arrow is reparented to this part, and the
 * part's Rigidbody2D goes to MultiGameContPhoton's enemy or player setter, chosen by the tag on
 * this part's parent.
 */
using UnityEngine;

public class LastShotPartScriptPhoton : MonoBehaviour
{
	void OnTriggerEnter2D(Collider2D coll)
    {
        if ((coll.gameObject.tag == "Arrow") && (transform.parent.tag == "Enemy"))
        {
            coll.transform.SetParent(transform);
            SingletonBehaviour<MultiGameContPhoton>.instance.SetLastShotEnemyPart(gameObject.GetComponent<Rigidbody2D>());                //nastavi poslednego enemy postrada
        }
        else if((coll.gameObject.tag == "Arrow") && (transform.parent.tag == "Player"))
        {
            coll.transform.SetParent(transform);
            SingletonBehaviour<MultiGameContPhoton>.instance.SetLastShotPlayerPart(gameObject.GetComponent<Rigidbody2D>());              //nastavi posledniho hrace postrada
        }
    }
}
