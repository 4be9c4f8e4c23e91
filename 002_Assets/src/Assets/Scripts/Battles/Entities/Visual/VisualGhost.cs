using RalneVia;
using RalneVia.Utils;
using Spine.Unity;
using Assets.Scripts.Battles.Players;
using Spine;
using Assets.Scripts.Battles.Teams;

namespace Assets.Scripts.Battles.Entities.Visual
{
    /**
     * This is a visual that has no SelfID. This allows it to be manipulated by other visual scripts
     * that are using VisualSpine.
     * 
     * This is for pivot points like a child entity being linked to an existing spine object (like a gun
     * referencing the animation of a ship).
     */
    public class VisualGhost : DJBehaviour
    {
        /// <summary>
        /// Rebuilds the skeleton from dataAsset. An unknown animation name leaves track 0 empty,
        /// but the skin is still applied. An empty or unknown skin falls back to DefaultSkin, which
        /// resets any earlier skin.
        /// </summary>
        public void RegisterSkeleton(SkeletonDataAsset dataAsset, string animation, bool loop, string specificSkin = "")
        {
            var skelAnimation = GetComponent<SkeletonAnimation>();
            skelAnimation.skeletonDataAsset = dataAsset;
            // Must run before AnimationState is read, so that the state is built from the new data
            // asset.
            skelAnimation.Initialize(true);

            var animationState = skelAnimation.AnimationState;
            // Make sure the animation actually exists here.
            if (animationState.Data.SkeletonData.FindAnimation(animation) != null)
            {
                animationState.SetAnimation(0, animation, loop);
            }
            // We should still set the skin even if we didn't set an animation state
            if (specificSkin.IsNullOrEmpty() || skelAnimation.AnimationState.Data.SkeletonData.FindSkin(specificSkin) == null)
            {
                // Set the skin to the default in case it was previously different.
                var skin = skelAnimation.AnimationState.Data.SkeletonData.DefaultSkin;
                skelAnimation.Skeleton.SetSkin(skin);
            }
            else
            {
                // Set it to the specific skin
                skelAnimation.Skeleton.SetSkin(specificSkin);
            }

            var localTeam = Singletons.Get<LocalPlayer>().GetComponent<Team>().TeamIdentifier;
            // The skeleton is mirrored on X only when the local player is on TeamTwo.
            if (localTeam == TeamID.TeamTwo)
            {
                skelAnimation.skeleton.FlipX = true;
            }
        }

        /// <summary>
        /// Clearing the data asset and reinitializing leaves the component without a skeleton until
        /// RegisterSkeleton is called again.
        /// </summary>
        public void RemoveSkeleton()
        {
            var skelAnimation = GetComponent<SkeletonAnimation>();

            // If player death occurs on server, the spine prefab may not exist for clients to remove.
            if(skelAnimation.AnimationState != null)
            {
                skelAnimation.AnimationState.ClearTracks();
            }

            skelAnimation.skeletonDataAsset = null;
            skelAnimation.Initialize(true);
        }
    }
}
