/*
 * Decides how a match ends and makes sure the end is raised once. A destroyed ship gives the win
 * to the other team, and Draw ends with no winner. In overtime the server rechecks the star counts
 * after each update, and the first team ahead wins. Every path goes through ServerEndMatch, which
 * marks the outcome and raises the match end a frame later unless it has already fired.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.StarSystem;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Metagame;
using RalneVia;
using RalneVia.SingletonSystem;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles {
    public class WinConditionLogic : DJNetworkBehaviour, Singleton {

        GameLifeCycle gameCycle;
        StarManager starManager;
        /// <summary>
        /// Set by the first ending; blocks later Draw and WinnerDetermined calls from ending the
        /// match again.
        /// </summary>
        bool outcomeDetermined;

        void Start () {

            starManager = Singletons.Get<StarManager>();
            gameCycle = Singletons.Get<GameLifeCycle>();
            gameCycle.OnMatchOvertime += OnOvertime;
        }

        void OnOvertime () {
            if (NetworkServer.active) {
                // From overtime on, every star update rechecks whether a team leads.
                starManager.OnUpdateStarCount += Check;
            }
        }

        public void Draw() {
            if (outcomeDetermined) {
                return;
            }

            ServerEndMatch(TeamID.None);
        }

        public void ShipDestroyed (TeamID destroyedTeam) {
            if (NetworkServer.active) {
                // Any value other than TeamOne, including TeamID.None, makes TeamOne the winner.
                TeamID winningTeam = destroyedTeam == TeamID.TeamOne ? TeamID.TeamTwo : TeamID.TeamOne;
                ServerEndMatch (winningTeam);
            }
        }

        void Check () {
            CheckForWinner ();
        }

        /// <summary>
        /// True whenever the counts differ, whichever team leads; equal counts return false.
        /// </summary>
        public bool IsPlayerWinning () {
            int teamOneStars = starManager.TeamOneCount;
            int teamTwoStars = starManager.TeamTwoCount;

            if (teamOneStars != teamTwoStars) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Example: 3 stars to 1 picks TeamOne. The return value reports a leader even on clients,
        /// where no winner is set.
        /// </summary>
        public bool CheckForWinner() {
            int teamOneStars = starManager.TeamOneCount;
            int teamTwoStars = starManager.TeamTwoCount;

            // Team One Wins
            if (teamOneStars > teamTwoStars) {
                if (NetworkServer.active) {
                    WinnerDetermined(TeamID.TeamOne);
                }
                return true;
            }
            // Team Two Wins
            else if (teamTwoStars > teamOneStars) {
                if (NetworkServer.active) {
                    WinnerDetermined(TeamID.TeamTwo);
                }
                return true;
            }
            return false;
        }

        void WinnerDetermined (TeamID winnerId) {
            if (outcomeDetermined) {
                return;
            }

            if (NetworkServer.active) {
                outcomeDetermined = true;
                // Stops the overtime checks, then syncs the final stars before ending the match.
                starManager.OnUpdateStarCount -= Check;
                starManager.SyncStars ();
                ServerEndMatch (winnerId);
            }
        }

        void ServerEndMatch (TeamID winnerId) {
            outcomeDetermined = true;
            StartCoroutine (ServerEndMatchSequence (winnerId));
        }

        // The match ends a frame later, once the stars that decided it have been sent; only the first outcome ends it
        IEnumerator ServerEndMatchSequence (TeamID winnerId) {
            yield return null;
            if (!gameCycle.OnMatchEnd.Fired) {
                gameCycle.RaiseOnMatchEnd (winnerId);
            }
        }

        protected override void Awake () {
            // Registers this instance so Singletons.Get finds it.
            Singletons.Register <WinConditionLogic> (this);
        }

        void OnDestroy () {
            // Skips removal while the app is closing.
            if (!App.Closing) {
                Singletons.Remove <WinConditionLogic> ();
            }
        }
    }
}
