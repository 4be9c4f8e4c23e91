/*
 * For entities whose origin team is not TeamOne, mirrors each listed bootstrapped visual
 * horizontally at Start. Visuals the bootstrapper cannot find are logged and skipped.
 */
namespace Assets.Scripts.Battles.Entities
{
	using Entities.Bootstrapping;
	using Entities.Bootstrapping.Data;
	using Towers;
	using Teams;
	using Utilities;
	using UnityEngine;
	using RalneVia;
	using RalneVia.Utils;

	public class FlipVisual : DJBehaviour
	{
#pragma warning disable 0649
		[SerializeField] private BootstrapId[] flippables;
		[RalneVia.ComponentRef] private Bootstrapper boot;
#pragma warning restore 0649

		private void Start()
		{
			TeamID teamID = GetComponent<TeamProxy>().Origin.TeamIdentifier;
			if( teamID == TeamID.TeamOne )
				return;

			foreach( BootstrapId flippable in flippables )
			{
				GameObject obj = boot.TryGet( flippable );
				if( obj == null )
				{
					LogWarning( "Couldn't find bootstrapped GameObject '%' on %", flippable.name, gameObject.GetHierarchyPath() );
					continue;
				}

				// This overwrites the whole local scale, so any other scale the visual was
				// authored with is lost.
				obj.transform.localScale = new Vector3( -1, 1, 1 );
			}
		}
	}
}
