// Stand-in for Unity's UNet high-level API (UnityEngine.Networking): NetworkIdentity (an object's network id, its roles on this
// side, its owner and the connections that observe it) and PlayerController. The server and each client are separate programs:
// the server's object and a client's copy of it share a netId; a copy comes from the prefab the client registered under the
// object's asset id, or, for a scene object, from the client's own scene at the same place.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace UnityEngine.Networking
{
	public sealed class NetworkIdentity : MonoBehaviour
	{
		public bool serverOnly;
		public bool localPlayerAuthority;
		// The prefab's id, which a spawned copy keeps (the editor sets it on a prefab); by default the prefab's name.
		public string assetId;
		[NonSerialized] internal string sceneId;
		[NonSerialized] internal NetworkInstanceId id;
		[NonSerialized] internal bool server, client, localPlayer, authority;
		[NonSerialized] internal short controllerId = -1;
		[NonSerialized] internal NetworkConnection owner;
		[NonSerialized] readonly List<NetworkConnection> observerList = new List<NetworkConnection>();

		public NetworkInstanceId netId { get { return id; } }
		public bool isServer { get { return server && NetworkServer.active; } }
		public bool isClient { get { return client && NetworkClient.active; } }
		public bool isLocalPlayer { get { return localPlayer; } }
		public bool hasAuthority { get { return authority; } }
		public short playerControllerId { get { return controllerId; } }
		public NetworkConnection connectionToClient { get { return owner; } }
		public NetworkConnection connectionToServer { get { return client ? ClientScene.readyConnection : null; } }
		public ReadOnlyCollection<NetworkConnection> observers { get { return observerList.AsReadOnly(); } }

		// UNet requires a NetworkIdentity beside every NetworkBehaviour: one is added where a script has none.
		internal static NetworkIdentity Of(GameObject go)
		{
			if (go == null) { return null; }
			NetworkIdentity identity = go.GetComponent<NetworkIdentity>();
			return identity != null || go.GetComponent<NetworkBehaviour>() == null ? identity : go.AddComponent<NetworkIdentity>();
		}

		internal string AssetId
		{
			get
			{
				// Falling back to the object's name without "(Clone)" happens only in this stub;
				// UNet's assetId is a NetworkHash128 the editor stores on the prefab, never a
				// name.
				if (!string.IsNullOrEmpty(assetId)) { return assetId; }
				string name = gameObject.name;
				while (name.EndsWith("(Clone)")) { name = name.Substring(0, name.Length - "(Clone)".Length); }
				return name.Trim();
			}
		}

		// A scene object's place: its scene and its path from the scene's root, the same in the server's and the client's copy of the scene.
		internal static string ScenePath(GameObject go)
		{
			var names = new List<string>();
			for (Transform t = go.transform; t != null; t = t.parent)
			{
				Transform parent = t.parent;
				IEnumerable<GameObject> siblings = parent != null ? parent.Children.Select(c => c.gameObject) : go.scene.GetRootGameObjects();
				names.Insert(0, t.name + "#" + siblings.Where(s => s.name == t.name).ToList().IndexOf(t.gameObject));
			}
			return go.scene.name + ":" + string.Join("/", names);
		}

		// The behaviours may choose who sees the object; otherwise every ready connection does. A connection shown the object gets
		// its spawn message, one no longer shown it is told to hide it.
		public void RebuildObservers(bool initialize)
		{
			var found = new HashSet<NetworkConnection>();
			bool custom = false;
			foreach (NetworkBehaviour b in GetComponents<NetworkBehaviour>()) { custom |= b.OnRebuildObservers(found, initialize); }
			if (!custom)
			{
				if (initialize) { foreach (NetworkConnection conn in NetworkServer.connections) { if (conn.isReady) { AddObserver(conn); } } }
				return;
			}
			if (owner != null && owner.isReady) { found.Add(owner); }
			foreach (NetworkConnection conn in observerList.ToArray()) { if (!found.Contains(conn)) { RemoveObserver(conn, true); } }
			foreach (NetworkConnection conn in found) { if (conn.isReady && !observerList.Contains(conn)) { Show(conn); } }
		}

		internal bool OnCheckObserver(NetworkConnection conn)
		{
			foreach (NetworkBehaviour b in GetComponents<NetworkBehaviour>()) { if (!b.OnCheckObserver(conn)) { return false; } }
			return true;
		}

		internal void AddObserver(NetworkConnection conn)
		{
			if (observerList.Contains(conn) || !OnCheckObserver(conn)) { return; }
			Show(conn);
		}

		void Show(NetworkConnection conn)
		{
			observerList.Add(conn);
			conn.visible.Add(this);
			var writer = new NetworkWriter();
			writer.StartMessage(sceneId != null ? MsgType.ObjectSpawnScene : MsgType.ObjectSpawn);
			writer.Write(netId);
			writer.Write(sceneId ?? AssetId);
			writer.Write(transform.position);
			writer.Write(transform.rotation);
			var state = new NetworkWriter();
			foreach (NetworkBehaviour b in GetComponents<NetworkBehaviour>()) { b.OnSerialize(state, true); }
			writer.WriteBytesFull(state.ToArray());
			writer.FinishMessage();
			conn.SendWriter(writer, 0);
		}

		internal void RemoveObserver(NetworkConnection conn, bool hide)
		{
			observerList.Remove(conn);
			conn.visible.Remove(this);
			if (!hide) { return; }
			var writer = new NetworkWriter();
			writer.StartMessage(MsgType.ObjectHide);
			writer.Write(netId);
			writer.FinishMessage();
			conn.SendWriter(writer, 0);
		}

		// Each frame on the server: the SyncVars changed since the last frame go to the observers.
		void LateUpdate()
		{
			if (!isServer) { return; }
			NetworkBehaviour[] behaviours = GetComponents<NetworkBehaviour>();
			if (!behaviours.Any(b => b.IsDirty())) { return; }
			var writer = new NetworkWriter();
			writer.StartMessage(MsgType.UpdateVars);
			writer.Write(netId);
			foreach (NetworkBehaviour b in behaviours) { b.OnSerialize(writer, false); }
			writer.FinishMessage();
			foreach (NetworkBehaviour b in behaviours) { b.ClearAllDirtyBits(); }
			NetworkServer.SendToObservers(this, writer);
		}

		internal void StartServer()
		{
			server = true;
			authority = !localPlayerAuthority;
			foreach (NetworkBehaviour b in GetComponents<NetworkBehaviour>()) { b.TakeSyncVarSnapshot(); }
			Each(b => b.OnStartServer());
		}

		internal void StartClient()
		{
			if (client) { return; }
			client = true;
			Each(b => b.OnStartClient());
			if (localPlayer) { StartLocalPlayer(); }
		}

		internal void SetLocalPlayer()
		{
			localPlayer = true;
			if (client) { StartLocalPlayer(); }
		}

		void StartLocalPlayer()
		{
			bool gained = !authority;
			authority = true;
			Each(b => b.OnStartLocalPlayer());
			if (gained) { Each(b => b.OnStartAuthority()); }
		}

		internal void Reset()
		{
			id = NetworkInstanceId.Zero;
			server = client = localPlayer = authority = false;
			owner = null;
			foreach (NetworkConnection conn in observerList) { conn.visible.Remove(this); }
			observerList.Clear();
		}

		// UNet catches what the network callbacks throw and logs it, so one failing script does not stop the others.
		internal void Each(Action<NetworkBehaviour> callback)
		{
			foreach (NetworkBehaviour b in GetComponents<NetworkBehaviour>())
			{
				try { callback(b); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		void OnDestroy()
		{
			if (server) { NetworkServer.Forget(this); }
			if (client) { ClientScene.Forget(this); }
		}
	}

	public class PlayerController
	{
		public short playerControllerId = -1;
		public NetworkIdentity unetView;
		public GameObject gameObject;
		public PlayerController() { }
		internal PlayerController(GameObject go, short id) { gameObject = go; playerControllerId = id; unetView = go.GetComponent<NetworkIdentity>(); }
		public bool IsValid { get { return playerControllerId != -1; } }
		public override string ToString() { return "ID=" + playerControllerId + " NetworkIdentity NetID=" + (unetView != null ? unetView.netId.ToString() : "null") + " Player=" + (gameObject != null ? gameObject.name : "null"); }
	}
}
