/*
 * Stands in for another StatLoader by forwarding every stat query to Origin. Origin has to be
 * assigned before any query, or these calls dereference null. The proxy holds no stats itself, so
 * Load throws. Awake is left empty and does not call the base Awake. Serialization writes only the
 * base class data.
 */
using System;
using Assets.Scripts.Battles.BattleData;

namespace Assets.Scripts.Battles.Stats
{
	public class StatLoaderProxy : StatLoader
	{
		public StatLoader Origin
		{
			get;
			set;
		}

		protected override void Awake()
		{
		}

		public override void Load(StatCollection baseCollection)
		{
			throw new NotSupportedException("A stat loader proxy is not loaded; it forwards to its origin.");
		}

		public override StatValue Get(Stat stat, bool silenceErrors = false)
		{
			return Origin.Get(stat, silenceErrors);
		}

		public override float GetValue(Stat stat)
		{
			return Origin.GetValue(stat);
		}


		public override void Depend(Stat stat, Action<StatValue> onLoad)
		{
			Origin.Depend(stat, onLoad);
		}

		public override StatValue DependDefaulted(Stat stat, float defaultValue)
		{
			return Origin.DependDefaulted(stat, defaultValue);
		}

		private void UNetVersion()
		{

		}

		/// <summary>
		/// Writes no state of its own; the result is whatever the base reported.
		/// </summary>
		override public bool OnSerialize(UnityEngine.Networking.NetworkWriter writer, bool forceAll)
		{
			bool retVal = false;
			retVal |= base.OnSerialize(writer, forceAll);
			return retVal;
		}

		override public void OnDeserialize(UnityEngine.Networking.NetworkReader reader, bool initialState)
		{
			base.OnDeserialize(reader, initialState);
		}
	}
}
