using Assets.Scripts.Battles.Entities.Bootstrapping;
using Assets.Scripts.Battles.Entities.Bootstrapping.Data;
using Assets.Scripts.Battles.Entities.ChildrenObjects;
using RalneVia;
using RalneVia.Utils;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Rendering;

namespace Assets.Scripts.Battles.Entities.Visual
{
    /**
     * 
     * Spine extension of the generic visual to support spine animations.
     * 
     */
    public partial class VisualSpine : DJBehaviour, IBootstrappable, IVisualSpine
	{
        [SerializeField] private GameObject spinePrefab;
        [SerializeField] protected BootstrapId parentID;
        [SerializeField] protected BootstrapId selfID;

		[SerializeField] private SkeletonDataAsset skeletonDataAsset;
		// Is used by other components so must be accessible.
        public SkeletonDataAsset SkeletonData => skeletonDataAsset;

	    private SkeletonAnimation skelAnimation;
	    public SkeletonAnimation SkelAnimation => skelAnimation;


	    [SerializeField] private bool ignoreTimeScale;
        [SerializeField] private bool setSkin;
		[SerializeField] private int sortingOrder;
		[SerializeField] private bool flipY;


		[SerializeField, SpineAnimation(dataField = "skeletonDataAsset")]
		private string defaultAnimationState = "idle";
		/** The default state that this spine animation should be in
		 */
		public string DefaultAnimationState => defaultAnimationState;


		[SerializeField]
		private bool animationLoop = true;
		/**
		 * Whether or not to loop the animation. Some animations may need to just play once then stay still or 
		 * change to another one seamlessly (idle -> death animation that lingers), so this isn't set in stone.
		 */
		public bool AnimationLoop => animationLoop;

		[SerializeField, SpineSkin(dataField = "skeletonDataAsset")]
		private string defaultSkin = "default";

		[SerializeField]
		private bool startSpineAnimation = true;


        /// <summary>
        /// BootstrapID and SelfId both return selfID.
        /// </summary>
        public BootstrapId BootstrapID => selfID;

        public bool SetSkin => setSkin;

        public string Skin => defaultSkin;

        public BootstrapId SelfId => selfID;

        /// <summary>
        /// Stays null until parentID has been registered and Bootstrap's callback has run.
        /// </summary>
        public SkeletonObject SpineObject { get; protected set; } // used for flipping

        /// <summary>
        /// Setup waits until parentID is registered and the instance becomes a child of that
        /// object. selfID is registered last, so anything depending on it sees a skeleton with
        /// data, sorting, skin and animation already applied.
        /// </summary>
        public void Bootstrap(Bootstrapper boot)
        {
            boot.Depend(parentID, obj =>
            {
                var visualInstance = Instantiate(spinePrefab, obj.transform, false);
                // Overwrites the prefab's own root scale with (1, -1, 1).
                if (flipY) visualInstance.transform.localScale = new Vector3(1f, -1f, 1f);

                SpineObject = visualInstance.GetComponent<SkeletonObject>();

                // Same component as SpineObject.
                var skelObj = visualInstance.GetComponent<SkeletonObject>();
                skelAnimation = skelObj.SkeletonChildObject;
                skelAnimation.skeletonDataAsset = skeletonDataAsset;
                // The data asset must be assigned before Initialize so that AnimationState is
                // built from it.
                skelAnimation.Initialize(true);
                skelAnimation.ignoreTimeScale = ignoreTimeScale;

                // Set the configured sorting order
                var skeletonSorting = skelObj.SkeletonChildObject.GetComponent<SortingGroup>();
                skeletonSorting.sortingOrder = sortingOrder;

                var animationState = skelAnimation.AnimationState;
                if (animationState == null)
                {
                    // A null AnimationState is only expected on the server. Skin and animation are
                    // then skipped, but the instance is still registered.
                    Assert(NetworkServer.active, "skelAnimation.AnimationState was null on a non-server.");
                }
                else 
                {
                    if (setSkin)
                    {
                        // An empty or unknown skin name falls back to DefaultSkin.
                        if (defaultSkin.IsNullOrEmpty()
                           || animationState.Data.SkeletonData.FindSkin(defaultSkin) == null)
                        {
                            // Set the skin to the default in case it was previously different.
                            var skin = animationState.Data.SkeletonData.DefaultSkin;
                            skelAnimation.Skeleton.SetSkin(skin);
                        }
                        else
                        {
                            // Set it to the specific skin
                            skelAnimation.Skeleton.SetSkin(defaultSkin);
                        }
                    }

                    // With an empty defaultAnimationState, track 0 is left unset.
                    if (startSpineAnimation && animationState != null && defaultAnimationState != string.Empty)
                    {
                        animationState.SetAnimation(0, defaultAnimationState, animationLoop);
                    }
                }

                boot.Register(selfID, visualInstance);
            });
        }
    }
}
