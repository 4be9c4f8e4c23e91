/*
 * Turns the chosen Euler axes by a set amount whenever the camera flip event reports true,
 * listening only while enabled.
 */
using Assets.Scripts.Battles.CameraComponents.Flipping;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Utilities
{
	public class RotateWithCameraFlip : DJBehaviour
	{
		[SerializeField] private bool x;
		[SerializeField] private bool y;
		[SerializeField] private bool z;

		[SerializeField] private float amount = 180;

		void OnFlipSet(bool flip)
		{
			// A false event leaves the rotation as is; two true events add 360 at the default.
			if (flip)
			{
				var rot = this.transform.eulerAngles;
				if (x) rot.x += amount;
				if (y) rot.y += amount;
				if (z) rot.z += amount;
				this.transform.eulerAngles = rot;
			}
		}

		void OnEnable()
		{
			CameraFlipSetting.OnFlipSet.Event += OnFlipSet;
		}
		void OnDisable()
		{
			CameraFlipSetting.OnFlipSet.Event -= OnFlipSet;
		}
	}
}
