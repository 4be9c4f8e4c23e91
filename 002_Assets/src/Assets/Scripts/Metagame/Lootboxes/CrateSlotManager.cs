/*
 * Keeps the lootbox crate slots. In Awake it links each slot back to itself, and it reports which
 * slot is currently Running, so that starting a new unlock can be routed through CrossUnlock.
 */
using System;
using Assets.Scripts.Metagame.Crates;
using Assets.Scripts.Utilities;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Popup;
using HeliumMetagame.Actions;
using RalneVia;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Metagame.Lootboxes
{
    public class CrateSlotManager : DJBehaviour
    {
        /* Inspector Fields */
        [SerializeField] private CrateSlot[] slots;
      
        /* References */
        [SingletonRef] private PopupManager popup;

        /* Functions */
        public CrateSlot GetCurrentRunning()
        {
            // Returns the first Running slot in array order, or null if there is none.
            foreach (var slot in slots)
            {
                if (slot.State == CrateSlotState.Running)
                    return slot;
            }
            return null;
        }

        public void CrossUnlock(CrateSlot currentlyRunning, CrateSlot wantingToStartCrate)
        {
            //confirmation modal has already been called
            if (currentlyRunning.UnlockEarly())
            {
                wantingToStartCrate.StartUnlocking();
            }
        }


        /* Unity Functions */

        protected override void Awake()
        {
            base.Awake();

            foreach (var slot in slots)
            {
                slot.SlotManager = this;
            }
        }
    }
}
