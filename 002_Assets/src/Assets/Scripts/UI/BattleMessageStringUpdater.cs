/*
 * Sets the localized message text from a list of content ids and shows or hides the sibling
 * tweener object. Showing also restarts its pop animation.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Utilities;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class BattleMessageStringUpdater : DJBehaviour
    {
        [SerializeField] private ContentId[] countdownContentIds;
        [ComponentRef] private LocalizedTextSetter messageTextObject;
        [ComponentRef] private BattleMessageTweener tweener;

        public void UpdateNumber(int num)
        {
            // num indexes the array directly and must lie in 0..Length-1; for example, 3 selects
            // the fourth id.
            messageTextObject.ContentId = countdownContentIds[num];
        }

        public void ToggleAnimator(bool show)
        {
            if (!show)
            {
                // Hiding only deactivates the object; any sequence started earlier is not stopped
                // here.
                tweener.gameObject.SetActive(false);
            }
            else
            {
                tweener.gameObject.SetActive(true);
                tweener.PlayAnimation();
            }
        }
    }
}
