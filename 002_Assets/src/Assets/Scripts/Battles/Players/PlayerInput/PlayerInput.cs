/*
 * Static helpers for pointer input. They raycast the current EventSystem at the mouse and return
 * either all hits or the first hit carrying a given component. They also convert the mouse to a
 * world point with the main camera, and give a screen position in DPI units.
 */
using System.Collections.Generic;
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.CameraComponents;
using RalneVia;
using RalneVia.SingletonSystem;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Battles.Players.PlayerInput {
    public static class PlayerInput {
        private static Camera cam;
        private static CameraManager camManager;
        /// <summary>
        /// A single shared list is returned by UIRaycast and refilled by every call, so callers
        /// must not keep it across calls.
        /// </summary>
        private static List<RaycastResult> raycastResults = new List<RaycastResult>();

        public static List<RaycastResult> UIRaycast() {
            PointerEventData eventData =
                new PointerEventData(EventSystem.current) {
                    position = Input.mousePosition
                };

            EventSystem.current.RaycastAll(eventData, raycastResults);

            return raycastResults;
        }

        public static T UIRaycast<T>() where T : Component {
            List<RaycastResult> results = UIRaycast();
            // Results come in EventSystem's sorted order, and the first one with a T component
            // wins.
            foreach (var result in results) {
                T uiComponent = result.gameObject.GetComponent<T>();
                if (uiComponent != null)
                {
                    return uiComponent;
                }
            }

            return null;
        }

        public static Vector2 MousePosition {
            get {
                // Returns zero until a CameraManager is registered. The camera is cached from
                // Camera.main on the first attempt.
                if (camManager == null) {
                    if (cam == null) {
                        cam = Camera.main;
                    }

                    if (Singletons.ExternalMainInstance.IsRegistered<CameraManager>()) {
                        camManager = Singletons.ExternalMainInstance.Get<CameraManager>();
                    } else {
                        return Vector2.zero;
                    }
                }
                
                Vector3 worldPoint = cam.ScreenToWorldPoint(Input.mousePosition);

                // The Vector3 converts to Vector2 on return, dropping z.
                return worldPoint;
            }
        }

        public static Vector2 MousePositionScreenAgnostic {
            get {
                if (cam == null) {
                    cam = Camera.main;
                }

                // Pixel position divided by DPI. At 96 DPI, (960, 540) becomes (10, 5.625).
                return Input.mousePosition / Screen.dpi;
            }
        }
    }
}
