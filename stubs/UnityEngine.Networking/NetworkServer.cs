// Stand-in for Unity's UNet high-level API (UnityEngine.Networking): NetworkServer and NetworkConnection in one process, no sockets.
// A connection's messages are serialized and reach the other side's handlers in the next engine frame, in the order they were sent.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking
{
	internal static class NetworkQueue
	{
		static readonly Queue<Action> queue = new Queue<Action>();
		static bool scheduled;

		public static void Post(Action delivery)
		{
			queue.Enqueue(delivery);
			if (!scheduled) { scheduled = true; Engine.Invoke(0f, Flush); }
		}

		static void Flush()
		{
			scheduled = false;
			for (int count = queue.Count; count > 0; count--)
			{
				try { queue.Dequeue()(); }
				catch (Exception e) { Debug.LogException(e); }
			}
			if (queue.Count > 0 && !scheduled) { scheduled = true; Engine.Invoke(0f, Flush); }
		}
	}

	public class NetworkConnection
	{
		internal NetworkConnection peer;
		internal Dictionary<short, NetworkMessageDelegate> handlers;
		internal bool onServer;

		public int hostId;
		public int connectionId;
		public string address;
		public bool isReady;
		public float lastMessageTime;
		public bool isConnected { get; internal set; }
		public NetworkError lastError { get; internal set; }
		public List<PlayerController> playerControllers { get; } = new List<PlayerController>();

		public virtual bool Send(short msgType, MessageBase msg) { return SendByChannel(msgType, msg, 0); }
		public virtual bool SendUnreliable(short msgType, MessageBase msg) { return SendByChannel(msgType, msg, 1); }
		public virtual bool SendByChannel(short msgType, MessageBase msg, int channelId)
		{
			var writer = new NetworkWriter();
			writer.StartMessage(msgType);
			msg.Serialize(writer);
			writer.FinishMessage();
			return SendWriter(writer, channelId);
		}
		public virtual bool SendWriter(NetworkWriter writer, int channelId)
		{
			if (!isConnected) { return false; }
			byte[] data = writer.ToArray();
			NetworkConnection to = peer;
			NetworkQueue.Post(() => to.Receive(data, channelId));
			return true;
		}

		// Both ends learn of it: the other side's Disconnect handler runs, and the server's own when the server drops the client.
		public void Disconnect()
		{
			if (!isConnected) { return; }
			isConnected = peer.isConnected = false;
			NetworkServer.RemoveConnection(onServer ? this : peer);
			ClientScene.Disconnected(onServer ? peer : this);
			NetworkConnection other = peer;
			NetworkQueue.Post(() => other.Handle(MsgType.Disconnect, new NetworkReader(), 0));
			if (onServer) { NetworkQueue.Post(() => Handle(MsgType.Disconnect, new NetworkReader(), 0)); }
		}

		internal void Receive(byte[] data, int channelId)
		{
			var reader = new NetworkReader(data);
			reader.ReadUInt16();
			short msgType = reader.ReadInt16();
			Handle(msgType, reader, channelId);
		}

		internal void Handle(short msgType, NetworkReader reader, int channelId)
		{
			if (!isConnected && msgType != MsgType.Disconnect) { return; }
			lastMessageTime = Time.time;
			NetworkMessageDelegate handler;
			if (handlers.TryGetValue(msgType, out handler)) { handler(new NetworkMessage { msgType = msgType, conn = this, reader = reader, channelId = channelId }); }
			else if (msgType > MsgType.Highest) { Debug.LogError("Unknown message ID " + msgType + " connId:" + connectionId); }
		}

		public override string ToString() { return "hostId: " + hostId + " connectionId: " + connectionId + " isReady: " + isReady; }
	}

	public static class NetworkServer
	{
		static readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
		static readonly List<NetworkConnection> connectionList = new List<NetworkConnection>();
		static uint nextNetId = 1;
		static int lastConnectionId;
		static bool sceneHooked;
		internal static NetworkConnection localConnection;

		public static bool active { get; private set; }
		public static int listenPort { get; private set; }
		public static bool localClientActive { get { return localConnection != null; } }
		public static ReadOnlyCollection<NetworkConnection> connections { get { return connectionList.AsReadOnly(); } }
		public static Dictionary<NetworkInstanceId, NetworkIdentity> objects { get; } = new Dictionary<NetworkInstanceId, NetworkIdentity>();

		public static bool Listen(int serverPort)
		{
			active = true;
			listenPort = serverPort;
			RegisterHandler(MsgType.Ready, msg => SetClientReady(msg.conn));
			RegisterHandler(MsgType.Command, NetworkBehaviour.OnCommandMessage);
			if (!sceneHooked) { sceneHooked = true; SceneManager.sceneLoaded += (scene, mode) => SpawnSceneObjects(scene); }
			return true;
		}

		public static void Shutdown()
		{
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

		// A client joins the in-process server when it is listening on the port the client names; the host's own client is connection 0.
		internal static bool Accept(NetworkConnection client, int port, bool host)
		{
			if (!active || (!host && port != listenPort)) { return false; }
			var conn = new NetworkConnection { connectionId = host ? 0 : ++lastConnectionId, address = host ? "localClient" : "localhost", handlers = handlers, onServer = true, isConnected = true, peer = client };
			client.peer = conn;
			client.isConnected = true;
			connectionList.Add(conn);
			if (localConnection == null) { localConnection = conn; }
			NetworkQueue.Post(() => conn.Handle(MsgType.Connect, new NetworkReader(), 0));
			NetworkQueue.Post(() => client.Handle(MsgType.Connect, new NetworkReader(), 0));
			return true;
		}

		internal static void RemoveConnection(NetworkConnection conn)
		{
			connectionList.Remove(conn);
			if (localConnection == conn) { localConnection = null; }
			foreach (NetworkIdentity identity in objects.Values) { identity.RemoveObserver(conn); }
		}

		public static void SetClientReady(NetworkConnection conn)
		{
			conn.isReady = true;
			foreach (NetworkIdentity identity in objects.Values.ToArray()) { identity.AddObserver(conn); }
			if (conn == localConnection) { foreach (NetworkIdentity identity in objects.Values.ToArray()) { identity.StartClient(); } }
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
			if (localConnection != null && localConnection.isReady && !identity.serverOnly) { identity.StartClient(); }
		}

		public static bool SpawnObjects()
		{
			if (!active) { return false; }
			SpawnUnspawned(Object.FindObjectsOfType<NetworkIdentity>().Concat<Component>(Object.FindObjectsOfType<NetworkBehaviour>()));
			return true;
		}

		// A scene loaded while the server runs has its network objects spawned, as UNet does after a server scene change.
		static void SpawnSceneObjects(Scene scene)
		{
			if (active) { SpawnUnspawned(scene.GetRootGameObjects().SelectMany(g => g.GetComponentsInChildren<NetworkIdentity>().Concat<Component>(g.GetComponentsInChildren<NetworkBehaviour>()))); }
		}

		static void SpawnUnspawned(IEnumerable<Component> found)
		{
			foreach (Component c in found.ToArray()) { if (NetworkIdentity.Of(c.gameObject).netId.IsEmpty()) { Spawn(c.gameObject); } }
		}

		public static void Destroy(GameObject obj)
		{
			if (obj == null) { Debug.Log("NetworkServer DestroyObject is null"); return; }
			NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
			if (identity != null && !identity.netId.IsEmpty())
			{
				objects.Remove(identity.netId);
				identity.Each(b => b.OnNetworkDestroy());
			}
			Object.Destroy(obj);
		}

		public static void UnSpawn(GameObject obj)
		{
			NetworkIdentity identity = obj != null ? obj.GetComponent<NetworkIdentity>() : null;
			if (identity == null || identity.netId.IsEmpty()) { return; }
			objects.Remove(identity.netId);
			identity.Each(b => b.OnNetworkDestroy());
			identity.Reset();
		}

		internal static void Forget(NetworkIdentity identity)
		{
			NetworkIdentity known;
			if (objects.TryGetValue(identity.netId, out known) && ReferenceEquals(known, identity)) { objects.Remove(identity.netId); }
		}

		public static GameObject FindLocalObject(NetworkInstanceId netId)
		{
			NetworkIdentity identity;
			return objects.TryGetValue(netId, out identity) && identity != null ? identity.gameObject : null;
		}

		public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId) { return SetPlayer(conn, player, playerControllerId, false); }
		public static bool ReplacePlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId) { return SetPlayer(conn, player, playerControllerId, true); }

		static bool SetPlayer(NetworkConnection conn, GameObject player, short playerControllerId, bool replace)
		{
			NetworkIdentity identity = NetworkIdentity.Of(player);
			if (identity == null) { Debug.LogError("AddPlayer: playerGameObject has no NetworkIdentity. Please add a NetworkIdentity to " + player); return false; }
			List<PlayerController> players = conn.playerControllers;
			if (!replace && playerControllerId < players.Count && players[playerControllerId].IsValid && players[playerControllerId].gameObject != null)
			{
				Debug.LogError("AddPlayer: playerControllerId of " + playerControllerId + " already in use.");
				return false;
			}
			while (players.Count <= playerControllerId) { players.Add(new PlayerController()); }
			players[playerControllerId] = new PlayerController(player, playerControllerId);
			identity.owner = conn;
			identity.controllerId = playerControllerId;
			if (conn == localConnection)
			{
				ClientScene.SetLocalPlayer(new PlayerController(player, playerControllerId));
				identity.SetLocalPlayer();
			}
			if (identity.netId.IsEmpty()) { Spawn(player); }
			else { identity.RebuildObservers(true); }
			return true;
		}

		public static void DestroyPlayersForConnection(NetworkConnection conn)
		{
			foreach (PlayerController player in conn.playerControllers) { if (player.IsValid && player.gameObject != null) { Destroy(player.gameObject); } }
			conn.playerControllers.Clear();
		}
	}
}
