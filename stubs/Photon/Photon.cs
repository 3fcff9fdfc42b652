// Stand-in for Photon PUN, the multiplayer networking SDK. A game's server is not rebuilt here:
// connecting succeeds and there is never another player, so a random join fails, a created room
// (or offline mode's room) holds only this player, an RPC to others reaches nobody and one to all
// runs the local method. Callbacks (OnConnectedToMaster, OnPhotonRandomJoinFailed, OnJoinedRoom)
// reach every active script at once; Instantiate copies the prefab registered under that name.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>();
    }
}

[AttributeUsage(AttributeTargets.Method)]
public sealed class PunRPC : Attribute { }

public enum PhotonTargets { All, Others, AllBuffered, OthersBuffered }

public struct PhotonMessageInfo { }

public sealed class PhotonStream
{
    readonly System.Collections.Generic.Queue<object> data = new System.Collections.Generic.Queue<object>();
    public bool isWriting { get; }
    public PhotonStream(bool write) { isWriting = write; }
    public void SendNext(object obj) => data.Enqueue(obj);
    public object ReceiveNext() => data.Dequeue();
}

public sealed class PhotonView : UnityEngine.MonoBehaviour
{
    /// <summary>Every view here belongs to this player: nobody else is connected.</summary>
    public bool isMine => true;

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (target == PhotonTargets.Others || target == PhotonTargets.OthersBuffered) return;
        foreach (UnityEngine.MonoBehaviour b in gameObject.GetComponents<UnityEngine.MonoBehaviour>())
        {
            MethodInfo m = b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(mi => mi.Name == methodName && mi.IsDefined(typeof(PunRPC), true));
            m?.Invoke(b, parameters);
        }
    }
}

public sealed class RoomOptions
{
    public byte MaxPlayers;
}

public sealed class Room
{
    public int PlayerCount { get; set; } = 1;
    public bool IsVisible { get; set; } = true;
}

public static class PhotonNetwork
{
    public static bool offlineMode { get; set; }
    public static bool isMessageQueueRunning { get; set; } = true;
    public static float BackgroundTimeout { get; set; } = 60f;
    public static Room room { get; private set; }
    public static bool inRoom => room != null;

    public static bool connected { get; private set; }

    public static void ConnectUsingSettings(string gameVersion)
    {
        connected = true;
        Callback("OnConnectedToMaster");
    }

    public static void Disconnect()
    {
        connected = false;
        room = null;
    }

    /// <summary>Nobody else has a room to join.</summary>
    public static void JoinRandomRoom() => Callback("OnPhotonRandomJoinFailed");

    public static void CreateRoom(string roomName, RoomOptions roomOptions = null)
    {
        room = new Room();
        Callback("OnJoinedRoom");
    }

    public static void LeaveRoom() => room = null;

    static void Callback(string name)
    {
        foreach (UnityEngine.MonoBehaviour b in UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.MonoBehaviour)))
            Engine.Call(b, name, null);
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null) throw new ArgumentException("No prefab is registered under " + prefabName);
        return UnityEngine.Object.Instantiate(prefab, position, rotation);
    }

    public static void Destroy(GameObject target) => UnityEngine.Object.Destroy(target);
}
