/*
 * Debug tool in which number keys 0 to 9 play the Spine animation states set in the inspector
 * through the attached SpinePlayer. If enabled, it also spawns a canvas that lists each state
 * beside its key index. Awake builds that canvas first and then, if a skeleton data asset is
 * assigned, swaps it into the SkeletonAnimation and reinitializes it. Update maps a newly pressed
 * digit key to the state at the same index.
 */
using System.Text;
using Assets.Scripts.Battles.Towers;
using RalneVia;
using Spine.Unity;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Spine
{
	[RequireComponent(typeof(SpinePlayer))]
	[RequireComponent(typeof(SkeletonAnimation))]
	public partial class SpineSequenceTester : DJBehaviour
	{
		[ComponentRef]
		private SkeletonAnimation skeletonAnimation;

		[ComponentRef]
		private SpinePlayer spinePlayer;

		[SerializeField]
		private SpineAnimationState[] spineStates;

		[SerializeField]
		private bool showDebugCanvas;

		[SerializeField]
		private GameObject debugCanvasPrefab;

		private GameObject debugCanvas;

		[SerializeField]
		private SkeletonDataAsset skeletonDataAsset;

		private TextMeshProUGUI sequenceNamesText;

		/// <summary>
		/// Index i pairs digit key i with spineStates[i], so only the first ten states can be
		/// reached from the keyboard.
		/// </summary>
		private KeyCode[] key = {
			KeyCode.Alpha0, KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3,
			KeyCode.Alpha4, KeyCode.Alpha5, KeyCode.Alpha6, KeyCode.Alpha7, KeyCode.Alpha8,
			KeyCode.Alpha9
		};

		protected override void Awake()
		{
			base.Awake();

			if (showDebugCanvas)
				GenerateDebugCanvas();

			// Assign stuff if the skeleton data asset has been set.
			if (skeletonDataAsset != null)
				GenerateSelf();
		}

		private void GenerateSelf()
		{
			skeletonAnimation.skeletonDataAsset = skeletonDataAsset;
			// Rebuilds the skeleton so that the newly assigned data asset takes effect.
			skeletonAnimation.Initialize(true);
		}

		private void GenerateDebugCanvas()
		{
			debugCanvas =
				Instantiate(debugCanvasPrefab, Vector3.zero, Quaternion.identity);
			sequenceNamesText =
				debugCanvas.GetComponentInChildren<TextMeshProUGUI>();

			StringBuilder stringBuilder = new StringBuilder();
			// Each line is the index, a colon and the state name, which matches the digit key that
			// plays it; the third state, for example, is listed under "2: ".
			for (int i = 0; i < spineStates.Length; i++)
			{
				stringBuilder.Append(i + ": ");
				stringBuilder.Append(spineStates[i].name);
				stringBuilder.Append("\n");
			}

			sequenceNamesText.text = stringBuilder.ToString();
		}

		// Update is called once per frame
		private void Update()
		{
			// Frames with no new key press skip the per-key scan entirely.
			if (Input.anyKeyDown)
			{
				// The loop is bounded by both arrays, so with fewer than ten states the extra
				// digit keys do nothing; the break plays only the lowest-index key pressed in this
				// frame.
				for (int i = 0; i < key.Length && i < spineStates.Length; i++)
				{
					if (Input.GetKeyDown(key[i]))
					{
						spinePlayer.SetAnimation(spineStates[i]);
						break;
					}
				}
			}
		}
	}
}
