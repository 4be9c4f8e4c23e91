/*
 * Cancels client ability activations whose aim strays too far from a target direction, and shows a
 * localized message at this object's position when it does. It hooks the ability manager's
 * try-activate event only while enabled. In the editor it draws the target direction and both
 * angle limits as gizmos.
 */
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles.MessagePopUp;
using Assets.Scripts.Battles.Towers;
using Assets.Scripts.Utilities;
using RalneVia;
using RalneVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Tutorial
{
	public partial class AimEnforcement : DJBehaviour
	{
		[HideInInspector]
		public ContentId AimMessage;

		[HideInInspector]
		public float Angle;

		[HideInInspector]
		public Vector2 TargetVector;

		[ComponentRef]
		private AbilityManager ability;

		[SingletonRef]
		private WorldMessagePopUp message;

		private void OnTry(Vector2 direction, System.Action deny)
		{
			// Vector2.Angle gives the unsigned angle in degrees (0 to 180), so Angle is a
			// half-width on both sides; with Angle 30, an aim 45 degrees off target is denied and
			// one 20 degrees off is allowed.
			if (Vector2.Angle(TargetVector, direction) > Angle)
			{
				message.ShowMessage(AimMessage, transform.position);
				deny();
			}
		}

		private void OnEnable()
		{
			ability.OnClientTryActivate += OnTry;
		}

		private void OnDisable()
		{
			ability.OnClientTryActivate -= OnTry;
		}

		private void OnDrawGizmosSelected()
		{
			// Three 4-unit lines: the target direction, then the target vector rotated by Angle
			// and by -Angle, marking the edges of the allowed cone.
			Gizmos.DrawLine(transform.position,
				transform.position + transform.position.GetDirectionTo((Vector2)transform.position + TargetVector) * 4);

			Gizmos.DrawLine(transform.position,
				transform.position + transform.position.GetDirectionTo(
					(Vector2)transform.position + TargetVector.Rotate(Angle)) * 4);
			Gizmos.DrawLine(transform.position,
				transform.position + transform.position.GetDirectionTo(
					(Vector2)transform.position + TargetVector.Rotate(-Angle)) * 4);
		}
	}
}
