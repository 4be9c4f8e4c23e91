using Assets.Scripts.Battles.Entities.Bootstrapping.Data;
using RalneVia;
using RalneVia.Utils;
using Spine.Unity;
using UnityEngine;

namespace Assets.Scripts.Battles.Entities.Visual
{
    /** VisualSpine lets us perform actions on placement end, but we may want to do an action before placement
     * ends. For example, telling a tower in the air to play its land animation. By placing this component under
     * the same entity as the Entity component, you can get information about the Visual that WOULD exist
     * if the object was legit on the ground.
     */
    public class VisualSpinePlacementOverride : DJBehaviour, IVisualSpine
    {
        /// <summary>
        /// Holds data only; nothing in this component plays an animation or sets a skin.
        /// </summary>
        [SerializeField]
        private BootstrapId selfId;
        public BootstrapId SelfId => selfId;

        [SerializeField]
        private SkeletonDataAsset skeletonData;
        public SkeletonDataAsset SkeletonData => skeletonData;

        /// <summary>
        /// Defaults to "none", not the "idle" used by VisualSpine.
        /// </summary>
        [SerializeField, SpineAnimation(dataField = "skeletonData")]
        private string defaultAnimationState = "none";
        public string DefaultAnimationState => defaultAnimationState;

        /// <summary>
        /// Unlike VisualSpine's defaultSkin, there is no SpineSkin picker here, so the name is
        /// typed in freely.
        /// </summary>
        [SerializeField]
        private string skin;
        public string Skin => skin;

        [SerializeField]
        private bool setSkin;
        public bool SetSkin => setSkin;

        [SerializeField]
        private bool animationLoop = true;
        public bool AnimationLoop => animationLoop;
    }
}
