/*
 * Invokes onRecieve on every delayed star update for filterTeam. It never sets Done, so it can
 * fire repeatedly, and the star count argument is ignored.
 */
using Assets.Scripts.Battles.StarSystem;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Utilities;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Tutorial
{
    public class OnStarGained : TutorialReaction
    {
        /// <summary>
        /// Only updates whose team equals this value trigger the event.
        /// </summary>
        [SerializeField]
        private TeamID filterTeam;

        [SerializeField]
        private EmptyEvent onRecieve;

        [SingletonRef]
        private StarManager stars;

        private void OnEnable()
        {
            stars.OnDelayStarUpdate += OnStarsChanged;
        }

        private void OnStarsChanged(TeamID teamId, int i)
        {
            if (filterTeam != teamId)
            {
                return;
            }

            onRecieve.Invoke();
        }

        private void OnDisable()
        {
            stars.OnDelayStarUpdate -= OnStarsChanged;
        }
    }
}
