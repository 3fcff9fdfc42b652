/*
 * Relays trigger hits on a body part to its parent. Arrows hitting an enemy's body go to that
 * enemy's EnemyBehaviour with the arrow type and name; enemy arrows hitting the player attach to
 * this part and are reported to the GameManager.
 */
using UnityEngine;

public class BodyScript : MonoBehaviour
{
	private void OnTriggerEnter2D(Collider2D coll)
	{
		if (coll.gameObject.tag == "Arrow" && base.transform.parent.tag == "Enemy")
		{
            ArrowType arrowType = ArrowType.Standard;

            // Standard is used when no inventory instance exists.
            if (SingletonBehaviour<InventoryController>.instance != null)
            {
                arrowType = SingletonBehaviour<InventoryController>.instance.CurrentArrow;
            }
            
            base.transform.parent.GetComponent<EnemyBehaviour>().BodyShotEnemy(base.gameObject.GetComponent<Rigidbody2D>(), arrowType, coll.name);
		}
        else if (coll.gameObject.tag == "EnemyArrow" && base.transform.parent.tag == "Player")
        {
            coll.transform.SetParent(transform);
            SingletonBehaviour<GameManager>.instance.BodyShotPlayer(base.gameObject.GetComponent<Rigidbody2D>());
        }
	}
}
