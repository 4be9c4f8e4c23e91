/*
 * Turns the ship's health into match progress. Each health change updates the progress display.
 * Once the match has started and before it ends, falling below a health-fraction threshold awards
 * a star step to the opposing team. Team assignment sets both the ship's own team and the team to
 * reward. The ShipDestruction event stops all further handling once the ship is destroyed.
 */
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Battles.StarSystem;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.UI.ProgressIndicator;
using DG.Tweening;
using RalneVia;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers.Ship {
    public class ShipHealth : DJNetworkBehaviour {

        [ComponentRef]
        ShipDestruction shipDestructionComponent;

        [ComponentRef]
        Health healthComponent;

        [ComponentRef]
        Team teamComponent;

        [SingletonRef]
        ProgressIndicatorDisplay progressDisplay;
        /// <summary>
        /// Latches that let each threshold trigger at most once for this component.
        /// </summary>
        bool oneStared;
        bool twoStared;
        TeamID teamToAward;

        /// <summary>
        /// Compared against health divided by max health, so these are fractions, such as 0.5 for
        /// half health.
        /// </summary>
        [SerializeField]
        float oneStarThreshold;
        [SerializeField]
        float twoStarThreshold;

        [SingletonRef]
        StarManager starManager;

        [SingletonRef]
        GameLifeCycle lifeCycle;
        TeamID selfId;

        /// <summary>
        /// Cleared by OnShipDestroyed; after that, health changes neither update the display nor
        /// award stars.
        /// </summary>
        bool continueAwarding = true;

        protected override void Awake () {
            base.Awake ();
            teamComponent.OnTeamSet.Event += team => {
                selfId = team;
                if (selfId == TeamID.TeamOne) {
                    teamToAward = TeamID.TeamTwo;
                } else if (selfId == TeamID.TeamTwo) {
                    teamToAward = TeamID.TeamOne;
                }
            };

            shipDestructionComponent.OnDestroyedShip += OnShipDestroyed;
            healthComponent.OnHealthChanged.Add(OnHealthChanged);
            // Re-runs the handler with the current health once max health is known, so the display
            // and the fraction use the loaded maximum.
            healthComponent.OnMaxHealthLoaded += max => OnHealthChanged (healthComponent.CurrentHealth);
        }

        void OnDestroy () {
            healthComponent.OnMaxHealthLoaded -= OnHealthChanged;
        }

        void OnShipDestroyed () {
            continueAwarding = false;
        }

        void OnHealthChanged (float newHealth) {
            if (!continueAwarding) {
                return;
            }

            if (progressDisplay != null) {
                progressDisplay.UpdateHealth (selfId, Mathf.CeilToInt (newHealth), Mathf.CeilToInt (healthComponent.MaxHealth));
            }

            // Moved this code to here in case the health of the ship gets updated before this component gets an OnStartClient
            if (!(lifeCycle.OnMatchEnd.Fired) && lifeCycle.OnMatchStart.Fired) {
                // Example: 40 of 100 health gives 0.4. With a one-star threshold of 0.5 the first
                // step triggers; with a two-star threshold of 0.25 the second waits until health
                // is strictly below 25.
                float healthPercentage = newHealth / healthComponent.MaxHealth;

                if (!oneStared && healthPercentage < oneStarThreshold) {
                    oneStared = true;
                    // Where a client is active, the bar is only animated; the star count is
                    // changed only by a server running without an active client.
                    if (NetworkClient.active) {
                        progressDisplay.AnimateBar (selfId, 0);
                    } else if (NetworkServer.active) {
                        //Award One Stars
                        starManager.UpdateStarCount (teamToAward, 1);
                    }
                }
                // Checked independently of the first step, so one large hit can cross both
                // thresholds in the same call.
                if (!twoStared && healthPercentage < twoStarThreshold) {
                    twoStared = true;
                    if (NetworkClient.active) {
                        progressDisplay.AnimateBar (selfId, 1);
                    } else if (NetworkServer.active) {
                        //Award Two Stars
                        starManager.UpdateStarCount (teamToAward, 2);
                    }
                }
            }
        }
    }
}
