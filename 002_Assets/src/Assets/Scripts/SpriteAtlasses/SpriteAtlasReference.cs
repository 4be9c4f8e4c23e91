/*
 * Serializable pair of atlas name and sprite name; every read of Sprite asks the external
 * AssetManager for the sprite again, with nothing cached.
 */
using System;
using Assets.Scripts.AssetBundles;
using RalneVia.SingletonSystem;
using UnityEngine;
using UnityEngine.U2D;

namespace Assets.Scripts.SpriteAtlasses
{
	[Serializable]
	public struct SpriteAtlasReference
	{
		public Sprite Sprite =>
			Singletons.ExternalMainInstance.Get<AssetManager>()
				.GetSpriteFromAtlas(spriteAtlasName, spriteName);

		[SerializeField]
		private string spriteAtlasName;

		[SerializeField]
		private string spriteName;
	}
}
