using Assets.Scripts.Metagame.PlayfabStats;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.PlayerRating
{
    public class PlayerRater : DJBehaviour
    {
        [SerializeField]
        private int kFactor;

        [SerializeField]
        private PlayFabPlayerStatistic ratingStat;

        GameLifeCycle game;
    }
}
