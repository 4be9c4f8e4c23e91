/*
 * Builds entity cards from a prefab and connects each one to dragging, scrolling and deck marking
 * according to the flags set on this component. Every card made by a deployer shares its scale,
 * drag proxy settings and snap role.
 */
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.UI.DragDrop;
using Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries;
using RalneVia;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Metagame.EntitySelectionMenu
{
    public partial class EntityCardDeployer : DJBehaviour
    {
        [Space(20)]
        [SerializeField]
        private bool dragProxying;
        [Tooltip("If the user starts dragging away from 'Target Direction', the dragging will be instead sent to the parent scroll rect. This allows the user to still scroll on draggable objects.")]
        [SerializeField]
        private float dragProxyDot;
        [SerializeField]
        private Vector2 dragProxyDirection;
        
        [Space(20), Tooltip("If true, this card will indicate when its entity is in the player's current deck, and prevent them from dragging it.")]
        [SerializeField]
        private bool blockWhileInDeck;
        [Tooltip("If true, other entity cards could snap to this one.")]
        [SerializeField]
        private bool snapTarget;

        [Space(20)]
        [SerializeField]
        private Assets.Scripts.UI.DragDrop.DragView dragView;
        [SerializeField]
        private CollectionScrollHandler scrollHandler;
        
        [Space(20)]
        [SerializeField]
        private float localScale = 1;
        [SerializeField]
        private GameObject prefab;

        /// <summary>
        /// entity may be null: the card is then created empty and filled later through Set, which
        /// is how EntityDecks makes its slots.
        /// </summary>
        public EntitySelectionEntry Deploy(Entity entity, Transform parent)
        {
            var instance = Instantiate(prefab, parent);
            instance.transform.localScale = new Vector3(localScale, localScale, localScale);

            if (dragView != null)
            {
                // snapTarget tells the drag view whether other cards may be dropped onto this one.
                dragView.RegisterItem(instance, snapTarget);
            }

            //Initialize dragging settings
            var handler = instance.GetComponent<DragHandler>();
            // Cards without a DragHandler skip the proxy settings.
            if (handler != null)
            {
                handler.ProxyEnabled = dragProxying;
                handler.ProxyDot = dragProxyDot;
                handler.TargetDirection = dragProxyDirection;
            }
            
            //Allow blocking cards currently in deck
            if (blockWhileInDeck)
            {
                // With blockWhileInDeck set, the prefab must carry an EntityInDeckMarker, because
                // the GetComponent result is used without a check.
                instance.GetComponent<EntityInDeckMarker>().enabled = true;
            }

            //Prevent long press when scrolling.
            if (scrollHandler != null)
            {
                // Each card adds its own handler to the scroll event, so any scroll ends the long
                // press on every card this deployer has made.
                scrollHandler.OnScrollEvent += x => instance.GetComponent<LongPressHandler>().EndLongPress();
            }
                

            //Tell the view what data to inject into it
            var selectionEntry = instance.GetComponent<EntitySelectionEntry>();
            if (entity != null)
            {
                selectionEntry.Set(entity);
            }

            return selectionEntry;
        }
    }
}
