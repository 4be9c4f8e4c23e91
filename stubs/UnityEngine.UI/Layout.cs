// Stand-in for Unity UI (UnityEngine.UI) layout: groups, elements and the canvas scaler keep their settings; sizes are answered from the values set.
// A horizontal layout group lines its active children up side by side from its upper left corner (its padding, then each child at
// its size, its spacing between them), each frame, as Unity's does with its default alignment; a child that is itself a horizontal
// group is as wide as its own row.
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public interface ILayoutController { void SetLayoutHorizontal(); void SetLayoutVertical(); }
	public interface ILayoutSelfController : ILayoutController { }

	public abstract class LayoutGroup : UIBehaviour
	{
		public RectOffset padding { get; set; } = new RectOffset();
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing { get; set; }
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		RectTransform[] Row() { return transform.Children.Where(c => c.gameObject.activeSelf).OfType<RectTransform>().ToArray(); }

		float Width()
		{
			RectTransform[] row = Row();
			return padding.left + padding.right + row.Sum(c => c.GetComponent<HorizontalLayoutGroup>()?.Width() ?? c.sizeDelta.x) + spacing * Mathf.Max(0, row.Length - 1);
		}

		void LateUpdate()
		{
			float x = padding.left;
			foreach (RectTransform child in Row())
			{
				HorizontalLayoutGroup group = child.GetComponent<HorizontalLayoutGroup>();
				if (group != null) { child.sizeDelta = new Vector2(group.Width(), child.sizeDelta.y); }
				child.anchorMin = child.anchorMax = new Vector2(0, 1);
				child.anchoredPosition = new Vector2(x + child.sizeDelta.x * child.pivot.x, -(padding.top + child.sizeDelta.y * (1 - child.pivot.y)));
				x += child.sizeDelta.x + spacing;
			}
		}
	}

	public class GridLayoutGroup : LayoutGroup
	{
		public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
		public Vector2 cellSize { get; set; } = new Vector2(100, 100);
		public Vector2 spacing { get; set; }
		public Constraint constraint { get; set; }
		public int constraintCount { get; set; } = 2;
	}

	public class LayoutElement : UIBehaviour
	{
		public float minWidth { get; set; } = -1;
		public float minHeight { get; set; } = -1;
		public float preferredWidth { get; set; } = -1;
		public float preferredHeight { get; set; } = -1;
	}

	public class CanvasScaler : UIBehaviour
	{
		public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
	}

	public static class LayoutRebuilder
	{
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
		public static void MarkLayoutForRebuild(RectTransform rect) { }
	}

	public static class LayoutUtility
	{
		public static float GetMinSize(RectTransform rect, int axis) { return Size(rect, axis, false); }
		public static float GetPreferredSize(RectTransform rect, int axis) { return Mathf.Max(Size(rect, axis, false), Size(rect, axis, true)); }
		static float Size(RectTransform rect, int axis, bool preferred)
		{
			LayoutElement e = rect.GetComponents<LayoutElement>().FirstOrDefault(l => l.isActiveAndEnabled);
			float v = e == null ? -1 : preferred ? (axis == 0 ? e.preferredWidth : e.preferredHeight) : (axis == 0 ? e.minWidth : e.minHeight);
			return v >= 0 ? v : rect.sizeDelta[axis];
		}
	}
}
