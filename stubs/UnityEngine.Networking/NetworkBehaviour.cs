// Stand-in for Unity's UNet high-level API (UnityEngine.Networking): NetworkBehaviour with its state and callbacks, and what the
// UNet weaver joins the scripts to: the calls that the woven [ClientRpc] and [Command] methods hand on (run on the clients,
// run on the server), [SyncVar] fields sent to the clients when they change on the server (their hooks called on the clients),
// and the members that weaver output already in some scripts uses (dirty bits, SetSyncVar, command and RPC delegates).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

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
	[AttributeUsage(AttributeTargets.Method)] public class TargetRpcAttribute : Attribute { public int channel; }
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
		static readonly Dictionary<Type, FieldInfo[]> syncFields = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<(Type, Type), Dictionary<int, MethodInfo>> networked = new Dictionary<(Type, Type), Dictionary<int, MethodInfo>>();
		// The behaviour whose Rpc or Command has just arrived from the network: its woven method runs its body here.
		static NetworkBehaviour arriving;

		[NonSerialized] NetworkIdentity view;
		[NonSerialized] uint dirtyBits;
		[NonSerialized] object[] sent;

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

		// The [SyncVar] fields of the classes that have no weaver output of their own (those write theirs in their own OnSerialize):
		// all of them in the initial state, else a mask of those changed since last sent, then their values.
		public virtual bool OnSerialize(NetworkWriter writer, bool initialState)
		{
			FieldInfo[] fields = SyncFields(GetType());
			if (initialState)
			{
				foreach (FieldInfo f in fields) { writer.WriteValue(f.FieldType, f.GetValue(this)); }
				return fields.Length > 0;
			}
			if (sent == null) { TakeSyncVarSnapshot(); }
			// No count check: in C# 1u << 32 is 1u, so a 33rd field would share bit 0 with the
			// first. UNet's weaver refuses a class with more than 32 SyncVars.
			uint mask = 0;
			for (int i = 0; i < fields.Length; i++) { if (!Equals(sent[i], fields[i].GetValue(this))) { mask |= 1u << i; } }
			writer.WritePackedUInt32(mask);
			for (int i = 0; i < fields.Length; i++)
			{
				if ((mask & (1u << i)) == 0) { continue; }
				sent[i] = fields[i].GetValue(this);
				writer.WriteValue(fields[i].FieldType, sent[i]);
			}
			return mask != 0;
		}

		// On the client: the initial state sets the fields; a change calls the field's hook with the new value (the hook keeps it), or sets it.
		public virtual void OnDeserialize(NetworkReader reader, bool initialState)
		{
			FieldInfo[] fields = SyncFields(GetType());
			if (initialState)
			{
				foreach (FieldInfo f in fields) { f.SetValue(this, reader.ReadValue(f.FieldType)); }
				return;
			}
			uint mask = reader.ReadPackedUInt32();
			for (int i = 0; i < fields.Length; i++)
			{
				if ((mask & (1u << i)) == 0) { continue; }
				object value = reader.ReadValue(fields[i].FieldType);
				string hook = fields[i].GetCustomAttribute<SyncVarAttribute>().hook;
				MethodInfo method = string.IsNullOrEmpty(hook) ? null : Method(fields[i].DeclaringType, m => m.Name == hook && m.GetParameters().Length == 1);
				if (method != null) { Run(method, value); }
				else { fields[i].SetValue(this, value); }
			}
		}

		internal void TakeSyncVarSnapshot() { sent = SyncFields(GetType()).Select(f => f.GetValue(this)).ToArray(); }

		internal bool IsDirty()
		{
			if (dirtyBits != 0) { return true; }
			if (sent == null) { TakeSyncVarSnapshot(); return false; }
			FieldInfo[] fields = SyncFields(GetType());
			for (int i = 0; i < fields.Length; i++) { if (!Equals(sent[i], fields[i].GetValue(this))) { return true; } }
			return false;
		}

		static FieldInfo[] SyncFields(Type type)
		{
			FieldInfo[] fields;
			if (syncFields.TryGetValue(type, out fields)) { return fields; }
			var found = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(NetworkBehaviour); t = t.BaseType)
			{
				const BindingFlags declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
				if (t.GetMethods(declared).Any(m => m.Name == nameof(OnSerialize))) { continue; }
				found.InsertRange(0, t.GetFields(declared).Where(f => f.IsDefined(typeof(SyncVarAttribute))));
			}
			return syncFields[type] = found.ToArray();
		}

		static MethodInfo Method(Type type, Func<MethodInfo, bool> match)
		{
			for (Type t = type; t != null && t != typeof(NetworkBehaviour); t = t.BaseType)
			{
				MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(match);
				if (m != null) { return m; }
			}
			return null;
		}

		void Run(MethodInfo method, params object[] args)
		{
			try { method.Invoke(this, args); }
			catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw(); }
		}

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

		/// <summary>
		/// Called first in each woven [ClientRpc] method: on the server the call goes to the clients that observe the object and its
		/// body is skipped; on a client it runs when it came from the server. With no network at all, the body runs as a plain call.
		/// </summary>
		public static bool WeavedRpc(NetworkBehaviour target, string method, object[] args)
		{
			if (ReferenceEquals(arriving, target)) { arriving = null; return false; }
			if (NetworkServer.active)
			{
				if (!target.isServer) { Debug.LogWarning("ClientRpc call on un-spawned object " + target.name + " " + method); return true; }
				NetworkServer.SendToObservers(target.identity, target.Call(MsgType.Rpc, typeof(ClientRpcAttribute), method, args));
				return true;
			}
			if (NetworkClient.active) { Debug.LogError("RPC Function " + method + " called on client."); return true; }
			// UNet's woven call logs "called on client" and skips the body whenever no server is
			// active, so this plain call with no network happens only in this stub.
			return false;
		}

		/// <summary>
		/// Called first in each woven [TargetRpc] method: on the server the call goes to the one connection that is its first argument,
		/// whose client runs the body with its own connection there. With no network at all, the body runs as a plain call.
		/// </summary>
		public static bool WeavedTargetRpc(NetworkBehaviour target, string method, object[] args)
		{
			if (ReferenceEquals(arriving, target)) { arriving = null; return false; }
			if (NetworkServer.active) { ((NetworkConnection)args[0]).SendWriter(target.Call(MsgType.Rpc, typeof(TargetRpcAttribute), method, args), 0); return true; }
			if (NetworkClient.active) { Debug.LogError("TargetRPC Function " + method + " called on client."); return true; }
			return false;
		}

		/// <summary>
		/// Called first in each woven [Command] method: on the client that owns the object the call goes to the server and its body is
		/// skipped; on the server it runs when it came from the owner. With no network at all, the body runs as a plain call.
		/// </summary>
		public static bool WeavedCommand(NetworkBehaviour target, string method, object[] args)
		{
			if (ReferenceEquals(arriving, target)) { arriving = null; return false; }
			// UNet's woven call differs here: on a host, where server and client are both active,
			// it runs the body at once, and it logs this error only when no client is active. In
			// this stub an active server always skips the body.
			if (NetworkServer.active) { Debug.LogError("Command function " + method + " called on server."); return true; }
			if (NetworkClient.active)
			{
				target.SendCommand(target.Call(MsgType.Command, typeof(CommandAttribute), method, args), method);
				return true;
			}
			return false;
		}

		NetworkWriter Call(short msgType, Type kind, string method, object[] args)
		{
			MethodInfo m = Method(GetType(), x => x.Name == method && x.GetParameters().Length == args.Length && x.IsDefined(kind));
			var writer = new NetworkWriter();
			writer.StartMessage(msgType);
			writer.WritePackedUInt32((uint)Hash(m));
			writer.Write(netId);
			ParameterInfo[] parameters = m.GetParameters();
			for (int i = 0; i < args.Length; i++) { writer.WriteValue(parameters[i].ParameterType, args[i]); }
			writer.FinishMessage();
			return writer;
		}

		static int Hash(MethodInfo m)
		{
			int hash = 23;
			foreach (char c in m.DeclaringType.FullName + ":" + m.Name) { hash = hash * 31 + c; }
			return hash;
		}

		void SendCommand(NetworkWriter writer, string method)
		{
			if (!isLocalPlayer && !hasAuthority) { Debug.LogWarning("Trying to send command for object without authority. " + method); return; }
			NetworkConnection conn = ClientScene.readyConnection;
			if (conn == null || !conn.isConnected) { Debug.LogError("Send command attempted with no client running [client=" + conn + "]."); return; }
			writer.FinishMessage();
			// Always channel 0. The channelId given to SendCommandInternal goes unused in this
			// stub, while UNet sends on that channel.
			conn.SendWriter(writer, 0);
		}

		protected static void RegisterCommandDelegate(Type invokeClass, int cmdHash, CmdDelegate func) { commands[cmdHash] = (invokeClass, func); }
		protected static void RegisterRpcDelegate(Type invokeClass, int cmdHash, CmdDelegate func) { rpcs[cmdHash] = (invokeClass, func); }

		// The writer holds a whole Command message (header, hash, netId, arguments) made by weaver output: it goes to the server.
		protected void SendCommandInternal(NetworkWriter writer, int channelId, string cmdName) { SendCommand(writer, cmdName); }

		// The writer holds a whole Rpc message made by weaver output: it goes to the clients that observe the object.
		protected void SendRPCInternal(NetworkWriter writer, int channelId, string rpcName)
		{
			if (!isServer) { Debug.LogWarning("ClientRpc call on un-spawned object " + name + " " + rpcName); return; }
			writer.FinishMessage();
			// The channelId argument goes unused in this stub; UNet sends the message on that
			// channel.
			NetworkServer.SendToObservers(identity, writer);
		}

		// A Command runs on the server only for the object's owner.
		internal static void OnCommandMessage(NetworkMessage msg)
		{
			int hash = (int)msg.reader.ReadPackedUInt32();
			NetworkInstanceId id = msg.reader.ReadNetworkId();
			NetworkIdentity target;
			if (!NetworkServer.objects.TryGetValue(id, out target) || target == null) { Debug.LogWarning("Instance not found when handling Command message [netId=" + id + "]"); return; }
			if (target.connectionToClient != msg.conn) { Debug.LogWarning("Command for object without authority [netId=" + id + "]"); return; }
			Invoke(commands, typeof(CommandAttribute), target, hash, msg.reader);
		}

		internal static void OnRpcMessage(NetworkMessage msg)
		{
			int hash = (int)msg.reader.ReadPackedUInt32();
			NetworkInstanceId id = msg.reader.ReadNetworkId();
			NetworkIdentity target;
			if (!ClientScene.objects.TryGetValue(id, out target) || target == null) { Debug.LogWarning("Did not find target for RPC message for " + id); return; }
			Invoke(rpcs, typeof(ClientRpcAttribute), target, hash, msg.reader);
		}

		// Weaver output registers its own receivers; a woven method is found by its hash among the object's behaviours.
		static void Invoke(Dictionary<int, (Type type, CmdDelegate call)> table, Type kind, NetworkIdentity target, int hash, NetworkReader reader)
		{
			(Type type, CmdDelegate call) invoker;
			if (table.TryGetValue(hash, out invoker))
			{
				var behaviour = (NetworkBehaviour)target.GetComponent(invoker.type);
				arriving = behaviour;
				try { invoker.call(behaviour, reader); }
				finally { arriving = null; }
				return;
			}
			foreach (NetworkBehaviour behaviour in target.GetComponents<NetworkBehaviour>())
			{
				MethodInfo method;
				if (!Networked(behaviour.GetType(), kind).TryGetValue(hash, out method)) { continue; }
				object[] args = method.GetParameters().Select(p => reader.ReadValue(p.ParameterType)).ToArray();
				arriving = behaviour;
				try { behaviour.Run(method, args); }
				finally { arriving = null; }
				return;
			}
			Debug.LogError("Found no receiver for incoming message [" + hash + "] on " + target.name);
		}

		static Dictionary<int, MethodInfo> Networked(Type type, Type kind)
		{
			Dictionary<int, MethodInfo> found;
			if (networked.TryGetValue((type, kind), out found)) { return found; }
			found = new Dictionary<int, MethodInfo>();
			for (Type t = type; t != null && t != typeof(NetworkBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.IsDefined(kind) || kind == typeof(ClientRpcAttribute) && m.IsDefined(typeof(TargetRpcAttribute))) { found[Hash(m)] = m; }
				}
			}
			return networked[(type, kind)] = found;
		}
	}
}
