using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Settings
{
    /* This class is to be used as a base class for handling any UI elements that switch
     * between settable game settings.
     * eg: 
     *  - language settings 
     *  - temperature setting
     *  - distance settings
     *  etc. 
     */
	public class RotateSettings : DJBehaviour
	{
		[SingletonRef] private GameConfiguration gameConfig = null;
		[SerializeField] private Setting setting = null;
		public Setting Setting { get { return setting; } }

		public void Next()
		{
			var current = gameConfig.GetConfiguration(setting);
			var optionIndex = setting.optionLookup(current);
			// Wraps to the first option: with 3 options, index 2 becomes 0. A current choice not
			// in Options gives -1, which also lands on 0.
			optionIndex = (optionIndex + 1) % setting.Options.Length;
			gameConfig.SetConfiguration(setting, setting.Options[optionIndex]);
		}
	}
}
