/*
 * Lets an AI-controlled shield turret aim in a random direction within an angle range and activate
 * its ability whenever it can. Start disables the component when a network client is active, for
 * owners that are not AI, and for scripted AIs not marked as true AI. After that, Update acts only
 * while the turret is alive, fully built and off cooldown.
 */
using System;
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Players.Ai;
using Assets.Scripts.Battles.Towers;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.AI.Turrets
{
    public class ShieldAiShooting : DJBehaviour
    {
        [SerializeField]
        private float minAngle;
        [SerializeField]
        private float maxAngle;

        [ComponentRef]
        private Aimer aimer;
        [ComponentRef]
        private Health health;
        [ComponentRef]
        private BuildTimer build;
        [ComponentRef]
        private AbilityManager ability;

        private void Start()
        {
            if (NetworkClient.active)
            {
                enabled = false;
                return;
            }

            if (!GetComponent<PlayerID>().PlayerEntry.IsAi)
            {
                enabled = false;
                return;
            }

            ScriptedAi script = GetComponent<PlayerID>().PlayerEntry.UserObject.GetComponent<ScriptedAi>();

            // A missing ScriptedAi leaves the component enabled.
            if (script && !script.Definition.IsTrueAi)
            {
                enabled = false;
                return;
            }
        }

        private void Update()
        {
            //if we're dead, no more attacking, go away
            if (!health.Alive)
            {
                return;
            }

            if (!build.FinishedBuilding)
            {
                return;
            }

            if (ability.IsOnCooldown)
            {
                return;
            }

            // The range is in degrees and is converted to a unit direction; for example, 90 gives
            // (0, 1).
            float rando = UnityEngine.Random.Range(minAngle, maxAngle) * Mathf.Deg2Rad;

            var dir = new Vector2(Mathf.Cos(rando), Mathf.Sin(rando));

            // Aim is updated before TryActivate on each frame the checks above pass, and the
            // aimer's current velocity is passed back unchanged.
            aimer.UpdateAim(dir, aimer.Velocity, false, false, true);
            ability.TryActivate();
        }
    }
}
