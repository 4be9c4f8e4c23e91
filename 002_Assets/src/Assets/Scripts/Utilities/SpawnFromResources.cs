using RalneVia;
using RalneVia.Utils;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Utilities
{
	/// <summary>
	/// This spawns a resources prefab at a specific time, which is also available for other uses
	/// </summary>
	public class SpawnFromResources : DJBehaviour
	{
		[SerializeField] private string resourcesPath;
		[SerializeField] private bool any, client, server;

		protected override void Awake()
		{
			base.Awake();

			// The prefab spawns during Awake, so it exists before scene objects run Start.
			if (any || (client && NetworkClient.active) || (server && NetworkServer.active))
			{
				Assert(!resourcesPath.IsNullOrEmpty(), "Resources path was empty on %", gameObject.GetHierarchyPath());
				// The path is relative to a Resources folder, without a file extension.
				GameObject prefab = Resources.Load<GameObject>(resourcesPath);
				Assert(prefab != null, "Prefab was null for path % on %", resourcesPath, gameObject.GetHierarchyPath());
				Instantiate(prefab);
			}
		}
	}
}
