/*
 * Writes a string, int or float to PlayerPrefs under the configured key. The argument's type picks
 * the overload, and PlayerPrefs.Save is not called here.
 */
using RalneVia;
using RalneVia.DJLogging;
using UnityEngine;

namespace Assets.Scripts.Utilities {
    public class PlayerPrefsSetter : DJBehaviour {
        [SerializeField]
        private string key;

        public void Insert(string value) {
            PlayerPrefs.SetString(key, value);
        }

        public void Insert(int value) {
            PlayerPrefs.SetInt(key, value);
        }

        public void Insert(float value) {
            PlayerPrefs.SetFloat(key, value);
        }
    }
}
