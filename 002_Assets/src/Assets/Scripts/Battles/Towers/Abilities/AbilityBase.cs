/*
 * Base class for tower abilities. While enabled, it is subscribed to its AbilityManager's
 * activation event and runs OnAbilityActivate, which is empty here for subclasses to override.
 * Subscribing in OnEnable and unsubscribing in OnDisable keeps disabled abilities from reacting.
 * It adds no synced state, so serialization defers to the base class.
 */
using Assets.Scripts.Utilities.ComponentFiltering;
using RalneVia;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers.Abilities
{
	[AbilityTag]
	public class AbilityBase : DJNetworkBehaviour
	{
		[ComponentRef]
		protected AbilityManager manager;

		protected virtual void OnAbilityActivate()
		{

		}

		private void OnEnable()
		{
			manager.OnAbilityActivate += OnAbilityActivate;
		}

		private void OnDisable()
		{
			manager.OnAbilityActivate -= OnAbilityActivate;
		}

		private void UNetVersion()
		{
		}

		override public bool OnSerialize(NetworkWriter writer, bool forceAll)
		{
			bool retVal = false;
			retVal |= base.OnSerialize(writer, forceAll);
			return retVal;
		}

		override public void OnDeserialize(NetworkReader reader, bool initialState)
		{
			base.OnDeserialize(reader, initialState);
		}
	}
}
