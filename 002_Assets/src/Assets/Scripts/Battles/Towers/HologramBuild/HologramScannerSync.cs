/*
 * Runs the networked hologram scan effect over every HologramScanner found under the object once
 * its visual bootstrap resolves. StartScanner swaps each renderer's atlas materials for
 * per-texture copies of the hologram material. LateUpdate then feeds the scanner bar's screen
 * height into those copies each frame, FlipScan tints the scanners, and EndScan removes the
 * overrides. The flipped state is a SyncVar, so clients that start later reapply the tint.
 */
using Assets.External.Spine.DJExtensions;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Entities.Bootstrapping;
using Assets.Scripts.Battles.Entities.Bootstrapping.Data;
using RalneVia;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers.HologramBuild
{
	public class HologramScannerSync : DJNetworkBehaviour
	{
		// Hologram
		[SerializeField]
		private Material hologramMaterial;
		[SerializeField]
		private Color overridColor = Color.white;

		[SerializeField]
		private BootstrapId visualId;

		[ComponentRef]
		private Bootstrapper boot;

		private const string OverlayRatioKey = "_OverlayRatio";
		private List<Material> scanMaterials;
		private HologramScanner[] scanners;
		private int nameId;
		private Transform scannerBar;
		private Camera cam;
		[SyncVar]
		private bool flipped = false;

		protected override void Awake()
		{
			base.Awake();
			nameId = Shader.PropertyToID(OverlayRatioKey);
			scanMaterials = new List<Material>();
			cam = Camera.main;
			// scanners stays unset until the visual dependency resolves; StartScanner, FlipScan
			// and EndScan iterate it, so they rely on this callback having run.
			boot.Depend(visualId, (obj) => { scanners = GetComponentsInChildren<HologramScanner>(); });
		}
		private bool doScan = false;
		
		public void StartScanner(Transform newScannerBar)
		{
			// Copies from an earlier scan are dropped from the list so LateUpdate only drives the
			// current ones.
			scanMaterials.Clear();
			scannerBar = newScannerBar;
			doScan = true;
			foreach (var scanner in scanners)
			{
				foreach (var atlas in scanner.Render.skeletonDataAsset.atlasAssets)
				{
					foreach (var imageMat in atlas.materials)
					{
						var scanMaterial = new Material(hologramMaterial)
						{
							name = imageMat.name + " - Scanning",
							mainTexture = imageMat.mainTexture
						};
						// Keyed by the original atlas material, so the renderer draws the copy,
						// which keeps that atlas texture, in its place.
						scanner.Render.CustomMaterialOverride[imageMat] = scanMaterial;
						scanMaterials.Add(scanMaterial);
					}
				}
			}
		}

		public override void OnStartClient()
		{
			// A client joining after the flip receives flipped as true and reapplies the tint
			// here.
			if (flipped)
				FlipScan();
		}

		public void FlipScan()
		{
			flipped = true;
			foreach(var scanner in scanners)
			{
				scanner.Colouring.color = overridColor;
			}
		}

		public void EndScan()
		{
			foreach (var scanner in scanners)
			{
				scanner.Render.CustomMaterialOverride.Clear();
			}
			doScan = false;
		}

		private void LateUpdate()
		{
			if (!doScan)
				return;
			var xPos = (Vector2)scannerBar.transform.position;
			// Viewport y runs from 0 at the bottom of the camera view to 1 at the top, so a bar
			// halfway up writes 0.5 to _OverlayRatio.
			var yPos = cam.WorldToViewportPoint(xPos).y;

			foreach (var scanMat in scanMaterials)
			{
				scanMat.SetFloat(nameId, yPos);
			}
		}
	}
}
