/*
 * Supplies the object for a bootstrap slot: either a preassigned override moved under the given
 * parent, or a fresh prefab instance. In the editor the slot names itself after its prefab.
 */
using Assets.Scripts.Battles.Entities.Bootstrapping.Data;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Entities.Bootstrapping
{
	public partial class BootstrapSlot : DJBehaviour
	{
		[SerializeField]
		private GameObject prefab;

		public GameObject Prefab
		{
			get { return this.prefab; }
		}

		public GameObject InstanceOverride
		{
			private get;
			set;
		}

		public GameObject GetInstance(Transform parent)
		{
			if (this.InstanceOverride != null)
			{
				// Passing false keeps the override's local transform, so it sits relative to the
				// new parent as it did before.
				this.InstanceOverride.transform.SetParent(parent,false);
				return this.InstanceOverride;
			}

			return GameObject.Instantiate<GameObject>(this.prefab, parent,false);
		}

		protected override void OnValidate()
		{
			base.OnValidate();

			if (this.prefab != null)
			{
				var targetName = this.prefab.name + "-[B]";
				if (this.gameObject.name != targetName)
				{
					this.gameObject.name = targetName;
				}
			}
		}
	}
}
