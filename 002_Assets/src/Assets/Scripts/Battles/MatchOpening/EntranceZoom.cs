using UnityEngine;
using UnityEngine.Networking;
using RalneVia;
using Assets.Scripts.Battles.CameraComponents;

namespace Assets.Scripts.Battles.MatchOpening
{
	/// <summary>
	/// Sets the camera to the entrance zoom level for the match entrance and back to the normal zoom level when finished.
	/// </summary>
	public class EntranceZoom : DJBehaviour
	{
		private CameraManager cameraManager;
		private MapData mapData;

		[ComponentRef]
		private Animator animator;

		protected override void Awake()
		{
			base.Awake();

			if (NetworkClient.active)
			{
				// Only a running client sets the zoom, and Finish restores it only then too.
				Singletons.Depend<MapData>(t =>
				{
					// The callback may fire after this component was destroyed; Unity's null check
					// catches that.
					if (this == null)
						return;

					mapData = t;
					cameraManager = Singletons.Get<CameraManager>();
					cameraManager.CameraZoom.ZoomTarget = mapData.EntranceZoomLevel;
				});
			}
		}

		public void Finish()
		{
			if (NetworkClient.active)
			{
				cameraManager.CameraZoom.ZoomTarget = mapData.NormalZoomLevel;
			}

			// Always runs, on server and client.
			animator.enabled = false;
		}
	}
}
