/*
 * Registered singleton that runs a one-shot removal: StartRemover shows a preview and waits, and
 * the next tap on a deck slot removes that slot's entity from the selected deck. It then reports
 * the slot's position to the callback. A tap in the selection list or a call to Cancel ends the
 * wait without changing anything.
 */
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Metagame;
using Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries;
using Assets.Scripts.Utilities;
using RalneVia;
using RalneVia.SingletonSystem;
using RalneVia.Utils;
using HeliumMetagame.Actions;
using UnityEngine;

namespace Assets.Scripts.UI.Metagame.EntitySelectionMenu
{
    public partial class EntityEntryRemover : DJBehaviour, Singleton
    {
        [SerializeField] private EntityDecks decks;
        [SerializeField] private EntitySelection selection;
        [SerializeField] private Transform swapPreviewParent;
        [SerializeField] private GameObject swapPreviewPrefab;
        [SerializeField] private GameObject display;
        /// <summary>
        /// True from StartRemover until the next Cancel or tapped slot.
        /// </summary>
        private bool swapping;
        private System.Action<int> onFinish;
        private EntitySelectionEntry swapPreview;

        protected override void Awake()
        {
            base.Awake();
            
            decks.OnTap += EntryTapped;
            selection.OnTap += e => Cancel();

            Singletons.Register(this);

            swapPreview = Instantiate(swapPreviewPrefab, swapPreviewParent)
                .GetComponent<EntitySelectionEntry>();
        }

        /// <summary>
        /// Only one removal may be pending at a time; swapData is shown in the preview card.
        /// </summary>
        public void StartRemover(System.Action<int> onFinishEvt, Entity swapData)
        {
            Assert(!swapping, "Already swapping!");
            swapping = true;
            onFinish = onFinishEvt;

            display.SetActive(true);
            swapPreview.gameObject.SetActive(true);
            swapPreview.Set(swapData);
        }

        /// <summary>
        /// Does nothing when no removal is pending, so the selection tap handler can call it at any
        /// time.
        /// </summary>
        public void Cancel()
        {
            if (!swapping)
                return;
            swapping = false;
            
            display.SetActive(false);
            swapPreview.gameObject.SetActive(false);
        }

        private void EntryTapped(int position, EntitySelectionEntry entry)
        {
            if (!swapping)
                return;
            
            // State is reset before the action runs, so further slot taps are ignored.
            Cancel();
            
            var deck = ClientPlayerLoader.Player.UserReadOnlyData.SelectedDeck.Value.Value;
            // Removes the tapped slot's entity at that position in the selected deck, then passes
            // the position to the callback given to StartRemover.
            var act = new RosterChangeAction("Remove", deck, entry.Data.ID, position);
            Singletons.Get<MetagameSystem>().ExecuteAction(act);
            
            onFinish.Fire(position);
        }

        private void OnDestroy()
        {
            Singletons.Remove<EntityEntryRemover>();
        }
    }
}
