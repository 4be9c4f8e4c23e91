/*
 * Passes tutorial steps to the HotbarManager singleton: restricting the hand to given entity ids,
 * animating cards in and out, and switching cards or their parents active or inactive. Every
 * method does nothing while this component is disabled. Every method that changes the limit or an
 * active state, except UnlimitHand, then calls ForceRebuildAll so the hotbar layout picks up the
 * change.
 */
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.UI.Hotbar;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Tutorial
{
	public class HandLimiter : DJBehaviour
	{
		[SerializeField]
		private EntityId[] entities;

		public void LimitHand()
		{
			if (enabled)
			{
				// Rebuilding after the limit is applied means the layout is computed from the
				// restricted hand.
				Singletons.Get<HotbarManager>().LimitHand(entities);
				Singletons.Get<HotbarManager>().ForceRebuildAll();
			}
		}

		public void UnlimitHand()
		{
			if (enabled)
				Singletons.Get<HotbarManager>().UnlimitHand();
		}

		/// <summary>
		/// A delay of 0 starts the card-in animation without waiting.
		/// </summary>
		public void AnimateHandInImmediate(EntityId id)
		{
			if (enabled)
				Singletons.Get<HotbarManager>().AnimateCardIn(id, 0f);
		}

		public void AnimateHandIn(EntityId id, float delay)
		{
			if (enabled)
				Singletons.Get<HotbarManager>().AnimateCardIn(id, delay);
		}

		public void HideCardAnimation(EntityId id, float delay)
		{
			if (enabled)
				Singletons.Get<HotbarManager>().AnimateCardOut(id, delay);
		}

		public void HideCardAnimationImmediate(EntityId id)
		{
			if (enabled)
				Singletons.Get<HotbarManager>().AnimateCardOut(id, 0f);
		}

		/// <summary>
		/// Makes the same AnimateCardIn call as AnimateHandIn.
		/// </summary>
		public void ShowCardAnimation(EntityId id, float delay)
		{
			if (enabled)
				Singletons.Get<HotbarManager>().AnimateCardIn(id, delay);
		}

		public void CardActiveState(EntityId id, bool active)
		{
			if (enabled)
			{
				Singletons.Get<HotbarManager>().SetCardActiveState(id, active);
				Singletons.Get<HotbarManager>().ForceRebuildAll();
			}
		}

		public void CardsActiveState(EntityId[] ids, bool active)
		{
			if (enabled)
			{
				Singletons.Get<HotbarManager>().SetCardsActiveState(ids, active);
				Singletons.Get<HotbarManager>().ForceRebuildAll();
			}
		}


		public void CardParentMakeActive(EntityId id)
		{
			if (enabled)
			{
				Singletons.Get<HotbarManager>().SetCardParentActiveState(id, true);
				Singletons.Get<HotbarManager>().ForceRebuildAll();
			}
		}

		public void CardParentMakeInactive(EntityId id)
		{
			if (enabled)
			{
				Singletons.Get<HotbarManager>().SetCardParentActiveState(id, false);
				Singletons.Get<HotbarManager>().ForceRebuildAll();
			}
		}
	}
}
