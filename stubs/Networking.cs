// Stand-in for Unity's old networking in host mode: this process is the server and its client at once, and
// holds one remote client, the loopback client, whose copies of the spawned objects get their [SyncVar]s.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Networking;

public class CommandAttribute : System.Attribute { }

public class ClientRpcAttribute : System.Attribute { }

public class SyncVarAttribute : System.Attribute
{
	public string hook;
}

public class NetworkSettingsAttribute : System.Attribute
{
	public int channel;
	public float sendInterval = 0.1f;
}

public class NetworkConnection { }

public class NetworkBehaviour : MonoBehaviour
{
	public bool isServer { get; internal set; }
	public bool isClient { get; internal set; }
	public bool isLocalPlayer { get; internal set; }
	internal NetworkBehaviour server;
	internal float sent;

	public virtual void OnStartServer() { }

	public virtual float GetNetworkSendInterval() => GetType().GetCustomAttribute<NetworkSettingsAttribute>()?.sendInterval ?? 0.1f;
}

public class NetworkDiscovery : MonoBehaviour { }

public class NetworkManager : MonoBehaviour
{
	public static NetworkManager singleton;
	public GameObject playerPrefab;
	public List<Transform> startPositions = new List<Transform>();
	public bool isNetworkActive;
	NetworkConnection hostConnection;
	int nextStart;

	public void StartHost()
	{
		singleton = this;
		isNetworkActive = true;
		foreach (var b in FindObjectsOfType<NetworkBehaviour>())
		{
			b.isServer = b.isClient = true;
			b.OnStartServer();
		}
		OnServerAddPlayer(hostConnection = new NetworkConnection(), 0);
	}

	/// <summary>
	/// Only clears isNetworkActive, while Unity's StopHost also shuts down the server and the
	/// client.
	/// </summary>
	public void StopHost() => isNetworkActive = false;

	public void StopClient() => isNetworkActive = false;

	public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
	{
		var start = startPositions[nextStart++ % startPositions.Count];
		NetworkServer.Spawn(Instantiate(playerPrefab, start.position, start.rotation), conn == hostConnection);
	}
}

public static class NetworkServer
{
	internal static List<NetworkBehaviour> copies = new List<NetworkBehaviour>();

	public static void Spawn(GameObject obj) => Spawn(obj, false);

	/// <summary>
	/// Ignores the player and spawns without client authority, unlike Unity, which gives that
	/// player's client authority over the object.
	/// </summary>
	public static void SpawnWithClientAuthority(GameObject obj, GameObject player) => Spawn(obj, false);

	internal static void Spawn(GameObject obj, bool localPlayer)
	{
		var behaviours = obj.components.OfType<NetworkBehaviour>().ToList();
		foreach (var b in behaviours)
		{
			b.isServer = b.isClient = true;
			b.isLocalPlayer = localPlayer;
			b.OnStartServer();
		}
		var copy = Object.Instantiate(obj, obj.transform.position, obj.transform.rotation);
		copy.remote = true;
		foreach (var (server, client) in behaviours.Zip(copy.components.OfType<NetworkBehaviour>()))
		{
			client.isServer = client.isLocalPlayer = false;
			client.server = server;
			copies.Add(client);
			Sync(client);
		}
	}

	public static void Destroy(GameObject obj)
	{
		foreach (var copy in copies.Where(c => c.server.gameObject == obj).ToList())
		{
			Object.Destroy(copy.gameObject);
			copies.Remove(copy);
		}
		Object.Destroy(obj);
	}

	internal static void Sync()
	{
		foreach (var copy in copies)
			if (Time.realtimeSinceStartup - copy.sent >= copy.server.GetNetworkSendInterval() - 0.001f)
				Sync(copy);
	}

	static void Sync(NetworkBehaviour copy)
	{
		foreach (var f in copy.GetType().GetFields(Object.members))
			if (f.GetCustomAttribute<SyncVarAttribute>() is { } sync)
			{
				var value = f.GetValue(copy.server);
				if (sync.hook != null && !value.Equals(f.GetValue(copy)))
					copy.Send(sync.hook, value);
				f.SetValue(copy, value);
			}
		copy.sent = Time.realtimeSinceStartup;
	}
}
