// Stand-in for Unity's UNet high-level API (UnityEngine.Networking): NetworkServer, the dedicated battle server's side. It listens
// on its port for clients (other programs on this machine), spawns objects on the connections that observe them (scene objects
// by their place in the scene, the others by the prefab the client registered), sends them Rpcs and SyncVar changes, and runs
// the Commands that an object's owner sends.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking
{
	public static class NetworkServer
	{
		static readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
		static readonly List<NetworkConnection> connectionList = new List<NetworkConnection>();
		static TcpListener listener;
		static SynchronizationContext main;
		static uint nextNetId = 1;
		static int lastConnectionId;
		static bool sceneHooked;

		public static bool active { get; private set; }
		public static int listenPort { get; private set; }
		// A dedicated server: no client runs in this program.
		public static bool localClientActive { get { return false; } }
		public static ReadOnlyCollection<NetworkConnection> connections { get { return connectionList.AsReadOnly(); } }
		public static Dictionary<NetworkInstanceId, NetworkIdentity> objects { get; } = new Dictionary<NetworkInstanceId, NetworkIdentity>();

		public static bool Listen(int serverPort)
		{
			TcpListener socket;
			try
			{
				socket = TcpListener.Create(serverPort);
				socket.Start();
			}
			catch (SocketException e)
			{
				Debug.LogError("UNet: the server could not listen on port " + serverPort + ": " + e.Message);
				return false;
			}
			listener = socket;
			main = SynchronizationContext.Current;
			active = true;
			listenPort = ((IPEndPoint)socket.LocalEndpoint).Port;
			NetworkClient.HookQuit();
			RegisterHandler(MsgType.Ready, msg => SetClientReady(msg.conn));
			RegisterHandler(MsgType.Command, NetworkBehaviour.OnCommandMessage);
			// This stub spawns the scene objects after any scene load while the server is active.
			// In Unity they are spawned only after a networked scene change made through the
			// NetworkManager.
			if (!sceneHooked) { sceneHooked = true; SceneManager.sceneLoaded += (scene, mode) => { if (active) { SpawnObjects(); } }; }
			new Thread(() => Accept(socket)) { IsBackground = true, Name = "UNet server" }.Start();
			return true;
		}

		static void Accept(TcpListener socket)
		{
			try
			{
				while (true)
				{
					TcpClient client = socket.AcceptTcpClient();
					main.Post(_ => Accepted(socket, client), null);
				}
			}
			catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException) { }
		}

		static void Accepted(TcpListener socket, TcpClient client)
		{
			if (socket != listener) { client.Close(); return; }
			var conn = new NetworkConnection
			{
				connectionId = ++lastConnectionId,
				address = ((IPEndPoint)client.Client.RemoteEndPoint).Address.ToString(),
				handlers = handlers,
				closed = RemoveConnection,
			};
			connectionList.Add(conn);
			conn.Open(client, main);
			conn.Handle(MsgType.Connect, new NetworkReader(), 0);
		}

		public static void Shutdown()
		{
			if (listener != null) { listener.Stop(); listener = null; }
			DisconnectAll();
			active = false;
			handlers.Clear();
			foreach (NetworkIdentity identity in objects.Values) { if (identity != null) { identity.Reset(); } }
			objects.Clear();
		}

		public static void DisconnectAll() { foreach (NetworkConnection conn in connectionList.ToArray()) { conn.Disconnect(); } }
		public static void RegisterHandler(short msgType, NetworkMessageDelegate handler) { handlers[msgType] = handler; }
		public static void UnregisterHandler(short msgType) { handlers.Remove(msgType); }
		public static void ClearHandlers() { handlers.Clear(); }

		public static bool SendToClient(int connectionId, short msgType, MessageBase msg)
		{
			NetworkConnection conn = connectionList.FirstOrDefault(c => c.connectionId == connectionId);
			if (conn == null) { Debug.LogError("Failed to send message to connection ID '" + connectionId + ", not found in connection list"); return false; }
			return conn.Send(msgType, msg);
		}

		public static bool SendToAll(short msgType, MessageBase msg)
		{
			bool sent = true;
			foreach (NetworkConnection conn in connectionList.ToArray()) { sent &= conn.Send(msgType, msg); }
			return sent;
		}

		internal static void SendToObservers(NetworkIdentity identity, NetworkWriter writer)
		{
			foreach (NetworkConnection conn in identity.observers) { if (conn.isReady) { conn.SendWriter(writer, 0); } }
		}

		static void RemoveConnection(NetworkConnection conn)
		{
			connectionList.Remove(conn);
			foreach (NetworkIdentity identity in conn.visible.ToArray()) { identity.RemoveObserver(conn, false); }
		}

		// The client has loaded what it needs: it is sent every object it may see, between the two spawn-finished markers.
		public static void SetClientReady(NetworkConnection conn)
		{
			conn.isReady = true;
			SendSpawnFinished(conn, 0);
			foreach (NetworkIdentity identity in objects.Values.ToArray())
			{
				if (identity != null && identity.gameObject.activeSelf && identity.OnCheckObserver(conn)) { identity.AddObserver(conn); }
			}
			SendSpawnFinished(conn, 1);
		}

		static void SendSpawnFinished(NetworkConnection conn, uint state)
		{
			var writer = new NetworkWriter();
			writer.StartMessage(MsgType.SpawnFinished);
			writer.WritePackedUInt32(state);
			writer.FinishMessage();
			conn.SendWriter(writer, 0);
		}

		public static void Spawn(GameObject obj)
		{
			if (!active) { Debug.LogError("SpawnObject for " + obj + ", NetworkServer is not active. Cannot spawn objects without an active server."); return; }
			NetworkIdentity identity = NetworkIdentity.Of(obj);
			if (identity == null) { Debug.LogError("SpawnObject " + obj + " has no NetworkIdentity. Please add a NetworkIdentity to " + obj); return; }
			if (!identity.netId.IsEmpty()) { return; }
			identity.id = new NetworkInstanceId(nextNetId++);
			objects[identity.netId] = identity;
			identity.StartServer();
			identity.RebuildObservers(true);
		}

		// The network objects of the loaded scenes, each known by its place in its scene, as the client's copy of the scene has it.
		public static bool SpawnObjects()
		{
			if (!active) { return false; }
			foreach (Scene scene in SceneManager.loaded.ToArray())
			{
				foreach (GameObject root in scene.GetRootGameObjects())
				{
					foreach (GameObject go in NetworkObjects(root))
					{
						NetworkIdentity identity = NetworkIdentity.Of(go);
						if (!identity.netId.IsEmpty()) { continue; }
						identity.sceneId = NetworkIdentity.ScenePath(go);
						go.SetActive(true);
						Spawn(go);
					}
				}
			}
			return true;
		}

		internal static IEnumerable<GameObject> NetworkObjects(GameObject root)
		{
			return root.GetComponentsInChildren<NetworkIdentity>(true).Select(c => c.gameObject)
				.Concat(root.GetComponentsInChildren<NetworkBehaviour>(true).Select(c => c.gameObject)).Distinct().ToArray();
		}

		public static void Destroy(GameObject obj)
		{
			if (obj == null) { Debug.Log("NetworkServer DestroyObject is null"); return; }
			UnSpawn(obj);
			Object.Destroy(obj);
		}

		public static void UnSpawn(GameObject obj)
		{
			NetworkIdentity identity = obj != null ? obj.GetComponent<NetworkIdentity>() : null;
			if (identity == null || identity.netId.IsEmpty()) { return; }
			var writer = new NetworkWriter();
			writer.StartMessage(MsgType.ObjectDestroy);
			writer.Write(identity.netId);
			writer.FinishMessage();
			SendToObservers(identity, writer);
			objects.Remove(identity.netId);
			identity.Each(b => b.OnNetworkDestroy());
			identity.Reset();
		}

		internal static void Forget(NetworkIdentity identity)
		{
			NetworkIdentity known;
			if (objects.TryGetValue(identity.netId, out known) && ReferenceEquals(known, identity)) { UnSpawn(identity.gameObject); }
		}

		public static GameObject FindLocalObject(NetworkInstanceId netId)
		{
			NetworkIdentity identity;
			return objects.TryGetValue(netId, out identity) && identity != null ? identity.gameObject : null;
		}

		public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId) { return SetPlayer(conn, player, playerControllerId, false); }
		public static bool ReplacePlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId) { return SetPlayer(conn, player, playerControllerId, true); }

		// The object becomes the connection's player: it is spawned (or shown to its owner), then the owner is told it is theirs.
		static bool SetPlayer(NetworkConnection conn, GameObject player, short playerControllerId, bool replace)
		{
			NetworkIdentity identity = NetworkIdentity.Of(player);
			if (identity == null) { Debug.LogError("AddPlayer: playerGameObject has no NetworkIdentity. Please add a NetworkIdentity to " + player); return false; }
			List<PlayerController> players = conn.playerControllers;
			// A negative playerControllerId throws here, at the index into players, where Unity
			// logs that it is negative and returns false. Unity also rejects ids above 32, while
			// this stub pads the list up to any id it is given.
			if (!replace && playerControllerId < players.Count && players[playerControllerId].IsValid && players[playerControllerId].gameObject != null)
			{
				Debug.LogError("AddPlayer: playerControllerId of " + playerControllerId + " already in use.");
				return false;
			}
			while (players.Count <= playerControllerId) { players.Add(new PlayerController()); }
			players[playerControllerId] = new PlayerController(player, playerControllerId);
			identity.owner = conn;
			identity.controllerId = playerControllerId;
			if (identity.netId.IsEmpty()) { Spawn(player); }
			else if (conn.isReady) { identity.AddObserver(conn); }
			var writer = new NetworkWriter();
			writer.StartMessage(MsgType.Owner);
			writer.Write(identity.netId);
			writer.WritePackedUInt32((uint)playerControllerId);
			writer.FinishMessage();
			conn.SendWriter(writer, 0);
			return true;
		}

		public static void DestroyPlayersForConnection(NetworkConnection conn)
		{
			foreach (PlayerController player in conn.playerControllers) { if (player.IsValid && player.gameObject != null) { Destroy(player.gameObject); } }
			conn.playerControllers.Clear();
		}
	}
}
