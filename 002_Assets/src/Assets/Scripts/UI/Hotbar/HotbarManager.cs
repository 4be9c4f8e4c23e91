/*
 * Keeps the on-screen hotbar in step with the local player's hand: once a LocalPlayer is
 * available, its hand manager's OnNewHand and OnCycle events drive this class. A new hand destroys
 * all previous entry containers and builds one container with a HotbarEntry inside for each
 * in-hand entity, keyed by entity id in EntryMap. A cycle re-keys one existing entry to the
 * incoming entity instead of rebuilding. One preview entry, created in Awake and reused, shows the
 * next entity. The public methods look entries up in EntryMap to show, hide, rebuild or animate
 * them, and the ones taking ids mostly skip ids that have no entry.
 */
using System.Collections.Generic;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Battles.Entities.EntityHands;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.UI.Hotbar;
using UnityEngine;
using System.Linq;
using RalneVia;
using RalneVia.SingletonSystem;
using RalneVia.Utils;
using UnityEngine.UI;
using Assets.Scripts.Battles;
using Assets.Scripts.Loading;
using Assets.Scripts.Utilities.Extensions;

namespace Assets.Scripts.UI.Hotbar
{
    public partial class HotbarManager : DJBehaviour, Singleton
    {
        /// <summary>
        /// Holds exactly the entries currently on the bar, keyed by entity id; OnNewHand rebuilds
        /// it from scratch and OnCycle swaps one key, so a stale id finds nothing here.
        /// </summary>
        public Dictionary<EntityId, HotbarEntry> EntryMap = new Dictionary<EntityId, HotbarEntry>();

        /// <summary>
        /// Raised at the end of OnNewHand with the full hand list, including entries whose InHand
        /// is false and which got no hotbar entry.
        /// </summary>
        public event System.Action<List<HandEntry>> OnNewHandSetup; 
        
        /// <summary>
        /// Every shown hand entry gets its own instance of this container with the entry prefab
        /// inside it, so destroying the container removes both.
        /// </summary>
        [SerializeField] private GameObject hotbarEntryContainerPrefab;
        [SerializeField] private GameObject hotbarEntryPrefab;
        /// <summary>
        /// Hidden when a new hand has no next entity, shown otherwise.
        /// </summary>
        [SerializeField] private GameObject nextEntityRoot;
        /// <summary>
        /// Parent of the reused preview entry, and the spot cycled entries start from before they
        /// tween into place.
        /// </summary>
        [SerializeField] private GameObject nextEntityContainer;

        /// <summary>
        /// Created once in Awake; OnNewHand and OnCycle only call Set on it and never recreate it.
        /// </summary>
        private HotbarEntry nextEntityEntry;
        /// <summary>
        /// Hierarchy path captured in Awake so the error in OnNewHand can still name this object
        /// after it has been destroyed.
        /// </summary>
        private string debugNameCache;
        
        private void OnPlayerLoaded(LocalPlayer player)
        {
            // These subscriptions are added once per LocalPlayer and are not removed anywhere in
            // this class.
            var handManager = player.GetComponent<EntityHandManager>();
            handManager.OnNewHand += OnNewHand;
            handManager.OnCycle += OnCycle;
        }

        /// <summary>
        /// Shows only entries whose id is listed and hides every other one; Contains is a linear
        /// scan, so the cost is entries times listed ids. UnlimitHand undoes this.
        /// </summary>
        public void LimitHand(EntityId[] entities)
        {
            foreach (var kvp in EntryMap)
            {
                kvp.Value.gameObject.SetActive(entities.Contains(kvp.Key));
            }
        }

        public void SetCardActiveState(EntityId id, bool active)
        {
            HotbarEntry entry = null;
            EntryMap.TryGetValue(id, out entry);

            if (entry == null)
            {
                return;
            }
            
            entry.gameObject.SetActive(active);
        }

