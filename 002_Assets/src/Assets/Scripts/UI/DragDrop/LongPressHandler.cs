using Assets.Scripts.Utilities;
using RalneVia;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.UI.DragDrop
{
    /// <summary>
    /// Raises OnLongPress when the pointer stays down for the UI settings' long press delay, unless the press is ended first (drag, scroll, release).
    /// </summary>
    public class LongPressHandler : DJBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public EmptyEvent OnLongPress = new EmptyEvent();

        private bool pressing;
        private float pressStart;

        public void OnPointerDown(PointerEventData eventData)
        {
            pressing = true;
            pressStart = Time.time;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            EndLongPress();
        }

        public void EndLongPress()
        {
            pressing = false;
        }

        private void Update()
        {
            if (pressing && Time.time - pressStart >= UISettings.Instance.DefaultLongPressDelay)
            {
                pressing = false;
                OnLongPress.Invoke();
            }
        }
    }
}
