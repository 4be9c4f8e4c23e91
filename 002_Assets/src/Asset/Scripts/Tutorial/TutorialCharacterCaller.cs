/*
 * Passes tutorial character settings set in the inspector (facing side, preset position, text
 * alignment, text content) to the TutorialCharacterManager singleton. Every public method returns
 * at once while this component is disabled, so turning it off silences all its calls. Showing the
 * character sets facing before placement and then shows the drone, and showing text sets the
 * content id before the orientation.
 */
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Tutorial;
using Assets.Scripts.Tutorial.Dude;
using Assets.Scripts.UI.Tooltip;
using RalneVia;
using UnityEngine;

namespace Asset.Scripts.Tutorial
{
    public class TutorialCharacterCaller : DJBehaviour
    {
        [SerializeField] private ScreenSide screenSide;
        [SerializeField] private TutorialCharacterPosition defaultPosition;
        [SerializeField] private TooltipAlignment textAlignment;
        [SerializeField] private ContentId textContent;
        
        /// <summary>
        /// Not assigned anywhere in this class; it must be filled in before any public method runs.
        /// </summary>
        [SingletonRef] private TutorialCharacterManager characterManager;

        public void ShowCharacter()
        {
            if (!enabled) return;
            characterManager.SetFacing(screenSide);
            characterManager.SetToConfiguredLocation(defaultPosition);
            characterManager.ShowDrone();
        }
        public void ShowCharacterAtPosition(Vector2 pos)
        {
            if (!enabled) return;
            characterManager.SetFacing(screenSide);
            characterManager.SetCharacterToPosition(pos);
            characterManager.ShowDrone();
        }

        public void ShowText()
        {
            if (!enabled) return;
            characterManager.UpdateTextContentId(textContent);
            characterManager.SetTextOrientation(textAlignment);
        }
        
        /// <summary>
        /// Same as ShowText() except that the content id comes from the caller; the alignment still
        /// comes from the serialized field.
        /// </summary>
        public void ShowText(ContentId content)
        {
            if (!enabled) return;
            characterManager.UpdateTextContentId(content);
            characterManager.SetTextOrientation(textAlignment);
        }

        public void HideText()
        {
            if (!enabled) return;
            characterManager.HideText();
        }

        public void HideDrone()
        {
            if (!enabled) return;
            characterManager.HideDrone();
        }

        /// <summary>
        /// Hides the drone first and the text second, the same calls HideDrone and HideText make
        /// one at a time.
        /// </summary>
        public void HideBoth()
        {
            if (!enabled) return;
            characterManager.HideDrone();
            characterManager.HideText();
        }
    }
}
