// Stand-in for the Unity editor's event tools (UnityEditor.Events): what the inspector does when a call is set on an event,
// for the bootstrap, which builds the scenes and prefabs as the editor did.
using UnityEngine.Events;

namespace UnityEditor.Events
{
	public static class UnityEventTools
	{
		/// <summary>Adds a persistent call: the call's object (a UnityEngine.Object) and method, copied with the object that holds the event.</summary>
		public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call) { unityEvent.AddPersistent(call); }
	}
}
