/*
 * Runs only on the server: when all players have spawned, Rate reads both players' rating
 * statistic, works out the Elo point change for a win, a tie and a loss, and stores them in the
 * sibling RatedPlayer. At match end it picks one of the three by comparing the winning team with
 * this object's team.
 */
using System;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Metagame.PlayfabStats;
using Assets.Scripts.PlayFab;
using HeliumMetagame.Util;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.PlayerRating
{
    public class PlayerRater : DJBehaviour
    {
        /// <summary>
        /// Largest possible change, since each change is kFactor times the score minus the expected
        /// score, then rounded.
        /// </summary>
        [SerializeField]
        private int kFactor;

        [SerializeField]
        private PlayFabPlayerStatistic ratingStat;

        GameLifeCycle game;

        // Once both players are in, the server rates this one against its opponent (Elo): what a win, a tie or a loss would change
        private void Start()
        {
            if (!NetworkServer.active)
            {
                return;
            }

            Singletons.Depend<PlayerSpawner>(spawner => spawner.OnAllPlayersSpawned.Event += Rate);
        }

        private void Rate()
        {
            PlayFabPlayers.PlayerEntry me = GetComponent<PlayerID>().PlayerEntry;
            PlayFabPlayers.PlayerEntry opponent = Singletons.Get<PlayFabPlayers>().GetPlayer(p => p != me);
            int rating = RatingOf(me);
            // With no other player, the player is rated against itself, so the expected score is
            // 0.5.
            int opponentRating = opponent == null ? rating : RatingOf(opponent);
            // Expected score runs from 0 to 1. For example, 1200 against 1400 gives 1/(1+10^0.5) ≈
            // 0.24, and with kFactor 32 the changes are 24 for a win, 8 for a tie and −8 for a
            // loss.
            float expected = 1f / (1f + Mathf.Pow(10f, (opponentRating - rating) / 400f));

            RatedPlayer rated = GetComponent<RatedPlayer>();
            rated.Set(rating, opponentRating, Change(1f, expected), Change(0.5f, expected), Change(0f, expected));

            game = Singletons.Get<GameLifeCycle>();
            game.OnMatchEnd.Event += winner =>
            {
                TeamID team = GetComponent<Team>().TeamIdentifier;
                rated.SetRatingChange(winner == TeamID.None ? rated.TieEffect : winner == team ? rated.WinEffect : rated.LoseEffect);
            };
        }

        private int RatingOf(PlayFabPlayers.PlayerEntry entry)
        {
            // A missing player or a missing statistic counts as a rating of 0.
            var stat = entry.Player == null ? null : entry.Player.PlayerStatistics.GetValueByName(ratingStat.name);
            return stat == null ? 0 : stat.value;
        }

        private int Change(float score, float expected)
        {
            return (int)Math.Round(kFactor * (score - expected));
        }
    }
}
