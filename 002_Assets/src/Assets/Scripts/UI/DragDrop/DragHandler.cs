/*
 * Decides, for each drag gesture on an item, whether the item drags itself or passes the gesture
 * to an enclosing ScrollRect. The pointer-down position is stored, and at begin drag the direction
 * from it is compared with TargetDirection. Below ProxyDot, the begin, drag and end calls go to
 * the scroll view. Otherwise they raise OnDragStart, OnDragEvt and OnDragEnd, which DragView
 * subscribes to. DragChecker components on the same object enable or disable the handler whenever
 * their state changes.
 */
using RalneVia;
using ZALNOZA.ZALROVIO;
using System;
using Assets.Scripts.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using RalneVia.Utils;

namespace Assets.Scripts.UI.DragDrop
{
    public partial class DragHandler : DJBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IInitializePotentialDragHandler, IPointerDownHandler
    {
        public bool ProxyEnabled { get; set; }
        /// <summary>
        /// A threshold on the cosine between drag direction and TargetDirection when that is a unit
        /// vector. With 0.5, a drag more than 60 degrees off target goes to the scroll view.
        /// </summary>
        public float ProxyDot { get; set; }
        public Vector2 TargetDirection { get; set; }

        public PointerEvent OnDragStart;
        public PointerEvent OnDragEnd;
        [Tooltip("Called when the DragView finishes animating")]
        public EmptyEvent OnDragEndAnimation;
        public event Action<PointerEventData> OnDragEvt;
        
        private DragChecker[] checkers;
        private ScrollRect parent;

        /// <summary>
        /// Decided once at begin drag and kept for the rest of the gesture, so drag and end follow
        /// the same route as begin.
        /// </summary>
        private bool proxying;
        private Vector2 pointerDownPosition;

        [ComponentRef] private Button button;

        protected override void Awake()
        {
            base.Awake();

            parent = GetComponentInParent<ScrollRect>();
            checkers = GetComponents<DragChecker>();

            foreach (DragChecker checker in checkers)
            {
                checker.OnDragStateChanged += this.EvaluateCheckers;
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // Exiting and disabling the button keeps it from staying highlighted or reacting while
            // the item is dragged. It is re-enabled in OnEndDrag on either route.
            if (button != null)
            {
                button.OnPointerExit(eventData);
                button.enabled = false;
            }

            // If the pointer has not moved, the normalized vector is zero and the dot is 0, which
            // proxies whenever ProxyDot is above 0.
            var dir = (eventData.position - pointerDownPosition).normalized;
            var dot = Vector2.Dot(dir, TargetDirection);

            // Without a parent ScrollRect the item always drags itself.
            if (dot < ProxyDot && parent != null)
            {
                proxying = true;
                parent.OnBeginDrag(eventData);
                return;
            }

            proxying = false;
            OnDragStart.Invoke(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (proxying)
            {
                parent.OnDrag(eventData);
            }
            else
            {
                OnDragEvt.Fire(eventData);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (button != null)
            {
                button.enabled = true;
            }

            if (proxying)
            {
                parent.OnEndDrag(eventData);
            }
            else
            {
                OnDragEnd.Invoke(eventData);
            }
        }

        /// <summary>
        /// One refusing checker disables the handler, and a disabled behaviour receives no
        /// event-system callbacks. With no checkers, the handler is enabled.
        /// </summary>
        public void EvaluateCheckers()
        {
            foreach (DragChecker checker in checkers)
            {
                if (!checker.CanDrag())
                {
                    enabled = false;
                    return;
                }
            }

            enabled = true;
        }

        /// <summary>
        /// Forwarded whenever there is a parent, since the proxy decision is only made later in
        /// OnBeginDrag.
        /// </summary>
        public void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (parent != null)
            {
                parent.OnInitializePotentialDrag(eventData);
            }
        }
        public void OnPointerDown(PointerEventData eventData)
        {
            pointerDownPosition = eventData.position;
        }
    }

    /// <summary>
    /// A concrete non-generic subclass so Unity can serialize the event fields that use it.
    /// </summary>
    [Serializable]
    public class PointerEvent : SerializableEvent<PointerEventData>
    {
    }
}
