/*
 * Check invokes onHas when PlayerPrefs holds the configured key and onDoesntHave otherwise. Only
 * the key's presence is tested, whatever type of value it holds.
 */
using RalneVia;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Utilities {
    public class PlayerPrefsKeyCheck : DJBehaviour {
        [SerializeField]
        private string key;

        [SerializeField]
        private UnityEvent onHas;

        [SerializeField]
        private UnityEvent onDoesntHave;

        public void Check() {
            if (PlayerPrefs.HasKey(key)) {
                onHas.Invoke();
            }
            else {
                onDoesntHave.Invoke();
            }
        }
    }
}
