/*
 * Bridges Photon networking and MultiGameContPhoton. The observed stream carries the local bow
 * state to the other player, and each received state plays one of the enemy bow-pull steps. Paired
 * Send methods and [PunRPC] handlers pass start position, name, kill, rematch and item messages.
 * Each incoming message is forwarded to the controller instance.
 */
using UnityEngine;

public class MultiSerializerScript : Photon.MonoBehaviour
{
	private int serializeCounter;

	private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		// Nothing is written or read while the game is over or paused.
		if (MultiGameContPhoton.instance.IsGameOver || MultiGameContPhoton.instance.IsGamePaused) {
			return;
		}
	
		if (stream.isWriting) {	// send
			// The bow state goes out on every third write: calls 1 and 2 send nothing, call 3
			// sends and resets the counter to 0.
			serializeCounter++;
			if (serializeCounter % 3 == 0) {
				stream.SendNext(MultiGameContPhoton.instance.BowState);
				serializeCounter = 0;
			}
		} else {
			// receive
			byte bState = (byte)stream.ReceiveNext();
			// Values 1 to 4 each pick one enemy bow-pull step; any other value is ignored.
			if (bState == 1) {
				MultiGameContPhoton.instance.BowPullEnemy1();
			}else if (bState == 2) {
				MultiGameContPhoton.instance.BowPullEnemy2();
			}else if (bState == 3) {
				MultiGameContPhoton.instance.BowPullEnemy3();
			}else if (bState == 4) {
				MultiGameContPhoton.instance.BowPullEnemy4();
			}
		}
	}

	public void SendPosAndNameRequestRPC()
	{
		// RPCs are found by method name, so the string must match the [PunRPC] method.
		// OthersBuffered also delivers the call to players who join later.
		photonView.RPC("PosAndNameReqReceived", PhotonTargets.OthersBuffered);
	}

	[PunRPC]
	private void PosAndNameReqReceived()
	{
		MultiGameContPhoton.instance.PosAndNameReqReceived();
	}
	
	public void SendPlayerPosAndNAmeRPC(Vector3 pos, string pName)
	{
		// Position and name go out as two separate RPCs, position first.
		photonView.RPC("SetEnemyStartPosition", PhotonTargets.OthersBuffered, pos);
		photonView.RPC("SetEnemyName", PhotonTargets.OthersBuffered, pName);
	}

	[PunRPC]
	private void SetEnemyStartPosition(Vector3 pos)
	{
		MultiGameContPhoton.instance.SetEnemyStartPosition(pos);
	}

	[PunRPC]
	private void SetEnemyName(string eName)
	{
		MultiGameContPhoton.instance.SetEnemyName(eName);
	}


	public void SendPlayerKilledRPC()
	{
		photonView.RPC("PlayerKilled", PhotonTargets.OthersBuffered);
	}

	[PunRPC]
	private void PlayerKilled()
	{
		MultiGameContPhoton.instance.PlayerKilled();
	}


	public void SendRematchRPC(bool accept)
	{
		photonView.RPC("Rematch", PhotonTargets.OthersBuffered, accept);
	}
	
	[PunRPC]
	private void Rematch(bool accept)
	{
		MultiGameContPhoton.instance.ReceivedRematchRPC(accept);
	}


	public void SendCurrentItemsRPC(int[] items)
	{
		photonView.RPC("CurrentItems", PhotonTargets.OthersBuffered, items);
	}

	[PunRPC]
	private void CurrentItems(int[] items)
	{
		MultiGameContPhoton.instance.EnemyCurrentItemsListReceived(items);
	}

}
