/*
 * On Awake, resolves the referenced atlas sprite and assigns it to this object's SpriteRenderer,
 * or to its UI Image when there is no renderer; if neither is present it logs an error with the
 * hierarchy path.
 */
using RalneVia;
using RalneVia.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.SpriteAtlasses
{
	public class GraphicSetter : DJBehaviour
	{
		[SerializeField]
		private SpriteAtlasReference spriteReference;

		protected override void Awake()
		{
			base.Awake();

			Sprite spriteToApply = spriteReference.Sprite;

			if (GetComponent<SpriteRenderer>())
			{
				GetComponent<SpriteRenderer>().sprite = spriteToApply;
			}
			else if (GetComponent<Image>())
			{
				GetComponent<Image>().sprite = spriteToApply;
			}
			else LogError("Graphic type not supported on %.", gameObject.GetHierarchyPath());
		}
	}
}
