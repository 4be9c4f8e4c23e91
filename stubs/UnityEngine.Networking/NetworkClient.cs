// Stand-in for Unity's UNet high-level API (UnityEngine.Networking): NetworkClient and ClientScene, the client's side. A client
// connects to the battle server's port over TCP (a server that does not answer gives a Disconnect with Timeout, as UNet reports a
// failed connect); the objects the server spawns are made here from the prefabs registered under their asset ids (scene objects
// are found in the client's own copy of the scene), keep the server's netIds, take the SyncVar changes, and run the Rpcs sent to them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking
{
	public class NetworkClient
	{
		static readonly List<NetworkClient> clients = new List<NetworkClient>();
		static bool quitHooked;
		readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();

		public NetworkClient()
		{
			clients.Add(this);
			RegisterHandler(MsgType.Rpc, NetworkBehaviour.OnRpcMessage);
			RegisterHandler(MsgType.ObjectSpawn, ClientScene.OnSpawn);
			RegisterHandler(MsgType.ObjectSpawnScene, ClientScene.OnSpawn);
			RegisterHandler(MsgType.SpawnFinished, ClientScene.OnSpawnFinished);
			RegisterHandler(MsgType.ObjectDestroy, ClientScene.OnDestroy);
			RegisterHandler(MsgType.ObjectHide, ClientScene.OnDestroy);
			RegisterHandler(MsgType.UpdateVars, ClientScene.OnUpdateVars);
			RegisterHandler(MsgType.Owner, ClientScene.OnOwner);
		}

		public static List<NetworkClient> allClients { get { return clients; } }
		public static bool active { get; private set; }
		public NetworkConnection connection { get; private set; }
		public bool isConnected { get { return connection != null && connection.isConnected; } }
		public string serverIp { get; private set; }
		public int serverPort { get; private set; }

		/// <summary>
		/// Any message type is stored here, so the system handlers set in the constructor can be
		/// replaced. UNet's RegisterHandler refuses system message types with an error and keeps
		/// its own handler.
		/// </summary>
		public void RegisterHandler(short msgType, NetworkMessageDelegate handler) { handlers[msgType] = handler; }
		public void UnregisterHandler(short msgType) { handlers.Remove(msgType); }

		public void Connect(string serverIp, int serverPort)
		{
			HookQuit();
			active = true;
			this.serverIp = serverIp;
			this.serverPort = serverPort;
			var conn = new NetworkConnection { address = serverIp, handlers = handlers, connectionId = 1, closed = c => ClientScene.Disconnected(c) };
			connection = conn;
			SynchronizationContext main = SynchronizationContext.Current;
			new Thread(() =>
			{
				var socket = new TcpClient();
				try
				{
					socket.Connect(serverIp, serverPort);
					main.Post(_ =>
					{
						if (connection != conn) { socket.Close(); return; }
						conn.Open(socket, main);
						conn.Handle(MsgType.Connect, new NetworkReader(), 0);
					}, null);
				}
				catch (Exception e) when (e is SocketException || e is ArgumentException)
				{
					socket.Close();
					main.Post(_ => { if (connection == conn) { conn.lastError = NetworkError.Timeout; conn.Handle(MsgType.Disconnect, new NetworkReader(), 0); } }, null);
				}
			}) { IsBackground = true, Name = "UNet connect" }.Start();
		}

		public bool Send(short msgType, MessageBase msg) { return connection != null && connection.Send(msgType, msg); }
		public bool SendUnreliable(short msgType, MessageBase msg) { return connection != null && connection.SendUnreliable(msgType, msg); }
		public bool SendWriter(NetworkWriter writer, int channelId) { return connection != null && connection.SendWriter(writer, channelId); }
		public void Disconnect() { connection?.Disconnect(); }

		public void Shutdown()
		{
			Disconnect();
			connection = null;
			handlers.Clear();
			clients.Remove(this);
			if (clients.Count == 0) { active = false; }
		}

		public static void ShutdownAll()
		{
			foreach (NetworkClient client in clients.ToArray()) { client.Shutdown(); }
			active = false;
			ClientScene.Shutdown();
		}

		// At the player's end the network goes down with it: the client's links and the server's listener are closed.
		internal static void HookQuit()
		{
			if (quitHooked) { return; }
			quitHooked = true;
			Application.quitting += () =>
			{
				ShutdownAll();
				if (NetworkServer.active) { NetworkServer.Shutdown(); }
			};
		}
	}

	public static class ClientScene
	{
		internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static readonly Dictionary<NetworkInstanceId, short> pendingOwners = new Dictionary<NetworkInstanceId, short>();
		static readonly List<NetworkIdentity> pendingStarts = new List<NetworkIdentity>();
		static bool spawning;

		public static List<PlayerController> localPlayers { get; } = new List<PlayerController>();
		public static bool ready { get; private set; }
		public static NetworkConnection readyConnection { get; private set; }
		public static Dictionary<NetworkInstanceId, NetworkIdentity> objects { get; } = new Dictionary<NetworkInstanceId, NetworkIdentity>();

		public static void RegisterPrefab(GameObject prefab)
		{
			NetworkIdentity identity = NetworkIdentity.Of(prefab);
			if (identity == null) { Debug.LogError("Could not register '" + prefab.name + "' since it contains no NetworkIdentity component"); return; }
			prefabs[identity.AssetId] = prefab;
		}

		public static bool Ready(NetworkConnection conn)
		{
			if (ready) { Debug.LogError("A connection has already been set as ready. There can only be one."); return false; }
			if (conn == null) { Debug.LogError("Ready() called with invalid connection object: conn=null"); return false; }
			ready = true;
			readyConnection = conn;
			conn.isReady = true;
			return conn.Send(MsgType.Ready, new NetworkSystem.EmptyMessage());
		}

		public static bool AddPlayer(short playerControllerId) { return AddPlayer(null, playerControllerId, null); }
		public static bool AddPlayer(NetworkConnection readyConn, short playerControllerId) { return AddPlayer(readyConn, playerControllerId, null); }
		public static bool AddPlayer(NetworkConnection readyConn, short playerControllerId, MessageBase extraMessage)
		{
			// Only negative ids are refused here. UNet also refuses an id above its per-client
			// player limit.
			if (playerControllerId < 0) { Debug.LogError("ClientScene::AddPlayer: playerControllerId of " + playerControllerId + " is negative"); return false; }
			if (playerControllerId < localPlayers.Count && localPlayers[playerControllerId] != null && localPlayers[playerControllerId].IsValid && localPlayers[playerControllerId].gameObject != null)
			{
				Debug.LogError("ClientScene::AddPlayer: playerControllerId of " + playerControllerId + " already in use.");
				return false;
			}
			if (readyConn != null && !ready) { Ready(readyConn); }
			if (!ready || readyConnection == null) { Debug.LogError("Must call AddPlayer() with a connection the first time to become ready."); return false; }
			var extra = new NetworkWriter();
			extraMessage?.Serialize(extra);
			var writer = new NetworkWriter();
			writer.StartMessage(MsgType.AddPlayer);
			writer.Write(playerControllerId);
			writer.WriteBytesFull(extra.ToArray());
			writer.FinishMessage();
			return readyConnection.SendWriter(writer, 0);
		}

		public static GameObject FindLocalObject(NetworkInstanceId netId)
		{
			NetworkIdentity identity;
			return objects.TryGetValue(netId, out identity) && identity != null ? identity.gameObject : null;
		}

		// An object the server shows this client: a copy from its registered prefab, or the scene object at the same place.
		internal static void OnSpawn(NetworkMessage msg)
		{
			NetworkInstanceId id = msg.reader.ReadNetworkId();
			string key = msg.reader.ReadString();
			Vector3 position = msg.reader.ReadVector3();
			Quaternion rotation = msg.reader.ReadQuaternion();
			byte[] state = msg.reader.ReadBytesAndSize();
			NetworkIdentity identity;
			if (objects.TryGetValue(id, out identity) && identity != null) { Apply(identity, state, true); return; }
			GameObject go;
			if (msg.msgType == MsgType.ObjectSpawnScene)
			{
				go = SceneObject(key);
				if (go == null) { Debug.LogError("Spawn scene object not found for " + key); return; }
				go.SetActive(true);
			}
			else
			{
				GameObject prefab;
				if (!prefabs.TryGetValue(key, out prefab)) { Debug.LogError("Failed to spawn server object, did you forget to add it to the NetworkManager? assetId=" + key + " netId=" + id); return; }
				go = Object.Instantiate(prefab, position, rotation);
			}
			identity = NetworkIdentity.Of(go);
			identity.id = id;
			identity.sceneId = msg.msgType == MsgType.ObjectSpawnScene ? key : null;
			objects[id] = identity;
			Apply(identity, state, true);
			if (spawning) { pendingStarts.Add(identity); }
			else { Start(identity); }
		}

		static GameObject SceneObject(string key)
		{
			foreach (Scene scene in SceneManager.loaded)
			{
				foreach (GameObject root in scene.GetRootGameObjects())
				{
					GameObject go = NetworkServer.NetworkObjects(root).FirstOrDefault(g => NetworkIdentity.ScenePath(g) == key);
					if (go != null) { return go; }
				}
			}
			return null;
		}

		static void Start(NetworkIdentity identity)
		{
			identity.StartClient();
			short controllerId;
			if (pendingOwners.TryGetValue(identity.netId, out controllerId)) { pendingOwners.Remove(identity.netId); SetLocalPlayer(identity, controllerId); }
		}

		// The server sends the objects a client may see between two markers; those objects start together once all are there.
		internal static void OnSpawnFinished(NetworkMessage msg)
		{
			spawning = msg.reader.ReadPackedUInt32() == 0;
			if (spawning) { return; }
			NetworkIdentity[] started = pendingStarts.ToArray();
			pendingStarts.Clear();
			foreach (NetworkIdentity identity in started) { if (identity != null) { Start(identity); } }
		}

		internal static void OnDestroy(NetworkMessage msg)
		{
			NetworkIdentity identity;
			NetworkInstanceId id = msg.reader.ReadNetworkId();
			if (!objects.TryGetValue(id, out identity)) { return; }
			objects.Remove(id);
			if (identity == null) { return; }
			identity.Each(b => b.OnNetworkDestroy());
			identity.Reset();
			// A scene object is deactivated only for ObjectHide and is destroyed for
			// ObjectDestroy. UNet's client deactivates scene objects in both cases and keeps them
			// so they can be spawned again.
			if (identity.sceneId != null && msg.msgType == MsgType.ObjectHide) { identity.gameObject.SetActive(false); }
			else { Object.Destroy(identity.gameObject); }
		}

		internal static void OnUpdateVars(NetworkMessage msg)
		{
			NetworkIdentity identity;
			if (!objects.TryGetValue(msg.reader.ReadNetworkId(), out identity) || identity == null) { return; }
			Apply(identity, msg.reader, false);
		}

		static void Apply(NetworkIdentity identity, byte[] state, bool initial) { Apply(identity, new NetworkReader(state), initial); }

		static void Apply(NetworkIdentity identity, NetworkReader reader, bool initial)
		{
			foreach (NetworkBehaviour b in identity.GetComponents<NetworkBehaviour>()) { b.OnDeserialize(reader, initial); }
		}

		// The server made this object the client's player: it becomes the local player, with authority.
		internal static void OnOwner(NetworkMessage msg)
		{
			NetworkInstanceId id = msg.reader.ReadNetworkId();
			var controllerId = (short)msg.reader.ReadPackedUInt32();
			NetworkIdentity identity;
			if (objects.TryGetValue(id, out identity) && identity != null && identity.client) { SetLocalPlayer(identity, controllerId); }
			else { pendingOwners[id] = controllerId; }
		}

		static void SetLocalPlayer(NetworkIdentity identity, short controllerId)
		{
			while (localPlayers.Count <= controllerId) { localPlayers.Add(new PlayerController()); }
			identity.controllerId = controllerId;
			localPlayers[controllerId] = new PlayerController(identity.gameObject, controllerId);
			identity.SetLocalPlayer();
		}

		internal static void Forget(NetworkIdentity identity)
		{
			NetworkIdentity known;
			if (objects.TryGetValue(identity.netId, out known) && ReferenceEquals(known, identity)) { objects.Remove(identity.netId); }
		}

		internal static void Disconnected(NetworkConnection conn)
		{
			if (readyConnection != conn) { return; }
			ready = false;
			readyConnection = null;
		}

		// The client's stop, as UNet's: the objects the server spawned here are destroyed and the scene's own deactivated.
		internal static void DestroyAllClientObjects()
		{
			foreach (NetworkIdentity identity in objects.Values.ToArray())
			{
				if (identity == null) { continue; }
				if (identity.sceneId == null) { Object.Destroy(identity.gameObject); }
				else { identity.gameObject.SetActive(false); }
			}
			Shutdown();
		}

		internal static void Shutdown()
		{
			foreach (NetworkIdentity identity in objects.Values.ToArray()) { if (identity != null) { identity.Reset(); } }
			objects.Clear();
			pendingOwners.Clear();
			pendingStarts.Clear();
			spawning = false;
			localPlayers.Clear();
			ready = false;
			readyConnection = null;
		}
	}
}
