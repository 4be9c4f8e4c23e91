/*
 * Ends the match when this ship is destroyed. On the server, ApplyWinCondition first notifies
 * listeners, then gives the opposing team three stars, then reports the ship's own team to the
 * shared win logic.
 */
using System;
using Assets.Scripts.Battles.StarSystem;
using Assets.Scripts.Battles.Teams;
using DG.Tweening;
using RalneVia;
using RalneVia.Utils;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers.Ship {
    public class ShipDestruction : DJNetworkBehaviour {
        WinConditionLogic winConditionLogic;
        StarManager starManager;

        [ComponentRef]
        TeamProxy teamComponent;
        TeamID teamToAward;
        public Action OnDestroyedShip;

        /// <summary>
        /// Works out the rewarded team from this ship's team: TeamOne rewards TeamTwo, and TeamTwo
        /// rewards TeamOne.
        /// </summary>
        void Start () {
            winConditionLogic = Singletons.Get<WinConditionLogic> ();
            starManager = Singletons.Get<StarManager> ();

            if (teamComponent.Origin.TeamIdentifier == TeamID.TeamOne) {
                teamToAward = TeamID.TeamTwo;
            } else if (teamComponent.Origin.TeamIdentifier == TeamID.TeamTwo) {
                teamToAward = TeamID.TeamOne;
            }
        }

        public void ApplyWinCondition () {
            // Does nothing unless a server is running, so a pure client can neither award stars
            // nor end the match.
            if (NetworkServer.active) {
                // Fires before the stars are awarded, so ShipHealth stops handing out partial
                // stars before the three-star award.
                OnDestroyedShip.Fire ();
                starManager.AwardThreeStars (teamToAward);
                winConditionLogic.ShipDestroyed (
                    gameObject.GetComponent<TeamProxy> ().Origin.TeamIdentifier);
            }
        }
    }
}
