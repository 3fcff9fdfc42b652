/*
 * Routes arrow hits on a head collider by its parent's tag. A player arrow on an enemy's head
 * reports a headshot with the current arrow type and shows the headshot text. An enemy arrow on
 * the player's head is attached to the head and reported to the game manager.
 */
using UnityEngine;

public class HeadScript : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.gameObject.tag == "Arrow" && transform.parent.tag == "Enemy")
        {
            ArrowType arrowType = ArrowType.Standard;
            if (InventoryController.instance != null)
                arrowType = InventoryController.instance.CurrentArrow;

            transform.parent.GetComponent<EnemyBehaviour>().HeadShotEnemy(gameObject.GetComponent<Rigidbody2D>(), arrowType);

            StartCoroutine(_Anim());
        }
        else if (coll.gameObject.tag == "EnemyArrow" && transform.parent.tag == "Player")
        {
            coll.transform.SetParent(transform); // arrow will fall down with the player
            GameManager.instance.HeadShotPlayer(gameObject.GetComponent<Rigidbody2D>());
        }
    }

    System.Collections.IEnumerator _Anim()
    {
        GameObject text = transform.parent.Find("headshotText").gameObject;
        text.SetActive(true);
        // Starting from zero scale lets the half-second ease-out-back tween grow the text to full
        // size with a slight overshoot before it is hidden again.
        text.transform.localScale = new Vector3(0, 0, 0);
        LeanTween.scale(text, new Vector3(1f, 1f, 1f), 0.5f).setEaseOutBack();
        yield return new WaitForSeconds(0.5f);
        text.SetActive(false);
    }
}
