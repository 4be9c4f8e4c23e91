/*
 * Popup wrapper that, after the base setup, hands its selection entry to the popup's
 * EntitySelectionEntryObject component, so the popup can show that card's entity.
 */
using Assets.Scripts.UI.Popup;
using UnityEngine;

namespace Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries
{
    public class SpawnUpgradeInfo : ShowPopupWrapper
    {
        public EntitySelectionEntry entity;

        protected override void Setup(GameObject popup)
        {
            base.Setup(popup);

            WindowComponents.EntitySelectionEntryObject obj = popup.GetComponent<WindowComponents.EntitySelectionEntryObject>();
            obj.Entity = entity;
        }
    }
}
