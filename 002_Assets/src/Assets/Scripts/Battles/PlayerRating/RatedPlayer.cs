/*
 * Holds one player's match rating, the opponent's rating and the three possible rating changes,
 * and replicates them from server to clients. On the server, Set and SetRatingChange first send a
 * ClientRpc that reruns the same method on each client, then store the values locally and fire the
 * matching one-time events. RatingOf and EventOf map a TeamID onto these values from the local
 * player's point of view.
 */
using System;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Teams;
using RalneVia;
using RalneVia.Utils;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.PlayerRating
{
    public class RatedPlayer : DJNetworkBehaviour
    {
        public int WinEffect { get; private set; }
        public int TieEffect { get; private set; }
        public int LoseEffect { get; private set; }

        public int Rating { get; private set; }
        public int OpponentRating { get; private set; }
        public int RatingChange { get; private set; }

        public OneTimeEvent<int> OnRatingSet = new OneTimeEvent<int>();
        public OneTimeEvent<int> OnOpponentRatingSet = new OneTimeEvent<int>();
        public OneTimeEvent<int> OnRatingChangeSet = new OneTimeEvent<int>();


        /// <summary>
        /// Any team other than the local player's team yields the opponent's rating.
        /// </summary>
        public int RatingOf(TeamID id)
        {
            var myTeam = Singletons.Get<LocalPlayer>().GetComponent<Team>().TeamIdentifier;
            return id == myTeam ? Rating : OpponentRating;
        }

        public void EventOf(TeamID id, Action<int> onSet)
        {
            // The subscription waits for the local player's team to be set, so onSet is attached
            // only after that.
            Singletons.Get<LocalPlayer>().GetComponent<Team>().OnTeamSet.Event += myTeam =>
            {
                OneTimeEvent<int> evnt = id == myTeam ? OnRatingSet : OnOpponentRatingSet;
                evnt.Event += onSet;
            };
        }

        public void SetRatingChange(int change)
        {
            if(NetworkServer.active)
                RpcSetRatingChange(change);
            RatingChange = change;
            OnRatingChangeSet.Fire(RatingChange);
        }

        [ClientRpc]
        private void RpcSetRatingChange(int change)
        {
            SetRatingChange(change);
        }
        
        public void Set(int me, int opponent, int win, int tie, int lose)
        {
            if(NetworkServer.active)
                RpcSet(me, opponent, win, tie, lose);
            Rating = me;
            // The rating events fire before WinEffect, TieEffect and LoseEffect are assigned, so
            // their handlers still see the previous effects.
            OnRatingSet.Fire(Rating);
            OpponentRating = opponent;
            OnOpponentRatingSet.Fire(OpponentRating);
            WinEffect = win;
            TieEffect = tie;
            LoseEffect = lose;
        }

        [ClientRpc]
        private void RpcSet(int me, int opponent, int win, int tie, int lose)
        {
            Set(me, opponent, win, tie, lose);
        }

    }
}
