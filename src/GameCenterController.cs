/*
 * Scene singleton of this type with no members of its own.
 */
using UnityEngine;

public class GameCenterController : SingletonBehaviour<GameCenterController>
{
}