        /// <summary>
        /// Ids with no entry are skipped rather than stopping the loop.
        /// </summary>
        public void SetCardsActiveState(EntityId[] ids, bool active)
        {
            foreach (var id in ids)
            {
                var entry = TryGentEntry(id);

                if (entry == null)
                {
                    continue;
                }

                entry.gameObject.SetActive(active);
            }
        }
        
        /// <summary>
        /// Toggles the entry's parent, which for hand entries is the container made in OnNewHand,
        /// so the container and everything in it change together.
        /// </summary>
        public void SetCardParentActiveState(EntityId id, bool active)
        {
            HotbarEntry entry = null;
            EntryMap.TryGetValue(id, out entry);

            if (entry == null)
            {
                return;
            }

            var parentGo = entry.gameObject.transform.parent.gameObject;
            parentGo.SetActive(active);
        }

        public void ForceRebuildAll()
        {
            foreach (var kvp in EntryMap)
            {
                var rect = kvp.Value.gameObject.GetComponent<RectTransform>();
                ForceUICorrection(rect);
            }
        }
        
        public void ForceRebuild(EntityId id)
        {
            HotbarEntry entry = null;
            EntryMap.TryGetValue(id, out entry);

            if (entry == null)
            {
                return;
            }

            var rect = entry.gameObject.GetComponent<RectTransform>();
            ForceUICorrection(rect);
        }

        /// <summary>
        /// Writes anchorMax twice and ends at (1,1); the zero assignment first means the property
        /// really changes even when it already was (1,1). A missing RectTransform is simply
        /// skipped.
        /// </summary>
        private void ForceUICorrection(RectTransform rect)
        {
            if (rect == null)
            {
                return;
            }

            rect.anchorMax = Vector2.zero;
            rect.anchorMax = Vector2.one;
        }

        /// <summary>
        /// Returns null for an unknown id; every caller checks for that.
        /// </summary>
        private HotbarEntry TryGentEntry(EntityId id)
        {
            HotbarEntry entry = null;
            EntryMap.TryGetValue(id, out entry);

            return entry;
        }
        
        public void AnimateCardIn(EntityId id, float animationDelay)
        {
            var entry = TryGentEntry(id);
            
            if (entry == null)
            {
                return;
            }

            StartCoroutine(entry.AnimateIn(animationDelay));
        }

        /// <summary>
        /// Staggers entries by delayIncrement, counting only ids that have an entry: ids [a,
        /// missing, b] with 0.1 start a at 0 and b at 0.1.
        /// </summary>
        public void AnimateCardsIn(EntityId[] ids, float delayIncrement)
        {
            float initialDelay = 0.0f;
            
            foreach (var id in ids)
            {
                var entry = TryGentEntry(id);

                if (entry == null)
                {
                    continue;
                }

                StartCoroutine(entry.AnimateIn(initialDelay));
                
                initialDelay += delayIncrement;
            }            
        }
        
        public void AnimateCardOut(EntityId id, float animationDelay)
        {
            var entry = TryGentEntry(id);
            
            if (entry == null)
            {
                return;
            }

            StartCoroutine(entry.AnimateOut(animationDelay));
        }

        public void AnimateCardsOut(EntityId[] ids, float delayIncrement)
        {
            float initialDelay = 0.0f;
            
            foreach (var id in ids)
            {
                var entry = TryGentEntry(id);

                if (entry == null)
                {
                    continue;
                }
                
                StartCoroutine(entry.AnimateOut(initialDelay));
                
                initialDelay += delayIncrement;
            }  
        }

