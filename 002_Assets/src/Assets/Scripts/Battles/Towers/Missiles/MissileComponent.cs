/*
 * Base missile part; its public Start lets MissileDrawer reset the part before each simulation.
 */
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Towers.Missiles
{
	public class MissileComponent : DJNetworkBehaviour
	{
		[OptionalRef]
		protected MissileDrawer Drawer;

		public virtual void Start()
		{
		}
	}
}
