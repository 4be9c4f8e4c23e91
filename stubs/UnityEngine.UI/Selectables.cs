// Stand-in for Unity UI (UnityEngine.UI) controls: Selectable, Button, Toggle, ToggleGroup, ScrollRect; values kept, events raised when clicked or changed through their API.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
	{
		protected enum SelectionState { Normal, Highlighted, Pressed, Selected, Disabled }
		bool m_Interactable = true, pointerDown, pointerInside;
		public Graphic targetGraphic { get; set; }
		public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }
		public bool interactable { get { return m_Interactable; } set { if (m_Interactable != value) { m_Interactable = value; Transition(); } } }
		public virtual bool IsInteractable() { return m_Interactable && GetComponentsInParent<CanvasGroup>().All(g => !g.enabled || g.interactable); }
		void Transition() { if (isActiveAndEnabled) { DoStateTransition(!IsInteractable() ? SelectionState.Disabled : pointerDown ? SelectionState.Pressed : pointerInside ? SelectionState.Highlighted : SelectionState.Normal, false); } }
		protected override void OnEnable() { base.OnEnable(); Transition(); }
		protected override void OnDisable() { pointerDown = pointerInside = false; base.OnDisable(); }
		/// <summary>
		/// Empty in this stub, so the control's look never changes; Unity applies the color tint,
		/// sprite swap or animation for the new state.
		/// </summary>
		protected virtual void DoStateTransition(SelectionState state, bool instant) { }
		public virtual void OnPointerDown(PointerEventData eventData) { pointerDown = true; Transition(); }
		public virtual void OnPointerUp(PointerEventData eventData) { pointerDown = false; Transition(); }
		public virtual void OnPointerEnter(PointerEventData eventData) { pointerInside = true; Transition(); }
		public virtual void OnPointerExit(PointerEventData eventData) { pointerInside = false; Transition(); }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
		public virtual void OnPointerClick(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) { onClick.Invoke(); } }
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		bool m_IsOn;
		ToggleGroup m_Group;
		public ToggleEvent onValueChanged = new ToggleEvent();
		public ToggleGroup group
		{
			get { return m_Group; }
			set { m_Group?.toggles.Remove(this); m_Group = value; if (isActiveAndEnabled) { Register(); } }
		}
		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value) { return; }
				bool grouped = m_Group != null && m_Group.isActiveAndEnabled;
				if (!value && grouped && !m_Group.allowSwitchOff && !m_Group.toggles.Any(t => t != this && t.isOn)) { return; }
				m_IsOn = value;
				if (value && grouped) { m_Group.NotifyToggleOn(this); }
				onValueChanged.Invoke(value);
			}
		}
		void Register() { if (m_Group != null && !m_Group.toggles.Contains(this)) { m_Group.toggles.Add(this); if (m_IsOn) { m_Group.NotifyToggleOn(this); } } }
		protected override void OnEnable() { base.OnEnable(); Register(); }
		protected override void OnDisable() { m_Group?.toggles.Remove(this); base.OnDisable(); }
		public virtual void OnPointerClick(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) { isOn = !isOn; } }
	}

	public class ToggleGroup : UIBehaviour
	{
		internal readonly List<Toggle> toggles = new List<Toggle>();
		public bool allowSwitchOff { get; set; }
		public void NotifyToggleOn(Toggle toggle)
		{
			bool allow = allowSwitchOff;
			allowSwitchOff = true;
			foreach (Toggle t in toggles.ToArray()) { if (t != toggle) { t.isOn = false; } }
			allowSwitchOff = allow;
		}
	}

	public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
		Vector2 position;
		public RectTransform content;
		public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
		/// <summary>
		/// Setting this only stores the value and raises the event here; Unity moves the content to
		/// match the new position.
		/// </summary>
		public Vector2 normalizedPosition { get { return position; } set { if (position != value) { position = value; onValueChanged.Invoke(value); } } }
		public float horizontalNormalizedPosition { get { return position.x; } set { normalizedPosition = new Vector2(value, position.y); } }
		public float verticalNormalizedPosition { get { return position.y; } set { normalizedPosition = new Vector2(position.x, value); } }
		public virtual void OnInitializePotentialDrag(PointerEventData eventData) { }
		public virtual void OnBeginDrag(PointerEventData eventData) { }
		public virtual void OnEndDrag(PointerEventData eventData) { }
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (content == null) { return; }
			// This stub adds the raw screen delta to the content; Unity converts the drag into
			// content space and applies the movement limits.
			content.anchoredPosition += eventData.delta;
			onValueChanged.Invoke(position);
		}
	}
}
