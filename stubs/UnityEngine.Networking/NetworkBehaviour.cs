// Stand-in for Unity's UNet high-level API (UnityEngine.Networking): NetworkBehaviour with its state, callbacks and the
// members the UNet weaver writes into scripts (sync var dirty bits, command and RPC delegates), and the attributes as plain markers.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public struct NetworkInstanceId : IEquatable<NetworkInstanceId>
	{
		public NetworkInstanceId(uint value) { Value = value; }
		public uint Value { get; }
		public static NetworkInstanceId Invalid { get { return new NetworkInstanceId(uint.MaxValue); } }
		public static NetworkInstanceId Zero { get { return new NetworkInstanceId(0); } }
		public bool IsEmpty() { return Value == 0; }
		public bool Equals(NetworkInstanceId other) { return Value == other.Value; }
		public override bool Equals(object other) { return other is NetworkInstanceId id && id.Value == Value; }
		public override int GetHashCode() { return (int)Value; }
		public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b) { return a.Value == b.Value; }
		public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b) { return a.Value != b.Value; }
		public override string ToString() { return Value.ToString(); }
	}

	[AttributeUsage(AttributeTargets.Field)] public class SyncVarAttribute : Attribute { public string hook; }
	[AttributeUsage(AttributeTargets.Method)] public class CommandAttribute : Attribute { public int channel; }
	[AttributeUsage(AttributeTargets.Method)] public class ClientRpcAttribute : Attribute { public int channel; }
	[AttributeUsage(AttributeTargets.Method)] public class ServerCallbackAttribute : Attribute { }

	public static class NetworkCRC
	{
		internal static readonly Dictionary<string, int> scripts = new Dictionary<string, int>();
		public static bool scriptCRCCheck { get; set; } = true;
		public static void RegisterBehaviour(string script, int channel) { scripts[script] = channel; }
	}

	public class NetworkBehaviour : MonoBehaviour
	{
		public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);
		static readonly Dictionary<int, (Type type, CmdDelegate call)> commands = new Dictionary<int, (Type, CmdDelegate)>();
		static readonly Dictionary<int, (Type type, CmdDelegate call)> rpcs = new Dictionary<int, (Type, CmdDelegate)>();

		[NonSerialized] NetworkIdentity view;
		[NonSerialized] uint dirtyBits;

		NetworkIdentity identity { get { return view != null ? view : (view = NetworkIdentity.Of(gameObject)); } }
		public NetworkInstanceId netId { get { return identity.netId; } }
		public bool isServer { get { return identity.isServer; } }
		public bool isClient { get { return identity.isClient; } }
		public bool isLocalPlayer { get { return identity.isLocalPlayer; } }
		public bool hasAuthority { get { return identity.hasAuthority; } }
		public bool localPlayerAuthority { get { return identity.localPlayerAuthority; } }
		public short playerControllerId { get { return identity.playerControllerId; } }
		public NetworkConnection connectionToServer { get { return identity.connectionToServer; } }
		public NetworkConnection connectionToClient { get { return identity.connectionToClient; } }
		protected uint syncVarDirtyBits { get { return dirtyBits; } }
		protected bool syncVarHookGuard { get; set; }

		public void SetDirtyBit(uint dirtyBit) { dirtyBits |= dirtyBit; }
		public void ClearAllDirtyBits() { dirtyBits = 0; }
		protected void SetSyncVar<T>(T value, ref T fieldValue, uint dirtyBit)
		{
			if (EqualityComparer<T>.Default.Equals(value, fieldValue)) { return; }
			SetDirtyBit(dirtyBit);
			fieldValue = value;
		}

		public virtual bool OnSerialize(NetworkWriter writer, bool initialState) { return false; }
		public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }
		public virtual void OnStartServer() { }
		public virtual void OnStartClient() { }
		public virtual void OnStartLocalPlayer() { }
		public virtual void OnStartAuthority() { }
		public virtual void OnStopAuthority() { }
		public virtual void OnNetworkDestroy() { }
		public virtual bool OnCheckObserver(NetworkConnection conn) { return true; }
		public virtual bool OnRebuildObservers(HashSet<NetworkConnection> observers, bool initialize) { return false; }
		public virtual void OnSetLocalVisibility(bool vis) { }
		public virtual int GetNetworkChannel() { return 0; }
		public virtual float GetNetworkSendInterval() { return 0.1f; }

		protected static void RegisterCommandDelegate(Type invokeClass, int cmdHash, CmdDelegate func) { commands[cmdHash] = (invokeClass, func); }
		protected static void RegisterRpcDelegate(Type invokeClass, int cmdHash, CmdDelegate func) { rpcs[cmdHash] = (invokeClass, func); }

		// The writer holds a whole Command message (header, hash, netId, arguments): it goes to the server through the client's connection.
		protected void SendCommandInternal(NetworkWriter writer, int channelId, string cmdName)
		{
			NetworkConnection conn = ClientScene.readyConnection ?? (NetworkClient.allClients.Count > 0 ? NetworkClient.allClients[0].connection : null);
			if (conn == null || !conn.isConnected) { Debug.LogError("Send command attempted with no client running [client=" + conn + "]."); return; }
			writer.FinishMessage();
			conn.SendWriter(writer, channelId);
		}

		// The objects are shared in one process (UNet's host mode), so an RPC runs once, through the local client's connection.
		protected void SendRPCInternal(NetworkWriter writer, int channelId, string rpcName)
		{
			if (!isServer) { Debug.LogWarning("ClientRpc call on un-spawned object " + name + " " + rpcName); return; }
			writer.FinishMessage();
			NetworkConnection local = NetworkServer.localConnection;
			if (local != null && local.isReady) { local.SendWriter(writer, channelId); }
		}

		internal static void OnCommandMessage(NetworkMessage msg) { Invoke(commands, msg); }
		internal static void OnRpcMessage(NetworkMessage msg) { Invoke(rpcs, msg); }

		static void Invoke(Dictionary<int, (Type type, CmdDelegate call)> table, NetworkMessage msg)
		{
			int hash = (int)msg.reader.ReadPackedUInt32();
			NetworkInstanceId id = msg.reader.ReadNetworkId();
			NetworkIdentity target;
			(Type type, CmdDelegate call) invoker;
			if (!NetworkServer.objects.TryGetValue(id, out target) || target == null) { Debug.LogWarning("Did not find target for message " + hash + " for netId " + id); return; }
			if (!table.TryGetValue(hash, out invoker)) { Debug.LogError("Found no receiver for incoming message [" + hash + "] on " + target.name); return; }
			invoker.call((NetworkBehaviour)target.GetComponent(invoker.type), msg.reader);
		}
	}
}
