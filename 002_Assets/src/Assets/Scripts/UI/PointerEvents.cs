/*
 * Re-raises pointer down and up as C# events, but only when a UI raycast for PointerEvents returns
 * this instance. Any other handler that receives the callback stays quiet.
 */
using System;
using Assets.Scripts.Battles.Players.PlayerInput;
using RalneVia;
using RalneVia.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.UI
{
    public class PointerEvents : DJBehaviour,
        IPointerDownHandler, IPointerUpHandler
    {
        public event Action<PointerEventData> PointerUp;
        public event Action<PointerEventData> PointerDown;

        public void OnPointerUp(PointerEventData eventData)
        {
            if (PlayerInput.UIRaycast<PointerEvents>() == this)
            {
                PointerUp.Fire(eventData);
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (PlayerInput.UIRaycast<PointerEvents>() == this)
            {
                PointerDown.Fire(eventData);
            }
        }
    }
}
