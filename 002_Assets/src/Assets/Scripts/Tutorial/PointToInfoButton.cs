/*
 * Schedules pointer actions on the shared TimerUtility after a delay. The timer reference arrives
 * through Singletons.Depend in Awake, so Show and Hide need it to be delivered before they are
 * called.
 */
#region Usings

using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Tutorial.Pointer;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.Utilities;
using RalneVia;
using UnityEngine;

#endregion

namespace Assets.Scripts.Tutorial
{

	public class PointToInfoButton : DJBehaviour
	{
		[SerializeField]
		private EntityId entityId;

		private TimerUtility timer;

		public void Show(float delay)
		{
			timer.SetTimer(delay, () =>
			{
				if (enabled) { }
			});
		}
		public void Hide(float delay)
		{
			timer.SetTimer(delay, () =>
			{
				// The enabled check runs when the timer fires, not when it is set, so disabling
				// the component during the delay stops the hide.
				if (enabled)
				{
					Singletons.Get<PointerManager>().HidePointer();
				}
			});
		}
		
		protected override void Awake()
		{
			base.Awake();
			Singletons.Depend<TimerUtility>(t => timer = t);
		}

	}
}
