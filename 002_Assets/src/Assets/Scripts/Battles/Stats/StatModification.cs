/*
 * An additive change, as a fraction of the base value, summed by StatValue.
 */
namespace Assets.Scripts.Battles.Stats
{
	public class StatModification
	{
		public StatModification(float change)
		{
			Change = change;
		}

		public float Change
		{
			get;
			private set;
		}
	}
}
