using RalneVia;
using RalneVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Utilities
{
	/// <summary>
	/// This spawns a prefab to the body
	/// </summary>
	public partial class SpawnPrefab : DJBehaviour
	{
		[SerializeField] private GameObject prefab;

		public GameObject Instance { get; private set; }

		protected override void Awake()
		{
			base.Awake();
			// Created in Awake, so Instance is set before other components' Start. The instance is
			// parented to this transform.
			Instance = Instantiate(prefab, transform);
		}
	}
}
