/*
 * Exposes the inspector-assigned skeleton renderer and colouring of one hologram visual, so
 * HologramScannerSync can override its materials during a scan and tint it once the scan flips.
 */
using Assets.External.Spine.DJExtensions;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Entities.Bootstrapping;
using Assets.Scripts.Battles.Entities.Bootstrapping.Data;
using RalneVia;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers.HologramBuild
{
	public class HologramScanner : DJBehaviour 
	{
		[SerializeField]
		private SkeletonRenderer render;
		public SkeletonRenderer Render { get { return render; } }
		[SerializeField]
		private SpineColouring colouring;
		public SpineColouring Colouring { get { return colouring; } }
	}
}
