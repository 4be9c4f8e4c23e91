/*
 * Three tutorial helpers for the meta-game hand. The first hides the hand while its object is
 * enabled, provided tutorials are not completed, the upgrade minimum is passed and the hand was
 * visible; on disable it shows the hand again, but only if it did the hiding. The other two force
 * the hand hidden or ask the tutorial controller to rebroadcast.
 */
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Tutorial.MetaGameTutorial
{
	public class MetaGameConditionalHideUpgradeWindow : DJBehaviour
	{
		[SingletonRef]
		private MetaGameHand metaGameHand;

		[SingletonRef]
		private MetaGameTutorialController metaController;

		/// <summary>
		/// Records that this component hid the hand, so disabling never shows a hand that something
		/// else hid.
		/// </summary>
		private bool handWasShown;

		private void OnEnable()
		{
			// If the controller reference is still null, the check moves into a Singletons.Depend
			// callback that stores the controller and then runs the check.
			if (metaController == null)
			{
				Singletons.Depend<MetaGameTutorialController>(controller =>
				{
					metaController = controller;
					CheckAndHide();
				});
			}
			else
			{
				CheckAndHide();
			}
		}

		private void OnDisable()
		{
			if (metaController == null)
			{
				Singletons.Depend<MetaGameTutorialController>(controller =>
				{
					metaController = controller;
					CheckAndShow();
				});
			}
			else
			{
				CheckAndShow();
			}
		}

		private void CheckAndHide()
		{
			if (metaController.CompletedTutorials == false
			    && metaController.PassedMinimumForCardUpgradeFunctionality
			    && metaGameHand.WasVisible())
			{
				handWasShown = true;
				metaGameHand.HideHand();
			}
		}

		private void CheckAndShow()
		{
			if (metaController.CompletedTutorials == false
			    && handWasShown)
			{
				// Cleared before showing, so a second disable cannot show the hand again.
				handWasShown = false;
				metaGameHand.ShowHand();
			}
		}
	}

	public class MetaGameForceHideHand : DJBehaviour
	{
		[SingletonRef]
		private MetaGameHand metaGameHand;

		public void ForceHide()
		{
			// Does nothing when the hand singleton is missing or inactive in the hierarchy.
			if (metaGameHand != null && metaGameHand.gameObject.activeInHierarchy)
			{
				metaGameHand.HideHand();
			}
		}

		public void ForceHideImmediate()
		{
			if (metaGameHand != null && metaGameHand.gameObject.activeInHierarchy)
			{
				metaGameHand.HideImmediate();
			}
		}
	}

	public class MetaGameForceReBroadcast : DJBehaviour
	{
		[SingletonRef]
		private MetaGameTutorialController metaController;

		public void ForceRebroadcast()
		{
			metaController.ForceRebroadcast();
		}
	}
}
