/*
 * Pins its object at a fixed offset from a player position read once in Awake, and reapplies it
 * after every frame's updates.
 */
using UnityEngine;

[RequireComponent(typeof (Animator))]
public class LocalAnimation : MonoBehaviour {
	Vector3 playerPos;

	void Awake()
	{
		playerPos = MultiGameContPhoton.instance.PlayerPos;
        transform.position = new Vector3(playerPos.x-0.408f, playerPos.y+0.35f, -1);
	}

	void LateUpdate ()
	{
        transform.position = new Vector3(playerPos.x-0.408f, playerPos.y+0.35f, -1);
	}
}
