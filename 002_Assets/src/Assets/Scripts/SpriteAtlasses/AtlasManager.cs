/*
 * Scene singleton that holds serialized sprite atlases and looks them up by asset name. It
 * registers itself in Awake and removes that registration on destroy, unless the app is closing.
 */
using Assets.Scripts.Battles;
using Assets.Scripts.SpriteAtlasses;
using RalneVia;
using RalneVia.SingletonSystem;
using UnityEngine;
using UnityEngine.U2D;

namespace Assets.Scripts.SpriteAtlasses
{
	public class AtlasManager : DJBehaviour, Singleton
	{
		[SerializeField]
		private SpriteAtlas[] spriteAtlasses;

		public SpriteAtlas GetAtlas(string atlasName)
		{
			// Linear scan on exact name: the first match wins, and an unknown name returns null.
			foreach (SpriteAtlas spriteAtlas in spriteAtlasses)
			{
				if (spriteAtlas.name == atlasName)
					return spriteAtlas;
			}

			return null;
		}

		protected override void Awake()
		{
			base.Awake();
			Singletons.Register(this);
		}


		private void OnDestroy()
		{
			if (!App.Closing)
			{
				Singletons.Remove<AtlasManager>();
			}
		}
	}
}