        public void UnlimitHand()
        {
            foreach (var kvp in EntryMap)
            {
                kvp.Value.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Unlike the other id-based methods this looks up with VGet and uses the entry straight
        /// away, with no null check of its own.
        /// </summary>
        public void UnsuccessfulPlacement(EntityId id)
        {
            HotbarEntry entry = EntryMap.VGet(id);

            entry.SlideBackToBar(false);
        }

        /// <summary>
        /// Reuses the outgoing entity's entry for the incoming one, so the entry keeps its
        /// container and its place in the bar.
        /// </summary>
        private void OnCycle(Entity oldEntity, Entity newEntity, Entity nextEntity)
        {
            HotbarEntry replaceEntry = EntryMap.VGet(oldEntity.UnityID);

            replaceEntry.Set(newEntity, true);

            // Removing before adding keeps the key set matching the entries; if newEntity's id
            // were already another key, Dictionary.Add would throw.
            EntryMap.Remove(oldEntity.UnityID);
            EntryMap.Add(newEntity.UnityID, replaceEntry);

            nextEntityEntry.Set(nextEntity, false);
            
            replaceEntry.Reset();
            // Parenting with worldPositionStays false puts the entry at the preview container's
            // local origin; parenting back with true keeps that world position, so it sits where
            // the preview is before Tween runs.
            replaceEntry.transform.SetParent(nextEntityContainer.transform, false);
            replaceEntry.transform.SetParent(replaceEntry.Container.transform, true);
            
            replaceEntry.Tween(new Vector2(0f, 0f), new Vector2(0f, 0f));
        }

        private void OnNewHand(List<HandEntry> handEntries, Entity nextEntity, bool doCycling)
        {
            // Unity's overloaded == makes this true once the component is destroyed; the cached
            // path names the object in that case.
            if (this == null || this.transform == null)
            {
                Debug.LogError("SOMETHING IS VERY BAD. I am " + debugNameCache + " and I am null for some reason");
                // BAD!
                return;   
            }
            
            // Destroying each container also destroys the entry inside it, since entries are
            // instantiated as its children.
            foreach (var kvp in EntryMap)
            {
                var oldEntryContainer = kvp.Value.Container;
                Destroy(oldEntryContainer);
            }
            
            EntryMap.Clear();

            float initialDelay = 0.0f;
            
            foreach (var handEntry in handEntries)
            {
                // Entities not in hand get no entry and do not advance the animation delay.
                if (!handEntry.InHand)
                {
                    continue;
                }

                var currentEntity = handEntry.Entity;

                var entryContainer = Instantiate(hotbarEntryContainerPrefab, this.transform);
                var entry = Instantiate(hotbarEntryPrefab, entryContainer.transform);
                var entryComponent = entry.GetComponent<HotbarEntry>();
                
                entryComponent.Set(currentEntity, doCycling:doCycling);
                entryComponent.Container = entryContainer;
                
                EntityId unityId = currentEntity.UnityID;

                // A second hand entry with the same UnityID would make Dictionary.Add throw.
                EntryMap.Add(unityId, entryComponent);

                StartCoroutine(entryComponent.AnimateIn(initialDelay));
                
                // Stagger of 0.05 s per shown entry: the first three start at 0, 0.05 and 0.10 s.
                initialDelay += 0.05f;
            }

            if (nextEntity == null)
            {
                nextEntityRoot.SetActive(false);
            }
            else
            {
                nextEntityRoot.SetActive(true);
                nextEntityEntry.Set(nextEntity, false);  
            }
            
            OnNewHandSetup.Fire(handEntries);
            
        }

        /// <summary>
        /// Registers the singleton, hands OnPlayerLoaded to Singletons.Depend for the LocalPlayer,
        /// and builds the preview entry under nextEntityContainer.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            Singletons.Register(this);
            
            Singletons.Depend<LocalPlayer>(OnPlayerLoaded);

            nextEntityEntry = Instantiate(hotbarEntryPrefab, nextEntityContainer.transform).GetComponent<HotbarEntry>();
            debugNameCache = gameObject.GetHierarchyPath();
        }

        private void OnDestroy()
        {
            // While the app is closing the singleton is left registered rather than removed.
            if (App.Closing)
            {
                return;
            }
            
            Singletons.Remove<HotbarManager>();
        }
    }
}
