/*
 * Plays one Spine twinkle on repeat for the object's lifetime. Awake hides the twinkle and fixes a
 * random animation and skin for this instance. The Start coroutine then shows it, plays that
 * animation once, hides it and waits a random pause before the next round.
 */
using System.Collections;
using RalneVia;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Assets.Scripts.Battles.Effects
{
	public partial class TwinkleEffect : DJBehaviour 
	{
		[SerializeField]
		private GameObject							twinkle;
		[SerializeField]
		private Vector2								spawnTimeExtremes;
		private SkeletonAnimation					skelAnimation;
		private global::Spine.AnimationState				spineAnimationState;
		[SerializeField]
		private string[]							animationStates;
		[SerializeField]
		private string[]							animationSkins;

		private string								sequence;
		private string								skin;

		public TwinkleEffect() 
		{
			// These constructor values are only defaults; values serialized in the inspector
			// replace them.
			this.spawnTimeExtremes = new Vector2(10f, 30f);
			this.animationStates = new string[]
			{
				"LONG",
				"MEDIUM",
				"SHORT",
			};
			this.animationSkins = new string[]
			{
				"ColourA",
				"ColourB",
				"ColourC",
			};
		}
		
		protected override void Awake()
		{
			base.Awake();
			this.twinkle.SetActive(false);
			
			this.skelAnimation = this.twinkle.GetComponent<SkeletonAnimation>();
			this.skelAnimation.Initialize(true);
			this.spineAnimationState = this.skelAnimation.AnimationState;
			// Integer Random.Range excludes the array length, so any entry can be picked; an empty
			// array throws here.
			this.sequence = this.animationStates[Random.Range(0,this.animationStates.Length)];
			this.skin = this.animationSkins[Random.Range(0,this.animationSkins.Length)];
			this.skelAnimation.Skeleton.SetSkin(this.skin);
		}

		private IEnumerator Start()
		{
			while (true)
			{
				this.twinkle.SetActive(true);
				TrackEntry	entry = this.spineAnimationState.SetAnimation(0, this.sequence, false);
				yield return new WaitForSpineAnimationComplete(entry);
				this.twinkle.SetActive(false);
				// Float Random.Range includes both ends, so with the defaults the pause is 10 to
				// 30 seconds.
				float waitTime	= Random.Range(this.spawnTimeExtremes.x, this.spawnTimeExtremes.y);
				yield return new WaitForSeconds(waitTime);    
			}
		}
	}
}
