/*
 * Applies a skin to every VisualSpine component on this object. The skin is either a fixed name
 * or, when team-based, the friendly or enemy skin chosen once ownership of the team origin is set.
 * A skeleton whose data has no skin by that name falls back to its data's default skin.
 */
using Assets.Scripts.Battles.Entities.Visual;
using Assets.Scripts.Battles.Teams;
using RalneVia;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Assets.Scripts.Spine
{
	public class SpineSkinSetter : DJNetworkBehaviour
	{
		[ComponentRef]
		private TeamProxy teamProxy;

		[Header("TeamRelated"), SerializeField]
		private bool setBasedOnTeam = true;

		[SpineSkin("", "skeletonDataAsset", true), SerializeField]
		private string friendlySkin = "friendly";

		[SpineSkin("", "skeletonDataAsset", true), SerializeField]
		private string enemySkin = "enemy";

		[Header("SpecificSkin")]
		[SpineSkin("", "skeletonDataAsset", true), SerializeField]
		private string specificSkin = "default";

		private VisualSpine[] visualSpines;

		protected override void Awake()
		{
			base.Awake();

			// Collected once here so that Start and the later ownership callback both work on the
			// same components.
			visualSpines = GetComponents<VisualSpine>();
		}

		private void SetSkin()
		{
			foreach (VisualSpine visual in visualSpines)
			{
				// The lookup is made per skeleton, so components with different skeleton data can
				// end up on different skins.
				if (visual.SkelAnimation.AnimationState.Data.SkeletonData.FindSkin(specificSkin) !=
					null)
				{
					visual.SkelAnimation.Skeleton.SetSkin(specificSkin);
				}
				else
				{
					Skin skin = visual.SkelAnimation.AnimationState.Data.SkeletonData.DefaultSkin;
					visual.SkelAnimation.Skeleton.SetSkin(skin);
				}
			}
		}

		private void Start()
		{
			if (setBasedOnTeam)
			{
				// The skin is applied only when ownership is set; Mine selects friendlySkin for
				// the local side and enemySkin otherwise, and the result overwrites specificSkin
				// before it is applied.
				teamProxy.Origin.OnOwnershipSet += o =>
				{
					specificSkin = teamProxy.Origin.Mine
						? friendlySkin
						: enemySkin;
					SetSkin();
				};
			}
			else
			{
				SetSkin();
			}
		}
	}
}
