/*
 * Holds the display of one shop entry. The shop fills its texts, sets either a sprite or a Spine
 * animation as the icon, stores the PurchasableItem and assigns OnClickAction, which OnClick runs
 * when the card is clicked.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using TMPro;

namespace Assets.Scripts.InAppPurchase
{
	public class ShopCard : RalneVia.DJBehaviour 
	{
		public TextMeshProUGUI itemHeader;

		public TextMeshProUGUI itemCost;

		public TextMeshProUGUI itemAmount; // How much of fill item/virtual currency is awarded

		/// <summary>
		/// Not serialized, so it is only set at runtime, by SetAnimation, and records the asset
		/// currently shown.
		/// </summary>
		[NonSerialized]
		public global::Spine.Unity.SkeletonDataAsset skeleton;

	    [FormerlySerializedAs("spineAnimation")]
	    public Assets.Scripts.Battles.Entities.Visual.VisualSpineUI iconAnimation;

		[SerializeField]
		Image itemImage;

		public Assets.Scripts.InAppPurchase.PurchasableItem PurchasableItem;

		public Action OnClickAction;

		public void OnClick()
		{
			if (OnClickAction != null)
				OnClickAction.Invoke();
		}

		/// <summary>
		/// Shows the sprite and hides the animation, so only one icon kind is active. useNativeSize
		/// resizes the Image to the sprite's own pixel size.
		/// </summary>
		public void SetImage (Sprite sprite, bool useNativeSize = false)
		{
			itemImage.gameObject.SetActive (true);
			iconAnimation.gameObject.SetActive (false);
			itemImage.sprite = sprite;

			if (useNativeSize)
				itemImage.SetNativeSize ();
		}

		/// <summary>
		/// The reverse of SetImage: shows the animation, hides the sprite and remembers the asset
		/// in skeleton.
		/// </summary>
		public void SetAnimation (global::Spine.Unity.SkeletonDataAsset skeletonDataAsset)
		{
			iconAnimation.gameObject.SetActive (true);
			itemImage.gameObject.SetActive (false);

			iconAnimation.SkeletonData = skeletonDataAsset;
			skeleton = skeletonDataAsset;
		}

		/// <summary>
		/// Acts only on the animation view, so it is meaningful after SetAnimation.
		/// </summary>
		public void SetSkin (string skinName)
		{
			iconAnimation.UpdateSkin (skinName);
		}

		public void SetAnimationState (string animationName, bool loop)
		{
			iconAnimation.SetAnimation (animationName, loop);
		}
	}
}
