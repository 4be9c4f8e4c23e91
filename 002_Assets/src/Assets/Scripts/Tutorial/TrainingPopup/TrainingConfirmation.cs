/*
 * Queues a training confirmation modal through PopupManager and, if the player accepts, raises the
 * serialized onAccept event. The popup manager arrives through Singletons.Depend in Awake, and the
 * modal is configured only when the queue passes over its GameObject.
 */
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.Utilities;
using RalneVia;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Tutorial.TrainingPopup
{
	public class TrainingConfirmation: DJBehaviour
	{
		[SerializeField]
		private PopupID InformationModalId;

		[SerializeField]
		private EmptyEvent onAccept;

		private PopupManager popupManager;

		protected override void Awake()
		{
			base.Awake();
			Singletons.Depend<PopupManager>(manager => popupManager = manager);
		}

		public void ShowModal()
		{
			popupManager.QueuePopup(InformationModalId, delegate(GameObject modal)
			{
				// Looks on the modal's root object only, not on its children.
				InformationModalConfigurer componentInChildren = modal.GetComponent<InformationModalConfigurer>();

				// Accept is at index 0 and decline at index 1; Configure receives them in that
				// order.
				UnityAction[] actions =
				{
					AcceptTraining,
					DeclineTraining
				};

				componentInChildren.Configure(InformationModalConfigurer.InformationModalType.TRAINING_CONFIRMATION, actions);
			});
		}


		private void DeclineTraining()
		{
		}

		private void AcceptTraining()
		{
			onAccept.Invoke();
		}
	}
}
