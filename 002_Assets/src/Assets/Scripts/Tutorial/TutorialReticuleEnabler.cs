/*
 * Turns one serialized reticule object on or off. ShowReticule and HideReticule only set its
 * active state.
 */
using RalneVia;
using UnityEngine;
using Assets.Scripts.Battles.Teams;

namespace Asset.Scripts.Tutorial
{
    public partial class TutorialReticuleEnabler : DJBehaviour
    {
        [SerializeField]
        private GameObject reticuleObject;

        public void ShowReticule()
        {
            reticuleObject.SetActive(true);
        }

        public void HideReticule()
        {
            reticuleObject.SetActive(false);
        }
    }
}
