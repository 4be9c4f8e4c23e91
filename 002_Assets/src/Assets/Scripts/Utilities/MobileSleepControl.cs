/*
 * On Awake, stops the device screen from dimming or sleeping through inactivity.
 */
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Utilities {
    public class MobileSleepControl : DJBehaviour {
        protected override void Awake() {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }
    }
}
