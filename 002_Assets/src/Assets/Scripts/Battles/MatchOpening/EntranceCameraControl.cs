/*
 * Gives the entrance sequence access to the camera singleton: its Animator, an orthographic size
 * set to the map's entrance zoom, and the EntranceZoom finish call. Each member returns null or
 * does nothing while no CameraManager is set.
 */
using UnityEngine;
using RalneVia;
using Assets.Scripts.Battles.CameraComponents;

namespace Assets.Scripts.Battles.MatchOpening
{
	public class EntranceCameraControl : DJBehaviour
	{
		[SingletonRef]
		private MapData mapData;
		[SingletonRef]
		private CameraManager cameraManager;

		public Animator CameraAnimator
		{
			get
			{
				if (cameraManager == null)
					return null;

				return cameraManager.GetComponent<Animator>();
			}
		}

		public void ZoomOut()
		{
			if (cameraManager == null)
				return;

			cameraManager.Camera.orthographicSize = mapData.EntranceZoomLevel;
		}

		public void Finish()
		{
			if (cameraManager == null)
				return;

			cameraManager.gameObject.GetComponent<EntranceZoom>().Finish();
		}
	}
}
