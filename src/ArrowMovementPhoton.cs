using UnityEngine;

/// <summary>
/// The local player's arrow in a multiplayer match.
/// </summary>
public class ArrowMovementPhoton : Photon.MonoBehaviour
{
	public bool isThrown;
}
