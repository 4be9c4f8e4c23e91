// Stand-in for Unity's event system (UnityEngine.EventSystems): pointer event data, the handler interfaces, and a UI raycast over rectangles.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left, Right, Middle }
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public InputButton button { get; set; }
		public GameObject pointerDrag { get; set; }
		public RaycastResult pointerPressRaycast { get; set; }
		public Camera pressEventCamera { get { return pointerPressRaycast.module?.eventCamera; } }
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
		public BaseRaycaster module;
		public int depth;
	}

	public abstract class BaseRaycaster : UIBehaviour
	{
		internal static readonly List<BaseRaycaster> All = new List<BaseRaycaster>();
		public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
		public abstract Camera eventCamera { get; }
		protected override void OnEnable() { base.OnEnable(); All.Add(this); }
		protected override void OnDisable() { All.Remove(this); base.OnDisable(); }
	}

	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> systems = new List<EventSystem>();
		public static EventSystem current { get { return systems.Count > 0 ? systems[systems.Count - 1] : null; } }
		public int pixelDragThreshold { get; set; } = 10;
		protected override void OnEnable() { base.OnEnable(); systems.Add(this); }
		protected override void OnDisable() { systems.Remove(this); base.OnDisable(); }
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			foreach (BaseRaycaster r in BaseRaycaster.All.ToArray()) { r.Raycast(eventData, raycastResults); }
			raycastResults.Sort((a, b) => b.depth.CompareTo(a.depth));
		}
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.EventSystems;

	public class GraphicRaycaster : BaseRaycaster
	{
		public override Camera eventCamera { get { return GetComponent<Canvas>()?.worldCamera; } }
		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			int depth = 0;
			foreach (Graphic g in GetComponentsInChildren<Graphic>())
			{
				depth++;
				RectTransform rt = g.transform as RectTransform;
				if (!g.raycastTarget || !g.isActiveAndEnabled || rt == null || !BlocksRaycasts(g.transform)) { continue; }
				// The pointer position is taken as a world point and no camera is used, which
				// matches the engine's hit test only on a screen-space overlay canvas. Depth is
				// the graphic's place in the child search, so graphics found later sort first in
				// RaycastAll.
				Vector2 local = rt.InverseTransformPoint(new Vector3(eventData.position.x, eventData.position.y, rt.position.z));
				if (rt.rect.Contains(local)) { resultAppendList.Add(new RaycastResult { gameObject = g.gameObject, module = this, depth = depth }); }
			}
		}
		static bool BlocksRaycasts(Transform t)
		{
			foreach (CanvasGroup g in t.GetComponentsInParent<CanvasGroup>()) { if (g.enabled && !g.blocksRaycasts) { return false; } }
			return true;
		}
	}
}
