/*
 * Holds the frame image, icon image and level text setter of one end-screen card, filled in by
 * EndScreenTurretCardDisplay.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using RalneVia;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    class EndScreenTurretCard : DJBehaviour
    {
        public Image CardFrame;
        public Image CardIcon;
        public LocalizedTextSetter CardLevelTextSetter;
    }
}
