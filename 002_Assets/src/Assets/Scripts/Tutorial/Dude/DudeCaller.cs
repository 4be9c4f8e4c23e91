/*
 * Passes show and hide requests to the DudeManager singleton, using its own serialized side,
 * positions and text; it does nothing while this component is disabled.
 */
using Assets.External.Localization.Scripts.Localization.Data;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Tutorial.Dude
{
	public class DudeCaller : DJBehaviour
	{
		[SerializeField]
		private ScreenSide screenSide;

		[SerializeField]
		private Position dudePosition;

		[SerializeField]
		private Position bubblePosition = Position.Middle;

		[SerializeField]
		private ContentId textContent;

		[SingletonRef]
		private DudeManager manager;

		public void ShowDude()
		{
			if (enabled)
				manager.Show(screenSide, textContent, dudePosition, bubblePosition);
		}

		public void HideDude()
		{
			if (enabled)
				manager.Hide();
		}
	}
}
