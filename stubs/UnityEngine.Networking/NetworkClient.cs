// Stand-in for Unity's UNet high-level API (UnityEngine.Networking): NetworkClient and ClientScene. A client connects to the
// NetworkServer of this process (no sockets); with none listening on its port, it is disconnected with a timeout, as UNet reports it.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public class NetworkClient
	{
		static readonly List<NetworkClient> clients = new List<NetworkClient>();
		readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();

		public NetworkClient() { clients.Add(this); RegisterHandler(MsgType.Rpc, NetworkBehaviour.OnRpcMessage); }

		public static List<NetworkClient> allClients { get { return clients; } }
		public static bool active { get; private set; }
		public NetworkConnection connection { get; private set; }
		public bool isConnected { get { return connection != null && connection.isConnected; } }
		public string serverIp { get; private set; }
		public int serverPort { get; private set; }

		public void RegisterHandler(short msgType, NetworkMessageDelegate handler) { handlers[msgType] = handler; }
		public void UnregisterHandler(short msgType) { handlers.Remove(msgType); }
		public void Connect(string serverIp, int serverPort) { Connect(serverIp, serverPort, false); }

		internal void Connect(string ip, int port, bool host)
		{
			active = true;
			serverIp = ip;
			serverPort = port;
			connection = new NetworkConnection { address = ip, handlers = handlers };
			if (NetworkServer.Accept(connection, port, host)) { return; }
			NetworkConnection failed = connection;
			failed.lastError = NetworkError.Timeout;
			Engine.Invoke(1f, () => { if (clients.Contains(this)) { failed.Handle(MsgType.Disconnect, new NetworkReader(), 0); } });
		}

		public bool Send(short msgType, MessageBase msg) { return connection != null && connection.Send(msgType, msg); }
		public bool SendUnreliable(short msgType, MessageBase msg) { return connection != null && connection.SendUnreliable(msgType, msg); }
		public bool SendWriter(NetworkWriter writer, int channelId) { return connection != null && connection.SendWriter(writer, channelId); }
		public void Disconnect() { connection?.Disconnect(); }

		public void Shutdown()
		{
			Disconnect();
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
	}

	public static class ClientScene
	{
		internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

		public static List<PlayerController> localPlayers { get; } = new List<PlayerController>();
		public static bool ready { get; private set; }
		public static NetworkConnection readyConnection { get; private set; }
		public static Dictionary<NetworkInstanceId, NetworkIdentity> objects { get { return NetworkServer.objects; } }

		public static void RegisterPrefab(GameObject prefab)
		{
			if (NetworkIdentity.Of(prefab) == null) { Debug.LogError("Could not register '" + prefab.name + "' since it contains no NetworkIdentity component"); return; }
			prefabs[prefab.name] = prefab;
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

		public static GameObject FindLocalObject(NetworkInstanceId netId) { return NetworkServer.FindLocalObject(netId); }

		internal static void SetLocalPlayer(PlayerController player)
		{
			while (localPlayers.Count <= player.playerControllerId) { localPlayers.Add(new PlayerController()); }
			localPlayers[player.playerControllerId] = player;
		}

		internal static void Disconnected(NetworkConnection conn)
		{
			if (readyConnection != conn) { return; }
			ready = false;
			readyConnection = null;
		}

		internal static void Shutdown()
		{
			localPlayers.Clear();
			ready = false;
			readyConnection = null;
		}
	}
}
