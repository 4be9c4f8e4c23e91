// Stand-in for Unity's UNet high-level API (UnityEngine.Networking): NetworkManager, starting the battle server (listening on
// networkPort) or a client (connecting to networkAddress:networkPort) and raising its virtual callbacks in UNet's order (server and
// client connect, client ready, add player with its extra message, disconnects).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Networking
{
	public class NetworkManager : MonoBehaviour
	{
		public static NetworkManager singleton;

		public string networkAddress = "localhost";
		public int networkPort = 7777;
		/// <summary>
		/// maxConnections is never read in this stub, so the server takes any number of clients,
		/// while Unity's server refuses connections beyond it.
		/// </summary>
		public int maxConnections = 4;
		public bool dontDestroyOnLoad = true;
		public bool runInBackground = true;
		public bool autoCreatePlayer = true;
		public GameObject playerPrefab;
		public List<GameObject> spawnPrefabs = new List<GameObject>();
		[System.NonSerialized] public NetworkClient client;
		[System.NonSerialized] public bool isNetworkActive;

		public int numPlayers { get { return NetworkServer.connections.Sum(c => c.playerControllers.Count(p => p.IsValid)); } }
		public bool IsClientConnected() { return client != null && client.isConnected; }

		void Awake()
		{
			if (singleton != null && singleton != this && dontDestroyOnLoad) { Destroy(gameObject); return; }
			singleton = this;
			if (dontDestroyOnLoad) { DontDestroyOnLoad(gameObject); }
		}

		public bool StartServer()
		{
			OnStartServer();
			if (!NetworkServer.Listen(networkPort)) { return false; }
			NetworkServer.RegisterHandler(MsgType.Connect, msg => OnServerConnect(msg.conn));
			NetworkServer.RegisterHandler(MsgType.Disconnect, msg => OnServerDisconnect(msg.conn));
			NetworkServer.RegisterHandler(MsgType.Ready, msg => OnServerReady(msg.conn));
			NetworkServer.RegisterHandler(MsgType.AddPlayer, msg =>
			{
				short id = msg.reader.ReadInt16();
				byte[] extra = msg.reader.ReadBytesAndSize();
				if (extra.Length > 0) { OnServerAddPlayer(msg.conn, id, new NetworkReader(extra)); }
				else { OnServerAddPlayer(msg.conn, id); }
			});
			isNetworkActive = true;
			NetworkServer.SpawnObjects();
			return true;
		}

		public NetworkClient StartClient()
		{
			client = CreateClient();
			client.Connect(networkAddress, networkPort);
			OnStartClient(client);
			return client;
		}

		NetworkClient CreateClient()
		{
			var c = new NetworkClient();
			c.RegisterHandler(MsgType.Connect, msg => OnClientConnect(msg.conn));
			c.RegisterHandler(MsgType.Disconnect, msg => OnClientDisconnect(msg.conn));
			foreach (GameObject prefab in spawnPrefabs) { if (prefab != null) { ClientScene.RegisterPrefab(prefab); } }
			if (playerPrefab != null) { ClientScene.RegisterPrefab(playerPrefab); }
			isNetworkActive = true;
			return c;
		}

		public void StopServer()
		{
			if (!NetworkServer.active) { return; }
			OnStopServer();
			NetworkServer.Shutdown();
			isNetworkActive = false;
		}

		public void StopClient()
		{
			OnStopClient();
			if (client != null) { client.Shutdown(); client = null; }
			ClientScene.DestroyAllClientObjects();
			isNetworkActive = false;
		}

		public virtual void OnStartServer() { }
		public virtual void OnStartClient(NetworkClient client) { }
		public virtual void OnStopServer() { }
		public virtual void OnStopClient() { }
		public virtual void OnServerConnect(NetworkConnection conn) { }
		public virtual void OnServerDisconnect(NetworkConnection conn)
		{
			NetworkServer.DestroyPlayersForConnection(conn);
			if (conn.lastError != NetworkError.Ok && LogFilter.logError) { Debug.LogError("ServerDisconnected due to error: " + conn.lastError); }
		}
		public virtual void OnServerReady(NetworkConnection conn) { NetworkServer.SetClientReady(conn); }
		public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId, NetworkReader extraMessageReader) { OnServerAddPlayer(conn, playerControllerId); }
		public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
		{
			// Unity also logs and returns when the prefab has no NetworkIdentity. This stub
			// instantiates it anyway and leaves the check to AddPlayerForConnection, which then
			// logs and returns false, leaving the new instance in the scene.
			if (playerPrefab == null) { Debug.LogError("The PlayerPrefab is empty on the NetworkManager. Please setup a PlayerPrefab object."); return; }
			NetworkServer.AddPlayerForConnection(conn, Instantiate(playerPrefab), playerControllerId);
		}

		public virtual void OnClientConnect(NetworkConnection conn)
		{
			ClientScene.Ready(conn);
			if (autoCreatePlayer) { ClientScene.AddPlayer(0); }
		}

		public virtual void OnClientDisconnect(NetworkConnection conn)
		{
			StopClient();
			if (conn.lastError != NetworkError.Ok && LogFilter.logError) { Debug.LogError("ClientDisconnected due to error: " + conn.lastError); }
		}
	}
}
