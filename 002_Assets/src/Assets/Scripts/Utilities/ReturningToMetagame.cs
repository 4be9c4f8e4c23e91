using UnityEngine;

namespace Assets.Scripts.Utilities
{
	/// <summary>
	/// This is used to tell a transition whether we are in a level, or are returning to a level
	/// from a history state
	/// </summary>
	public class ReturningToMetagame : RalneVia.DJBehaviour
	{
		[SerializeField] private EmptyEvent onReturning;
		//this will be fired the first time in a session that this runs
		// (since we are opening up the metagame from the battle)
		[SerializeField] private EmptyEvent onFirst;

		/// <summary>
		/// Static, so it lasts across scene loads for the whole session. Only the first Start in a
		/// session fires onFirst.
		/// </summary>
		private static bool opened = false;

		private void Start()
		{
			if (opened)
			{
				onReturning.Invoke();
			}
			else
			{
				onFirst.Invoke();
			}
			// Set after invoking, so the first instance gets onFirst and every later one gets
			// onReturning.
			opened = true;
		}
	}
}
