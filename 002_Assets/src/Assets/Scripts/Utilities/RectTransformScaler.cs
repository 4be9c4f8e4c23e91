using UnityEngine;

namespace Assets.Scripts.Utilities
{
	/// <summary>
	/// This puts the UITransform.sizeDelta to be a multiple of its parent's UITransform.sizeDelta
	/// I'm sure this would be available for editor manipulation but I'll be damned if I can find
	/// it. This will be updated on awake (so before gets it might be 0, 0).
	/// </summary>
	[ExecuteInEditMode]
	public class RectTransformScaler : RalneVia.DJBehaviour
	{
		[SerializeField] private float size;

		/// <summary>
		/// The parent's height sets both width and height, so the result is square. Example: parent
		/// height 200, size 0.25 gives 50 x 50.
		/// </summary>
		private void UpdateSize()
		{
			var rectTransform = GetComponent<RectTransform>();
			// Without a parent the size is left unchanged.
			if (rectTransform.parent != null)
			{
				var parentCanvas = rectTransform.parent.GetComponent<RectTransform>();
				var xSize = (parentCanvas.sizeDelta.y) * size;
				rectTransform.sizeDelta = new Vector2(xSize, xSize);
			}
		}

		/// <summary>
		/// Size is set only here, so a later parent resize is not followed. ExecuteInEditMode also
		/// runs this in the editor.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			UpdateSize();
		}
	}
}
