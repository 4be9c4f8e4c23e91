/*
 * Singleton that colours two sets of UI graphics and texts with a friendly or an enemy colour,
 * depending on the team passed in after CameraFlipped remaps it. It registers itself in Awake and
 * removes the registration when destroyed.
 */
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.Teams;
using RalneVia;
using RalneVia.SingletonSystem;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    public class UIColourCoordinator : DJBehaviour, Singleton
    {
        [SerializeField]
        private Color friendlyColor;
        [SerializeField]
        private Color enemyColor;

        [SerializeField]
        private Colourables teamOneColourables;
        [SerializeField]
        private Colourables teamTwoColourables;

        protected override void Awake()
        {
            base.Awake();
            Singletons.Register<UIColourCoordinator>(this);
        }

        void OnDestroy()
        {
            // Removes the registration only while it still exists and the app is not shutting
            // down.
            if (Singletons.IsRegistered<UIColourCoordinator>() && !App.Closing)
                Singletons.Remove<UIColourCoordinator>();
        }

        public void ColorTeam(TeamID teamIdentifier)
        {
            // After remapping, TeamOne colours set one friendly and set two enemy; any other value
            // swaps the two colours.
            teamIdentifier = teamIdentifier.CameraFlipped();
            if (teamIdentifier == TeamID.TeamOne)
            {
                teamOneColourables.Colour(friendlyColor);
                teamTwoColourables.Colour(enemyColor);
            }
            else
            {
                teamOneColourables.Colour(enemyColor);
                teamTwoColourables.Colour(friendlyColor);
            }
        }

    }
    [Serializable]
    public class Colourables
    {
        [SerializeField]
        Graphic[] images;
        [SerializeField]
        TMP_Text[] texts;

        /// <summary>
        /// Applies one colour to every Graphic and TMP text in the set; empty arrays are skipped.
        /// </summary>
        public void Colour(Color color)
        {
            foreach (var image in images)
            {
                image.color = color;
            }
            foreach (var text in texts)
            {
                text.color = color;
            }
        }

    }
}
