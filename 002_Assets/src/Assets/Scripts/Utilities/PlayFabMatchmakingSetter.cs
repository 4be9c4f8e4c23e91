/*
 * Binds a UI Toggle to a DeveloperOption. Awake copies the option's value into the toggle, and
 * ToggleChanged writes the toggle's new value back.
 */
using Assets.Scripts.Developer;
using RalneVia;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Utilities {
    public class PlayFabMatchmakingSetter : DJBehaviour {
        [SerializeField]
        private DeveloperOption obj;

        [SerializeField]
        private Toggle toggle;

        protected override void Awake() {
            base.Awake();
            toggle.isOn = obj.Value;
        }

        public void ToggleChanged(bool value) {
            obj.Value = value;
        }
    }
}
