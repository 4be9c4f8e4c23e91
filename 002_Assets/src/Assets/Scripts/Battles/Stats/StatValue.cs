/*
 * Computes one stat's current value from a base and a list of fractional modifications, optionally
 * chained to a parent value. A root value applies its own modifications to its own base. A
 * follower applies its modifications to the parent's current Value. An override applies the
 * modifications of itself and every ancestor to its own base. Each recompute fires OnChange, and
 * children subscribed to that event recompute in turn. A fake value skips all of this and is set
 * directly by SetClientValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalneVia.Utils;

namespace Assets.Scripts.Battles.Stats
{
	public class StatValue
	{
		private readonly StatValue parent;
		private readonly List<StatModification> modifications;
		private readonly Stat stat;
		private readonly bool overriding;
		private readonly float overridingValue;
		private readonly bool fake;
		/// <summary>
		/// Set by Destroy; afterwards every public mutator and each recompute throws.
		/// </summary>
		private bool destroyed;

		/// <summary>
		/// Fake value: it starts at 0 and changes only through SetClientValue.
		/// </summary>
		public StatValue(Stat stat)
		{
			this.stat = stat;
			fake = true;
		}

		public StatValue(Stat stat, float originalValue)
		{
			this.stat = stat;

			Value = originalValue;

			overridingValue = originalValue;

			modifications = new List<StatModification>();
		}

		/// <summary>
		/// Follower: it has no base of its own, so its Value is the parent's Value scaled by local
		/// modifications, recomputed whenever the parent fires OnChange.
		/// </summary>
		public StatValue(StatValue parent)
		{
			this.parent = parent;

			stat = parent.stat;

			// Since we don't have a default value, our original value is just an empty mod set
			modifications = new List<StatModification>();
			CalculateValue();

			// Make sure we keep our default value updated with our parent
			parent.OnChange += CalculateValueCallback;
		}

		/// <summary>
		/// The chained constructor first subscribes and computes a follower value, then this
		/// switches to override mode and recomputes. Example: override 10, parent modifications
		/// totalling 0.2 and own 0.1 give 10 + 10 × 0.3 = 13.
		/// </summary>
		public StatValue(StatValue parent, float overridingValue) : this(parent)
		{
			stat = parent.stat;

			// This replaces the parent's default value
			// All modifications come after this
			this.overridingValue = overridingValue;
			overriding = true;
			CalculateValue();
		}

		public float Value
		{
			get; private set;
		}

		/// <summary>
		/// Rounds half up for non-negative values: 2.5 becomes 3 and 2.4 becomes 2. For -2.5 the
		/// cast truncates -2.0 to -2.
		/// </summary>
		public int IntValue => (int)(Value + 0.5f);

		public bool Defaulted
		{
			get; private set;
		}

		public event Action<float> OnChange;
		public event Action<StatModification, float> OnModify;

		public void SetClientValue(float value, bool defaulted = false)
		{
			CheckDestroyed();
			if (!fake)
			{
				throw new Exception("This is only allowed on fake stat values!");
			}

			Value = value;
			Defaulted = defaulted;

			OnChange.Fire(value);
		}

		public void AddModification(StatModification modification)
		{
			CheckDestroyed();
			modifications.Add(modification);
			// The old value is captured before the recompute so OnModify reports the real change.
			// Example: base 10 with no modifications, then adding 0.5, gives 15 and a delta of 5.
			float mod = Value;
			CalculateValue();
			OnModify.Fire(modification, Value - mod);
		}

		public void RemoveModification(StatModification modification)
		{
			CheckDestroyed();
			// Removing a modification that is not in the list changes nothing. Only OnChange fires
			// here; OnModify does not.
			modifications.Remove(modification);
			CalculateValue();
		}

		public void ReplaceModification(StatModification oldMod, StatModification newMod)
		{
			CheckDestroyed();
			float mod = Value;
			modifications.Remove(oldMod);
			modifications.Add(newMod);
			CalculateValue();
			OnModify.Fire(newMod, Value - mod);
		}

		private float CalculateMod()
		{
			return modifications.Sum(m => m.Change);
		}

		/// <summary>
		/// Goes up the hierarchy and sums all mods
		/// </summary>
		private float SumModHierarchy()
		{
			float mod = 0;
			for (var s = this; s != null; s = s.parent)
			{
				mod += s.CalculateMod();
			}
			return mod;
		}

		private void CalculateValueCallback(float f)
		{
			CalculateValue();
		}

		private void CalculateValue()
		{
			CheckDestroyed();
			if (overriding)
			{
				var total = SumModHierarchy();

				// Ignores the parent's Value, so ancestor bases have no effect, while every
				// ancestor's modifications are summed in.
				Value = overridingValue + (overridingValue * total);
			}
			else
			{
				float mod = CalculateMod();
				// A root value has no parent and uses its stored base. Example: a parent Value of
				// 20 with local modifications of 0.5 gives 30.
				float oValue = parent?.Value ?? overridingValue;

				Value = oValue + (oValue * mod);
			}

			OnChange.Fire(Value);
		}

		/// <summary>
		/// Clears only OnChange, so children stop being updated, while OnModify subscribers stay
		/// attached. A second call throws.
		/// </summary>
		public void Destroy()
		{
			CheckDestroyed();
			OnChange = null;
			if(parent != null)
			{
				parent.OnChange -= CalculateValueCallback;
			}
			destroyed = true;
		}

		private void CheckDestroyed()
		{
			if(destroyed)
			{
				throw new Exception("Stat has been destroyed! Don't touch it!");
			}
		}
	}
}
