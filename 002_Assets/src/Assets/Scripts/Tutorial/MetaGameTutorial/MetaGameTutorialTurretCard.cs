/*
 * Gates an entity selection card during the meta game tutorial. When the card is set to an entity,
 * it resolves the controller once. It then enables the card's buttons only for the configured
 * turret when that turret is not in the deck, and spawns a state listener under the button whose
 * click advances the tutorial; other cards get their buttons disabled. When the configured
 * unlocking stage is broadcast, every button on the card is re-enabled and drag handlers re-check
 * themselves.
 */
using UnityEngine;
using UnityEngine.UI;
using RalneVia;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries;
using Assets.Scripts.UI.DragDrop;
using RalneVia.SingletonSystem;

namespace Assets.Scripts.Tutorial.MetaGameTutorial
{
    public partial class MetaGameTutorialTurretCard : DJBehaviour
    {
        [SerializeField]
        private EntityId turretId;
        
        [SerializeField]
        private MetaGameTutorialId metaTutorialId;
        [SerializeField]
        private MetaGameTutorialId metaTutorialIdForUnlocking;
        [SerializeField]
        private GameObject turretUpgradeTutorialListenerObject;

        [ComponentRef]
        private EntityInDeckMarker inDeckMarker;

        [ComponentRef]
        private EntitySelectionEntry selectionEntry;
        [ComponentRef]
        private Button button;

        /// <summary>
        /// Guards the one-time spawn, so a card set repeatedly gets a single listener.
        /// </summary>
        private bool set;

        private MetaGameTutorialController metaGameTutorialController;

        /// <summary>
        /// Holds the latest entity, so the deferred dependency callback evaluates the most recent
        /// one rather than the first one passed in.
        /// </summary>
        private Entity cachedEntity;

        protected override void Awake()
        {
            base.Awake();
            // Each entity assignment drives OnSet.
            selectionEntry.OnSet.Event += OnSet;
        }

        /// <summary>
        /// Only an exact match with the unlocking id re-enables the buttons; later stages do not.
        /// </summary>
        private void CheckUnlock(MetaGameTutorialId id)
        {
            if (id == metaTutorialIdForUnlocking)
            {
                Button[] buttons = gameObject.GetComponentsInChildren<Button>();
                foreach (Button butt in buttons)
                {
                    butt.interactable = true;
                    DragHandler handler = butt.GetComponent<DragHandler>();
                    // The handler re-runs its checks after the button state changes.
                    if (handler != null)
                        handler.EvaluateCheckers();
                }
            }
        }
        private void OnDestroy()
        {
            if (metaGameTutorialController != null)
                metaGameTutorialController.OnTutorialStageSetId -= CheckUnlock;
        }

        private void DetermineInteractable(Entity obj)
        {
            // Leaves the buttons unchanged on a null entity, after the listener was spawned, or
            // once the tutorial is complete.
            if (obj == null || set || metaGameTutorialController.CompletedTutorials) return;

            if (obj.UnityID == turretId && !inDeckMarker.InDeck)
            {
                //just one instance per instance of the object
                set = true;
                // Parented to the button and zeroed locally so it sits on the button.
                GameObject instance = Instantiate(turretUpgradeTutorialListenerObject, Vector3.zero, Quaternion.identity, button.gameObject.transform);
                instance.transform.localPosition = Vector3.zero;
                MetaGameTutorialStateListener listener = instance.GetComponent<MetaGameTutorialStateListener>();

                // The listener's own stage check decides whether a click actually advances the
                // tutorial.
                button.onClick.AddListener(listener.AdvanceTutorial);

                Button[] buttons = gameObject.GetComponentsInChildren<Button>();
                foreach (Button butt in buttons)
                    butt.interactable = true;
            }
            else
            {
                Button[] buttons = gameObject.GetComponentsInChildren<Button>();
                foreach (Button butt in buttons)
                    butt.interactable = false;
            }
        }

        private void OnSet(Entity obj)
        {
            cachedEntity = obj;

            // The first call resolves the controller and subscribes to stage broadcasts; later
            // calls evaluate straight away.
            if (metaGameTutorialController == null)
            {
                Singletons.Depend<MetaGameTutorialController>(controller =>
                {
                    metaGameTutorialController = controller;
                    metaGameTutorialController.OnTutorialStageSetId += CheckUnlock;
                    DetermineInteractable(cachedEntity);
                });
            }
            else
                DetermineInteractable(cachedEntity);
        }
    }
}
