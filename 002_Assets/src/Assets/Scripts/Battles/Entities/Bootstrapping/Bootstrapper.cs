/*
 * Builds an entity by keying its parts on BootstrapId assets. Awake registers the root object,
 * runs every IBootstrappable on this GameObject, rebinds any Animator and then fires
 * OnBootstrapped. Parts are stored with Register and read with Get or TryGet. Depend lets a caller
 * wait for an ID that is not registered yet, and Register runs those waiting callbacks as soon as
 * the matching ID arrives. Each access checks the ID's platform against the running network role.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Battles.Entities.Bootstrapping.Data;
using Assets.Scripts.Utilities.ComponentFiltering;
using RalneVia;
using RalneVia.DJLogging;
using RalneVia.Utils;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Entities.Bootstrapping
{
	[ObjectBuildingTag]
	public class Bootstrapper : DJBehaviour
	{
		public readonly OneTimeEvent	OnBootstrapped = new OneTimeEvent();

		[SerializeField]
		private BootstrapId				rootId;

		private Dictionary<BootstrapId, GameObject>	idToInstance	= new Dictionary<BootstrapId, GameObject>();
		/// <summary>
		/// Holds callbacks waiting for an ID; entries stay in the list after they have run.
		/// </summary>
		private List<DependEntry>					idDepends		= new List<DependEntry>();

		private void CheckPlatform(string function, BootstrapId id)
		{
			// Only logs and never stops the call. On a host, where server and client are both
			// active, both client-only and server-only IDs log an error.
			if (id.Platform == BootstrapIdPlatform.Client && NetworkServer.active)
			{
				base.LogError(false, "Called % with a client-only BootstrapId (%) on a server.", function, id.name);
			}
			if (id.Platform == BootstrapIdPlatform.Server && NetworkClient.active)
			{
				base.LogError(false, "Called % with a server-only BootstrapId (%) on a client.", function, id.name);
			}
		}

		[ContextMenu("Run bootstrapper")]
		private void RunBootstrapper()
		{
			this.Awake();
		}

		public void Register(GameObject instance)
		{
			base.Assert(instance != null, "Tried to register a null instance.");

			var fillerComponent = instance.GetComponent<BootstrapFiller>();

			base.Assert(fillerComponent != null,
			            "Tried to register '%' without an ID but it doesn't have a BootstrapFiller component.",
			            instance.name);
			
			base.Assert(fillerComponent.Id != null,
			            "Tried to register '%' without an ID but its BootstrapFiller component didn't have an ID.",
			            instance.name);

			this.Register(fillerComponent.Id, instance);
		}

		public void Register(BootstrapId id, GameObject instance)
		{
			this.CheckPlatform("Register()", id);

			base.Assert(id != null && instance != null, "Tried to register a null ID and a null instance.");
			base.Assert(id != null, "Tried to register a null ID for instance: '%'", instance.name);
			base.Assert(instance != null, "Tried to register a null instance for ID: '%'", id.name);
			base.Assert(!this.idToInstance.ContainsKey(id), "Tried to register mutliple objects for MODEL key '%'.", id.name);
			// The map is filled before waiting callbacks run, so a callback may call Get for this
			// same ID.
			this.idToInstance[id] = instance;

			foreach (var depend in idDepends)
			{
				if (depend.Id == id)
				{
					// Callbacks run in the order Depend queued them.
					depend.Callback.Invoke(instance);
				}
			}
		}

		public GameObject TryGet(BootstrapId id)
		{
			this.CheckPlatform("TryGet()", id);

			// A missing ID leaves instance null, and TryGet returns that null.
			this.idToInstance.TryGetValue(id, out GameObject instance);

			return instance;
		}

		public GameObject Get(BootstrapId id)
		{
			this.CheckPlatform("Get()", id);

			bool found = this.idToInstance.TryGetValue(id, out var instance);
			base.Assert(found, "BootstrapId '%' was requested for '%' but it doesn't have one.", id.name,
			            this.gameObject.name);

			return instance;
		}

		public void Depend(BootstrapId id, Action<GameObject> callback)
		{
			base.Assert(id != null, "ID was null is Boostrapper.Depend()");
			
			this.CheckPlatform("Depend()", id);

			if (this.idToInstance.TryGetValue(id, out var instance))
			{
				// If the ID is already registered, the callback runs at once, inside this call,
				// and is not queued.
				callback(instance);
			}
			else
			{
				var depend = new DependEntry(id, callback);
				this.idDepends.Add(depend);
			}
		}

		protected override void Awake()
		{
			base.Awake();

			// The root goes in first so every bootstrappable can already Get rootId.
			this.Register(this.rootId, this.gameObject);

			var bootstrappables = this.GetComponents<IBootstrappable>();

			foreach (var bootstrappable in bootstrappables)
			{
				bootstrappable.Bootstrap(this);
			}

			var animator = this.gameObject.GetComponent<Animator>();
			if (animator != null)
			{
				// Runs after the bootstrappables so the Animator binds to the hierarchy as they
				// left it.
				animator.Rebind();
			}

			this.OnBootstrapped.Fire();
		}
	}
}
