/*
 * Opens the upgrade popup for one selection entry, switching to a separate castle popup when the
 * entry's unity id equals the configured castle id. ShowPopup does nothing unless the entry, its
 * data and its player data all exist. It then fires OnShowUpgrade before any popup is queued. Both
 * paths hand the same entry to the popup's EntitySelectionEntryObject: the castle path through the
 * queue callback, the other path through the Setup override that the base wrapper receives.
 */
using System;
using RalneVia;
using RalneVia.Utils;
using Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries.WindowComponents;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.Battles.Entities;
using UnityEngine;
using Assets.Scripts.Metagame;
using Assets.Scripts.Battles;
using Assets.Scripts.Utilities;

namespace Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries
{
    public class SpawnUpgradeWindow : ShowPopupWrapper
    {
        [SerializeField] private EntitySelectionEntry entity;
        [SerializeField] private PopupID castleUpgradePopup;
        [SerializeField] private EntityId castleId;
        public static event Action<EntitySelectionEntry> OnShowUpgrade;

        protected override void Setup(GameObject popup)
        {
            EntitySelectionEntryObject spawnUpgradeWindow = popup.GetComponent<EntitySelectionEntryObject>();
            spawnUpgradeWindow.Entity = this.entity;
        }
        public override void ShowPopup()
        {
           if (entity == null || entity.Data == null || entity.Data.PlayerData == null) {
               return;
           }
            OnShowUpgrade.Fire(entity);
            // Castle entries bypass base.ShowPopup and queue castleUpgradePopup directly through
            // the PopupManager.
            if(entity.Data.UnityID == castleId) {
                Singletons.Depend<PopupManager>((PopupManager manager)=> {
                    manager.QueuePopup(castleUpgradePopup, (popup)=> {
                        EntitySelectionEntryObject spawnUpgradeWindow = popup.GetComponent<EntitySelectionEntryObject>();
                        spawnUpgradeWindow.Entity = this.entity;});
                });
                
            
            }
            else
            base.ShowPopup();
        }
    }
}
