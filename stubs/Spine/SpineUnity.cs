// Stand-in for spine-unity (namespace Spine.Unity): skeleton components whose AnimationState is moved on by the engine's frames in Update, the data asset, the inspector attributes and the yield instruction.
// Nothing is drawn; SkeletonGraphic keeps its colour and raycast flag itself.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
	public class SkeletonDataAsset : ScriptableObject
	{
		[NonSerialized] SkeletonData skeletonData;
		[NonSerialized] AnimationStateData stateData;
		/// <summary>
		/// No skeleton file is read and quiet is ignored: the first call makes an empty
		/// SkeletonData named after the asset. The runtime parses the asset's skeleton file and
		/// atlases, and gives null when the file is missing.
		/// </summary>
		public SkeletonData GetSkeletonData(bool quiet) { return skeletonData ?? (skeletonData = new SkeletonData { Name = name }); }
		public AnimationStateData GetAnimationStateData() { return stateData ?? (stateData = new AnimationStateData(GetSkeletonData(true))); }
		public void Clear() { skeletonData = null; stateData = null; }
		public AtlasAsset[] atlasAssets = new AtlasAsset[0];
	}

	public static class SkeletonExtensions
	{
		public static void SetColor(this Skeleton skeleton, Color color) { skeleton.R = color.r; skeleton.G = color.g; skeleton.B = color.b; skeleton.A = color.a; }
	}

	public class AtlasAsset : ScriptableObject { public Material[] materials = new Material[0]; }

	public class SkeletonRenderer : MonoBehaviour
	{
		public Dictionary<Material, Material> CustomMaterialOverride { get; } = new Dictionary<Material, Material>();
		public SkeletonDataAsset skeletonDataAsset;
		public string initialSkinName;
		public bool initialFlipX, initialFlipY;
		[NonSerialized] public bool valid;
		[NonSerialized] public Skeleton skeleton;
		public SkeletonDataAsset SkeletonDataAsset { get { return skeletonDataAsset; } }
		public Skeleton Skeleton { get { Initialize(false); return skeleton; } }

		public virtual void Initialize(bool overwrite)
		{
			if (valid && !overwrite) { return; }
			valid = false;
			skeleton = null;
			if (skeletonDataAsset == null) { return; }
			skeleton = new Skeleton(skeletonDataAsset.GetSkeletonData(false)) { FlipX = initialFlipX, FlipY = initialFlipY };
			if (!string.IsNullOrEmpty(initialSkinName)) { skeleton.SetSkin(initialSkinName); }
			valid = true;
		}

		void Awake() { Initialize(false); }
	}

	public class SkeletonAnimation : SkeletonRenderer
	{
		[NonSerialized] public Spine.AnimationState state;
		[SerializeField] protected string _animationName;
		public bool loop;
		public float timeScale = 1f;
		public bool ignoreTimeScale;
		public Spine.AnimationState AnimationState { get { Initialize(false); return state; } }

		public override void Initialize(bool overwrite)
		{
			if (valid && !overwrite) { return; }
			base.Initialize(overwrite);
			state = valid ? new Spine.AnimationState(skeletonDataAsset.GetAnimationStateData()) : null;
			if (state != null && !string.IsNullOrEmpty(_animationName)) { state.SetAnimation(0, _animationName, loop); }
		}

		void Update() { Update(ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime); }
		public void Update(float deltaTime)
		{
			// The state is advanced but Apply is never called here. The runtime's
			// SkeletonAnimation applies the state to the skeleton after each update.
			if (valid && state != null) { state.Update(deltaTime * timeScale); }
		}
	}

	public class SkeletonGraphic : MaskableGraphic
	{
		public SkeletonDataAsset skeletonDataAsset;
		public string initialSkinName = "default";
		public bool initialFlipX, initialFlipY;
		public string startingAnimation;
		public bool startingLoop;
		public float timeScale = 1f;
		public bool freeze;
		public bool unscaledTime;
		[NonSerialized] Skeleton skeleton;
		[NonSerialized] Spine.AnimationState state;
		public SkeletonDataAsset SkeletonDataAsset { get { return skeletonDataAsset; } }
		public Skeleton Skeleton { get { Initialize(false); return skeleton; } }
		public Spine.AnimationState AnimationState { get { Initialize(false); return state; } }
		public bool IsValid { get { return skeleton != null; } }

		public void Initialize(bool overwrite)
		{
			if (IsValid && !overwrite) { return; }
			skeleton = null;
			state = null;
			if (skeletonDataAsset == null) { return; }
			skeleton = new Skeleton(skeletonDataAsset.GetSkeletonData(false)) { FlipX = initialFlipX, FlipY = initialFlipY };
			state = new Spine.AnimationState(skeletonDataAsset.GetAnimationStateData());
			if (!string.IsNullOrEmpty(initialSkinName)) { skeleton.SetSkin(initialSkinName); }
			if (!string.IsNullOrEmpty(startingAnimation)) { state.SetAnimation(0, startingAnimation, startingLoop); }
		}

		protected override void Awake() { base.Awake(); Initialize(false); }

		void Update()
		{
			if (!freeze && state != null) { state.Update((unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * timeScale); }
		}
	}

	public class WaitForSpineAnimationComplete : CustomYieldInstruction
	{
		bool done;
		public WaitForSpineAnimationComplete(TrackEntry trackEntry, bool includeEndEvent = false)
		{
			if (trackEntry == null) { done = true; return; }
			trackEntry.Complete += e => done = true;
			if (includeEndEvent) { trackEntry.End += e => done = true; }
		}
		public override bool keepWaiting { get { return !done; } }
	}

	public abstract class SpineAttributeBase : PropertyAttribute
	{
		public string dataField = "";
		public string startsWith = "";
		public bool includeNone = true;
		public bool fallbackToTextField;
		protected SpineAttributeBase(string startsWith, string dataField, bool includeNone, bool fallbackToTextField)
		{
			this.startsWith = startsWith;
			this.dataField = dataField;
			this.includeNone = includeNone;
			this.fallbackToTextField = fallbackToTextField;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SpineAnimation : SpineAttributeBase
	{
		public SpineAnimation(string startsWith = "", string dataField = "", bool includeNone = true, bool fallbackToTextField = false) : base(startsWith, dataField, includeNone, fallbackToTextField) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SpineSkin : SpineAttributeBase
	{
		public bool defaultAsEmptyString;
		public SpineSkin(string startsWith = "", string dataField = "", bool includeNone = true, bool fallbackToTextField = false, bool defaultAsEmptyString = false) : base(startsWith, dataField, includeNone, fallbackToTextField) { this.defaultAsEmptyString = defaultAsEmptyString; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SpineEvent : SpineAttributeBase
	{
		public SpineEvent(string startsWith = "", string dataField = "", bool includeNone = true, bool fallbackToTextField = false) : base(startsWith, dataField, includeNone, fallbackToTextField) { }
	}
}
