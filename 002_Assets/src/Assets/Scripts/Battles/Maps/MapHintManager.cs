using System;
using System.Collections.Generic;
using Assets.Scripts.Battles.Entities.Tagging;
using Assets.Scripts.Battles.Teams;
using RalneVia;
using RalneVia.SingletonSystem;
using UnityEngine;

namespace Assets.Scripts.Battles.Maps
{
    /// <summary>
    /// Manages map hints, mapping them to their weightings at certain positions
    /// after checking what tags the AI wants to spawn with.
    /// </summary>
    public class MapHintManager : DJBehaviour, Singleton
    {
        /// <summary>
        /// Filled in Awake from the direct children of lanternSpotsParent, in hierarchy order.
        /// </summary>
        public List<Transform> LanternSpots { get; private set; }

        [SerializeField]
        private Transform lanternSpotsParent;

        /// <summary>
        /// Unique identification for map hints
        /// </summary>
        private int currentHint;

        /// <summary>
        /// The hints included in this match
        /// </summary>
        private List<MapHint> mapHints = new List<MapHint>();

        /// <summary>
        /// Registers a hint with this collection. Assigns it then a unique ID. Caches
        /// tag and weigth information at the time of the call.
        /// </summary>
        /// <param name="entry">The map hint to register</param>
        /// <returns>The unique ID of the map hint</returns>
        public int RegisterMapHint(MapHint entry)
        {
            // Get the ID
            int newID = currentHint;
            
            // Make another ID next
            ++currentHint;

            // Assign it to the hint;
            entry.Id = newID;

            // Put the hint in
            mapHints.Add(entry);

            // Give the ID so they can remove it later
            return newID;
        }

        /// <summary>
        /// Removes the hint matching the provided ID from this collection. Does nothing if none match.
        /// </summary>
        /// <param name="id">The map hint ID</param>
        public void RemoveMapHint(int id)
        {
            // Scans the whole list. If several hints share the id, the last match is removed and
            // the others stay.
            MapHint toRemove = null;
            foreach (var mapHint in mapHints)
            {
                if (mapHint.Id == id)
                {
                    toRemove = mapHint;
                }
            }

            if (toRemove != null)
            {
                mapHints.Remove(toRemove);
            }
        }

        /// <summary>
        /// Given a current point, evaluates whether there is any map hint regions
        /// containing that point. If there is one, determines what modifier to use.
        /// If there are multiple regions, multiplies the modifiers.
        /// </summary>
        /// <param name="myTeam">The team whose AI is requesting the evaluation (so we can check if there are enemies)</param>
        /// <param name="currentWeight">The weight which should be modified</param>
        /// <param name="position">The position this weight relates to.</param>
        /// <param name="tags">The tags this weight relates to</param>
        /// <returns>The value 'currentWeight' with an applied weight (or none)</returns>
        public float GetModifiedWeightForPosition(TeamID myTeam, float currentWeight, Vector2 position, EntityTags tags)
        {
            // Go through all the map hints
            foreach (MapHint mapHint in this.mapHints)
            {
                // If our position is 'close enough' within their bounds
                if (mapHint.Region.Bounds.Contains(position))
                {
                    // And the given tags contain any of the tags we care about
                    if (mapHint.MatchingTags.Length > 0 && tags.HasAny(mapHint.MatchingTags))
                    {
                        // A hint applies only if it has at least one matching tag and none of its
                        // exclusion tags. A hint with an empty MatchingTags array never applies.
                        // E.g. weight 10 inside a Good and a Bad hint gives 10 * 1.05 * 0.9 =
                        // 9.45.
                        if (mapHint.ExclusionTags.Length == 0 || !tags.HasAny(mapHint.ExclusionTags))
                        {
                            // Modify the current weight by the map hint weight
                            currentWeight *= mapHint.EvaluateModifier(myTeam);
                        }
                    }
                }
            }

            // Returned unchanged when no hint applies.
            return currentWeight;
        }

        protected override void Awake()
        {
            base.Awake();

            LanternSpots = new List<Transform>();
            // Enumerating a Transform yields only its direct children. lanternSpotsParent must be
            // assigned.
            foreach (Transform spot in lanternSpotsParent)
            {
                LanternSpots.Add(spot);
            }
            
            // Registered after LanternSpots is built, so anything resolving the singleton finds
            // the list filled.
            Singletons.Register(this);
        }

        private void OnDestroy()
        {
            if (!App.Closing)
            {
                Singletons.Remove<MapHintManager>();
            }
        }
    }
}
