/*
 * Drives the floating card shown while an entity card is dragged in the selection menu, and turns
 * a finished drop into deck changes. Awake builds one proxy card with a shadow behind it and
 * subscribes to the drag view's begin and end callbacks. OnBeginDrag copies the origin entry's
 * data into the proxy and lifts it. OnEndDrag settles the proxy onto the drop target, then checks
 * the client deck to see which side holds deck cards. It builds Remove and Add roster actions for
 * the selected deck and sends them in one call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Metagame;
using Assets.Scripts.UI.DragDrop;
using Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries;
using Assets.Scripts.Utilities;
using DG.Tweening;
using RalneVia;
using RalneVia.SingletonSystem;
using HeliumMetagame.Actions;
using HeliumMetagame.DataModels;
using UnityEngine;
using UnityEngine.EventSystems;
using MetagameSystem = Assets.Scripts.Metagame.MetagameSystem;

namespace Assets.Scripts.UI.Metagame.EntitySelectionMenu.Dragging
{
    public partial class EntityDragView : DJBehaviour
    {
        [ComponentRef]
        private DragView view;
        /// <summary>
        /// Supplies ClientDeck, whose keys are compared with entity IDs to tell deck cards from
        /// library cards.
        /// </summary>
        [SingletonRef]
        private PlayerEntityDecks decks;
        [SerializeField]
        private Transform shadow;

        [SerializeField]
        private GameObject cardPrefab;

        /// <summary>
        /// Distance the shadow slides right and down during a drag: 50 moves it to local (50, -50).
        /// </summary>
        [SerializeField]
        private float shadowDistance = 50;

        /// <summary>
        /// Proxy card that follows the pointer; it is created once and refilled from the origin
        /// entry at each drag start.
        /// </summary>
        private EntitySelectionEntry card;

        protected override void Awake()
        {
            base.Awake();

            // Instantiated without keeping world position, with anchors stretched so the proxy
            // fills this object's rect.
            var obj = Instantiate(cardPrefab, transform, false);
            obj.name = cardPrefab.name;
            card = obj.GetComponent<EntitySelectionEntry>();

            var rect = obj.GetComponent<RectTransform>();
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.anchoredPosition = Vector2.zero;

            // The shadow becomes the proxy's first child, so it is drawn behind the card and moves
            // with it.
            shadow.SetParent(obj.transform, false);
            shadow.transform.SetAsFirstSibling();

            view.OnBeginDrag.Add(OnBeginDrag);

            view.OnEndDrag.Add(OnEndDrag);
        }

        /// <summary>
        /// targetObj is the object the drop landed on; when it is null the proxy is left as it is
        /// and nothing changes.
        /// </summary>
        private void OnEndDrag(GameObject targetObj)
        {
            if (targetObj == null)
                return;

            // The target is hidden while the proxy shrinks to the target's scale and shown again
            // when that tween completes, so the proxy appears to settle into it.
            targetObj.GetComponent<CanvasGroup>().alpha = 0;
            
            card.transform
                .DOScale(targetObj.transform.localScale, view.HideAnimationTime)
                .SetEase(Ease.OutBack, 3)
                .OnComplete(() => { targetObj.GetComponent<CanvasGroup>().alpha = 1; });

            shadow
                .DOLocalMove(new Vector3(0, 0), view.HideAnimationTime)
                .SetEase(Ease.OutBack, 3);
            
            //The view we're dragging over
            var target = targetObj.GetComponent<EntitySelectionEntry>();

            //The entry the drag started from
            var dragging = view.Origin.GetComponent<EntitySelectionEntry>();

            // A drop on an object without an entry still plays the settle animation but changes no
            // deck data.
            if (target == null)
                return;

            //Swapping with us, ignore
            var dragEntity = dragging.Data;
            var targEntity = target.Data;
            // An empty slot has null Data, so the ?. stops the comparison from throwing; dropping
            // a card on its own entity changes nothing.
            if (targEntity?.ID == dragEntity.ID)
                return;

            var actions = new List<RosterChangeAction>();

            var dragDeckContains = decks.ClientDeck.Any(e => e.Key == dragEntity.ID);
            // An empty slot counts as in the deck, so a library card dropped on it takes the third
            // branch, where only the Add is kept.
            var targDeckContains = targEntity == null || decks.ClientDeck.Any(e => e.Key == targEntity.ID);
            
            
            // A drop from one deck slot to another swaps the cards: dragging A from slot 2 onto B
            // in slot 5 gives Remove B@5, Remove A@2, Add B@2, Add A@5, with both removals listed
            // before the adds that reuse those positions.
            if (dragDeckContains && targDeckContains)
            {
                Remove(actions, targEntity, target.Position);
                Remove(actions, dragEntity, dragging.Position);
                Add(actions, targEntity, dragging.Position);
                Add(actions, dragEntity, target.Position);
            }
            else if (dragDeckContains)
            {
                // A deck card dropped on a library card: the library entity takes the dragged
                // card's slot.
                Remove(actions, dragEntity, dragging.Position);
                Add(actions, targEntity, dragging.Position);
            }
            else if (targDeckContains)
            {
                // A library card dropped on a deck slot replaces whatever that slot held.
                Remove(actions, targEntity, target.Position);
                Add(actions, dragEntity, target.Position);
            }
            else
            {
                throw new InvalidOperationException($"Something weird is going on! Dragging {dragEntity} to {targEntity}");
            }

            
            // All changes go out in a single ExecuteAction call, in list order.
            Singletons.Get<MetagameSystem>().ExecuteAction(actions.ToArray());
        }

        /// <summary>
        /// Adds nothing when entity is null, so an empty slot drops out of the list; the deck is
        /// the player's currently selected deck, read on each call.
        /// </summary>
        private void Add(List<RosterChangeAction> actions, Entity entity, int deckPosition)
        {
            var deck = ClientPlayerLoader.Player.UserReadOnlyData.SelectedDeck.Value.Value;
            
            if(entity != null)
                actions.Add(new RosterChangeAction("Add", deck, entity.ID, deckPosition));
        }
        
        /// <summary>
        /// Mirrors Add but queues a Remove action.
        /// </summary>
        private void Remove(List<RosterChangeAction> actions, Entity entity, int deckPosition)
        {
            var deck = ClientPlayerLoader.Player.UserReadOnlyData.SelectedDeck.Value.Value;
            
            if(entity != null)
                actions.Add(new RosterChangeAction("Remove", deck, entity.ID, deckPosition));
        }

        /// <summary>
        /// target is the entry where the drag began; its long press is ended so it does not trigger
        /// during the drag.
        /// </summary>
        private void OnBeginDrag(GameObject target)
        {
            target.GetComponent<LongPressHandler>().EndLongPress();

            var entry = target.GetComponent<EntitySelectionEntry>();

            card.Set(entry.Data);

            // The proxy starts at the origin's scale and grows to 1 over 0.25 s while the shadow
            // slides out to its offset; OnEndDrag reverses both.
            card.transform.localScale = target.transform.localScale;
            card.transform
                .DOScale(1, 0.25f)
                .SetEase(Ease.OutBack, 3);

            shadow
                .DOLocalMove(new Vector3(shadowDistance, -shadowDistance), 0.25f)
                .SetEase(Ease.OutBack, 3);
        }
    }
}
