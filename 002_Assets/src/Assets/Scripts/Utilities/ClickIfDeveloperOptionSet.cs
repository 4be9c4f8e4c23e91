/*
 * After one frame, presses this object's Button if the configured developer option is on.
 */
using System.Collections;
using Assets.Scripts.Developer;
using RalneVia;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Utilities
{
	public class ClickIfDeveloperOptionSet : DJBehaviour
	{
		[SerializeField]
		private DeveloperOption obj;

		private IEnumerator Start()
		{
			// Waits one frame, so that components whose Start runs this frame are set up before
			// the click handlers fire.
			yield return null;
			if (obj.Value)
			{
				GetComponent<Button>().onClick.Invoke();
			}
		}
	}
}
