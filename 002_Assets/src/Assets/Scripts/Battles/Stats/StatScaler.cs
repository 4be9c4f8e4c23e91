/*
 * Base for turning an integer level into a float stat value.
 */
namespace Assets.Scripts.Battles.Stats
{
	public abstract class StatScaler 
	{
		public abstract float Evaluate(int level);
	}
}
