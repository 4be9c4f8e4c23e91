/*
 * Adds an AimEnforcement component at runtime to the object exposed by this object's IGameObject
 * component, then fills it from the values set in the inspector.
 */
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Utilities.Evaluators;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Tutorial
{
	public partial class AddAimEnforcementComponent : DJBehaviour
	{
		[SerializeField]
		private ContentId aimErrorMessage;

		[SerializeField]
		private float angle;

		[SerializeField]
		private Transform targetPosition;

		public void AddComponent()
		{
			GameObject go = GetComponent<IGameObject>().GameObject;
			AimEnforcement forcement = go.AddComponent<AimEnforcement>();

			// World-space direction from that object to targetPosition; assigning it to a Vector2
			// drops z, and AimEnforcement compares only its direction, not its length.
			forcement.TargetVector = targetPosition.transform.position - go.transform.position;
			forcement.Angle = angle;
			forcement.AimMessage = aimErrorMessage;
		}
	}
}
