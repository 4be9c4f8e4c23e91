/*
 * Singleton that shows or hides all registered debug objects together, either by a touch gesture
 * or by direct calls. It keeps a modal backing visible while any of them is active. DebugObjects
 * register themselves keyed by their toggle key.
 */
namespace Assets.Scripts.Developer.DebugDisplay {
    using Assets.Scripts.Battles;
    using System.Collections.Generic;
    using RalneVia;
    using RalneVia.SingletonSystem;
    using UnityEngine;

    public partial class DebugManager : DJBehaviour, Singleton {
        [SerializeField]
        KeyCode key;
        [SerializeField]
        int touchCount = 0;
        [SerializeField]
        GameObject modalBacking;

        /// <summary>
        /// Keyed by each DebugObject's ToggleKey; a second object with the same key is rejected.
        /// </summary>
        Dictionary<KeyCode, GameObject> debugMapping = new Dictionary<KeyCode, GameObject>();

        bool toggle;
        /// <summary>
        /// Gesture latch that is cleared after a toggle and re-armed only when no fingers are
        /// touching.
        /// </summary>
        bool allowTouchToggle = true;

        protected override void Awake() {
            base.Awake();

            Singletons.Register<DebugManager>(this);
        }

        void OnDestroy() {
            if (!App.Closing) {
                Singletons.Remove<DebugManager>();
            }
        }

        void Update() {
            // With touchCount set to 3, a three-finger touch toggles once, and holding it does
            // nothing until all fingers lift.
            if (allowTouchToggle && Input.touchCount == touchCount) {
                allowTouchToggle = false;
                Toggle();
            }

            if (!allowTouchToggle && Input.touchCount == 0) {
                allowTouchToggle = true;
            }
        }

        void Toggle() {
            toggle = !toggle;

            foreach (KeyValuePair<KeyCode, GameObject> entry in debugMapping) {
                GameObject go = entry.Value;
                go.SetActive(toggle);
            }

            // The backing follows activeInHierarchy, so an object under an inactive parent does
            // not count.
            CheckOnActiveDebugObjects();
        }

        /// <summary>
        /// Turns the backing on when any mapped object is active in the hierarchy and off
        /// otherwise, returning that result; an empty map gives false.
        /// </summary>
        public bool CheckOnActiveDebugObjects() {
            bool valueController = false;
            foreach (KeyValuePair<KeyCode, GameObject> entry in debugMapping) {
                GameObject go = entry.Value;
                if (go.activeInHierarchy == true) {
                    valueController = true;
                    modalBacking.SetActive(true);
                    break;
                }
            }
            if(valueController == false) {
                modalBacking.SetActive(false);
            }
            return valueController;

        }

        public void HideDebugObjects() {
            modalBacking.SetActive(false);
            // Resets toggle so the next gesture shows the objects again.
            toggle = false;

            foreach (KeyValuePair<KeyCode, GameObject> entry in debugMapping) {
                GameObject go = entry.Value;
                go.SetActive(false);
            }

        }

        public void ShowDebugObjects() {
            modalBacking.SetActive(true);
            toggle = true;

            foreach (KeyValuePair<KeyCode, GameObject> entry in debugMapping) {
                GameObject go = entry.Value;
                go.SetActive(true);
            }
        }

        public void Register(DebugObject debugObj) {
            GameObject obj = debugObj.RegisteredObject;
            KeyCode code = debugObj.ToggleKey;

            if (!debugMapping.ContainsKey(code)) {
                debugMapping.Add(code, obj);
            } else {
                // This only logs; the first object keeps the key.
                Debug.LogError("Already Mapped the KeyCode : " + code);
            }
        }

        public void UnRegister(DebugObject debugObj) {
            KeyCode code = debugObj.ToggleKey;

            if (debugMapping.ContainsKey(code)) {
                debugMapping.Remove(code);
            } else {
                Debug.LogError("Keycode : " + code + " was never mapped to a debug object");
            }
            // Re-check so the backing hides if the removed object was the last one showing.
            CheckOnActiveDebugObjects();
        }

    }
}
