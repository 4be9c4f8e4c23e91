/*
 * Tags a GameObject with a BootstrapId so Bootstrapper.Register(GameObject) can find the key to
 * store it under.
 */
using Assets.Scripts.Battles.Entities.Bootstrapping.Data;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Entities.Bootstrapping
{
	public class BootstrapFiller : DJBehaviour
	{
		[SerializeField]
		private BootstrapId id;

		public BootstrapId Id
		{
			get { return id; }
		}
	}
}
