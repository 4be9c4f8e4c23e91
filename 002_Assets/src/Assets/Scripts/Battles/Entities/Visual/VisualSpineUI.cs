/*
 * Spawns a Spine skeleton as a UI element under a parent object and configures it. Bootstrap waits
 * for the object registered under parentID, instantiates spinePrefab beneath it, and copies the
 * serialized time, raycast and skin settings onto the prefab's SkeletonGraphic. It then builds the
 * skeleton and registers the spawned object under selfID. UpdateSkeleton and UpdateSkin both
 * rebuild the graphic and restart the default animation on track 0. skelAnimation is assigned only
 * inside that callback, so every other method and the SkeletonData setter need Bootstrap's
 * callback to have run first.
 */
using System;
using System.Collections;
using Assets.External.Spine.DJExtensions;
using Assets.Scripts.Battles.Entities.Bootstrapping;
using Assets.Scripts.Battles.Entities.Bootstrapping.Data;
using Assets.Scripts.Battles.Entities.ChildrenObjects;
using RalneVia;
using RalneVia.Utils;
using Spine.Unity;
using UnityEngine;

namespace Assets.Scripts.Battles.Entities.Visual
{
    public class VisualSpineUI : DJBehaviour, IBootstrappable, IVisualSpine
    {
        [SerializeField] private GameObject spinePrefab;

        [SerializeField] protected BootstrapId parentID;
        [SerializeField] protected BootstrapId selfID;
        [SerializeField] private SkeletonDataAsset skeletonDataAsset;
        /// <summary>
        /// Not serialized: it is taken from the spawned prefab's SkeletonObjectUI during Bootstrap,
        /// and stays null until then.
        /// </summary>
        private SkeletonGraphic skelAnimation;
        [SerializeField] private bool unscaledTime;
        [SerializeField] private bool setSkin = false;
        [SerializeField] private bool raycastTarget = false;

        [SerializeField] private int sortingOrder = 0;

        /// <summary>
        /// The starting skin name; UpdateSkin overwrites it whenever it is given a name while
        /// setSkin is on.
        /// </summary>
        [SpineSkin(dataField: "skeletonDataAsset")] [SerializeField]
        private string defaultSkin = "default";

        [SerializeField] private bool startSpineAnimation = true;

        /// <summary>
        /// Whether or not to randomize the track time of the animation.
        /// </summary>
        [SerializeField] private bool randomizeTrackTime = false;

        [SpineAnimation(dataField: "skeletonDataAsset")] [SerializeField]
        private string defaultAnimationState = "idle";

        [SerializeField] private bool animationLoop = true;

        [SerializeField] private Color startColor = Color.white;

        public BootstrapId SelfId { get => selfID; }

        public SkeletonDataAsset SkeletonData
        {
            get => skeletonDataAsset;
            // Assigning a new asset rebuilds the graphic at once, which restarts the default
            // animation and reapplies the skin and start colour.
            set
            {
                skeletonDataAsset = value;
                UpdateSkeleton();
            }
        }

        public SkeletonGraphic SkelAnimation => skelAnimation;
        public string DefaultAnimationState => defaultAnimationState;

        public bool AnimationLoop => animationLoop;

        public BootstrapId BootstrapID => selfID;

        public bool SetSkin => setSkin;

        public string Skin => defaultSkin;

        public SkeletonObjectUI SpineObject { get; protected set; }

        public void Bootstrap(Bootstrapper boot)
        {
            // The spawn runs only once the parent id has been registered, so the instance is
            // parented under that object's transform; false keeps the prefab's local layout
            // instead of preserving world position.
            boot.Depend(parentID, obj =>
            {
                var spine = Instantiate(spinePrefab, obj.transform, false);
                SpineObject = spine.GetComponent<SkeletonObjectUI>();
                var skelObj = spine.GetComponent<SkeletonObjectUI>();
                skelAnimation = skelObj.SkeletonChildObject;

                skelAnimation.unscaledTime = unscaledTime;
                skelAnimation.raycastTarget = raycastTarget;
                // Set before UpdateSkeleton so the initialisation inside it builds the skeleton
                // with this skin.
                skelAnimation.initialSkinName = defaultSkin;
                UpdateSkeleton();

                // Registered last, so objects depending on selfID receive a skeleton that is
                // already built and animating.
                boot.Register(selfID, spine);
            });
        }

        private void UpdateSkeleton()
        {
            skelAnimation.skeletonDataAsset = skeletonDataAsset;
            // Passing true forces a full rebuild, which discards any existing skeleton and
            // animation state for the new data asset.
            skelAnimation.Initialize(true);

            var colour = skelAnimation.gameObject.GetComponent<SpineColouring>();

            // The colouring component is optional on the graphic; without it startColor has no
            // effect.
            if (colour != null)
            {
                colour.color = startColor;
            }

            var state = skelAnimation.AnimationState;
            UpdateSkin();

            skelAnimation.SetAllDirty();
            if (startSpineAnimation && state != null && defaultAnimationState != String.Empty)
            {
                state.SetAnimation(0, defaultAnimationState, animationLoop);
            }
        }

        /// <summary>
        /// Replaces whatever is playing on track 0 immediately rather than queueing after it.
        /// </summary>
        public void SetAnimation(string anim, bool loop)
        {
            var state = skelAnimation.AnimationState;
            state.SetAnimation(0, anim, loop);
        }

        /// <summary>
        /// Waits a random 0 to 2 seconds, then queues the default animation on track 0 with that
        /// same value as its delay.
        /// </summary>
        IEnumerator DelayStartAnimation(global::Spine.AnimationState state)
        {
            var sec = UnityEngine.Random.Range(0, 2f);
            yield return new WaitForSeconds(sec);
            state.AddAnimation(0, defaultAnimationState, animationLoop, sec);
        }

        /// <summary>
        /// A non-null skinName is stored in defaultSkin only while setSkin is on; otherwise the
        /// skin is left as it was and only the rebuild and animation restart happen.
        /// </summary>
        public void UpdateSkin(string skinName = null)
        {
            if (setSkin)
            {
                if (skinName != null)
                {
                    defaultSkin = skinName;
                }

                // An empty name, or one the skeleton data does not contain, falls back to the
                // data's default skin instead of failing on an unknown name.
                if (defaultSkin.IsNullOrEmpty() ||
                    skelAnimation.AnimationState.Data.SkeletonData.FindSkin(defaultSkin) == null)
                {
                    var skin = skelAnimation.AnimationState.Data.SkeletonData.DefaultSkin;
                    skelAnimation.Skeleton.SetSkin(skin);
                }
                else
                {
                    skelAnimation.initialSkinName = defaultSkin;
                    skelAnimation.Skeleton.SetSkin(defaultSkin);
                }
            }

            // Reinitialising here also covers the case where setSkin is off, so callers always get
            // a rebuilt skeleton.
            skelAnimation.Initialize(true);
            var state = skelAnimation.AnimationState;

            if (startSpineAnimation && state != null && defaultAnimationState != String.Empty)
            {
                var entry = state.SetAnimation(0, defaultAnimationState, animationLoop);
                if (randomizeTrackTime)
                {
                    // The start point is picked between 0 and the animation's end, so with a
                    // 2-second idle one copy may begin at 0.3 s and another at 1.7 s, keeping
                    // identical entities out of step.
                    entry.TrackTime = UnityEngine.Random.Range(0f, entry.AnimationEnd);
                }
            }
        }
    }
}
