/*
 * Reports arrow hits on a leg collider by its parent's tag, passing the arrow collider's name to
 * the enemy as well. An enemy arrow on the player's leg is reparented so that it falls with the
 * player.
 */
using UnityEngine;

public class LegScript : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.gameObject.tag == "Arrow" && transform.parent.tag == "Enemy")
        {
            ArrowType arrowType = ArrowType.Standard;
            if (InventoryController.instance != null)
                arrowType = InventoryController.instance.CurrentArrow;

            transform.parent.GetComponent<EnemyBehaviour>().LegShotEnemy(gameObject.GetComponent<Rigidbody2D>(), arrowType, coll.name);
        }
        else if (coll.gameObject.tag == "EnemyArrow" && transform.parent.tag == "Player")
        {
            coll.transform.SetParent(transform); // arrow will fall down with the player
            GameManager.instance.LegShotPlayer(gameObject.GetComponent<Rigidbody2D>());
        }
    }
}
