/*
 * Runs all ActiveSpell components on this object as one cast. It waits until every spell is Ready
 * and starts them. It then tags each target's SpellTarget with this entity's id and waits until
 * every spell is Done. Finally it removes the tags and destroys the object over the network.
 * SetTargets must fill the list before the tagging loop runs. CanActivateOnGameObject reads the
 * same tags.
 */
using System.Collections;
using System.Collections.Generic;
using RalneVia;
using UnityEngine;
using System.Linq;
using Assets.Scripts.Battles.Entities;
using UnityEngine.Networking;
using Assets.Scripts.Utilities;
using Assets.Scripts.Battles.Players;

namespace Assets.Scripts.Battles.Spells
{
    public partial class LocalSpellManager : DJBehaviour
    {
        private List<GameObject> targets;
        //Variables
        [ComponentRef] private EntityReference entity;
        private ActiveSpell[] spells;
        //Methods
        //Unity Methods

        public LocalSpellManager()
        {
            // Created in the constructor, so SetTargets works even before Awake or Start.
            targets = new List<GameObject>();
        }

        public void SetTargets(GameObject[] newTargets)
        {
            foreach(GameObject t in newTargets)
            {
                // Duplicates are skipped, so each target is tagged and untagged once.
                if (!targets.Contains(t))
                    targets.Add(t);
            }
        }
        
        public bool CanActivateOnGameObject(GameObject go)
        {
            var target = go.GetComponent<SpellTarget>();
            // A target without a SpellTarget has no tags to check, so activation is allowed.
            // Otherwise the result is false only when this entity's id is already on it.
            if (!target)
                return true;

            if (target.Effects.Contains(entity.UnityID))
                return false;
            else
                return true;
        }

        IEnumerator Start()
        {
            spells = GetComponents<ActiveSpell>();

            while (spells.Any(s => !s.Ready))
                yield return null;

            foreach (ActiveSpell s in spells)
                s.StartSpell();

            foreach (GameObject go in targets)
            {
                var target = go.GetComponent<SpellTarget>();
                if (!target)
                    continue;

                target.Effects.Add(entity.UnityID);
            }

            while (spells.Any(s => !s.Done))
                yield return null;

            //Local cleanup
            foreach (GameObject go in targets)
            {
                // Targets destroyed while the spell ran fail Unity's null check and are skipped.
                if (!go)
                    continue;
                var target = go.GetComponent<SpellTarget>();
                if (!target)
                    continue;

                target.Effects.Remove(entity.UnityID);
            }

            NetworkServer.Destroy(gameObject);
        }
    }
}
