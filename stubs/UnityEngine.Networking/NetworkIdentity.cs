// Stand-in for Unity's UNet high-level API (UnityEngine.Networking): NetworkIdentity (an object's network id, roles and observers)
// and PlayerController. Server and clients share one process, so one object serves both roles, as in UNet's host mode.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace UnityEngine.Networking
{
	public sealed class NetworkIdentity : MonoBehaviour
	{
		public bool serverOnly;
		public bool localPlayerAuthority;
		[NonSerialized] internal NetworkInstanceId id;
		[NonSerialized] internal bool server, client, localPlayer, authority, visible = true;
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

		// The behaviours may choose who sees the object; otherwise every ready connection does. The local client is told when its view changes.
		public void RebuildObservers(bool initialize)
		{
			var found = new HashSet<NetworkConnection>();
			bool custom = false;
			foreach (NetworkBehaviour b in GetComponents<NetworkBehaviour>()) { custom |= b.OnRebuildObservers(found, initialize); }
			if (!custom)
			{
				if (!initialize) { return; }
				foreach (NetworkConnection conn in NetworkServer.connections) { if (conn.isReady && OnCheckObserver(conn)) { found.Add(conn); } }
			}
			if (owner != null && owner.isReady) { found.Add(owner); }
			observerList.Clear();
			observerList.AddRange(found);
			NetworkConnection local = NetworkServer.localConnection;
			if (local != null && local.isReady && visible != found.Contains(local)) { SetLocalVisibility(!visible); }
		}

		internal bool OnCheckObserver(NetworkConnection conn)
		{
			foreach (NetworkBehaviour b in GetComponents<NetworkBehaviour>()) { if (!b.OnCheckObserver(conn)) { return false; } }
			return true;
		}

		internal void AddObserver(NetworkConnection conn)
		{
			if (observerList.Contains(conn) || !OnCheckObserver(conn)) { return; }
			observerList.Add(conn);
			if (conn == NetworkServer.localConnection && !visible) { SetLocalVisibility(true); }
		}
		internal void RemoveObserver(NetworkConnection conn) { observerList.Remove(conn); }

		void SetLocalVisibility(bool vis)
		{
			visible = vis;
			Each(b => b.OnSetLocalVisibility(vis));
		}

		internal void StartServer()
		{
			server = true;
			authority = !localPlayerAuthority;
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
			visible = true;
			owner = null;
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

		void OnDestroy() { NetworkServer.Forget(this); }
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
