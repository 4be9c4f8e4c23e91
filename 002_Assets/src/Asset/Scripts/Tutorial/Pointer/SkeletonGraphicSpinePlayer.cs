/*
 * Wraps a SkeletonGraphic so callers can play or queue Spine animations on track 0 and change
 * playback speed. The AnimationState is cached in Awake and fetched again if a call arrives while
 * that cache is still null.
 */
using RalneVia;
using Spine;
using Spine.Unity;

namespace Asset.Scripts.Tutorial.Pointer
{
	public class SkeletonGraphicSpinePlayer : DJBehaviour
	{
		[ComponentRef]
		private SkeletonGraphic animationGraphic;
		private Spine.AnimationState animationState;

		protected override void Awake()
		{
			base.Awake();
			animationState = animationGraphic.AnimationState;
		}

		public void SetAnimation(string anim, bool loop = false)
		{
			if (animationState == null)
			{
				animationState = animationGraphic.AnimationState;
			}
			// Replaces whatever plays on track 0 now, whereas QueueAnimation appends after the
			// current entry with its delay.
			animationState.SetAnimation(0, anim, loop);
		}
		
		public void QueueAnimation(string anim, bool loop = false, float delay = 0)
		{
			if (animationState == null)
			{
				animationState = animationGraphic.AnimationState;
			}
			animationState.AddAnimation(0, anim, loop, delay);
		}

		public void SetTimeScale(float scale)
		{
			animationGraphic.timeScale = scale;
		}
	}
}
