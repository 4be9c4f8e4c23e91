/*
 * Ownership from the local side: Theirs is 0, Mine is 1.
 */
namespace Assets.Scripts.Battles.Teams
{
	public enum Ownership
	{
		Theirs,
		Mine
	}
}
