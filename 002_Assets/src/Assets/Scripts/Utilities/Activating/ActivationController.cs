/*
 * Combines all current activation requests for one subject into a single on or off result,
 * according to the subject's control mode. Default resolves to PreferDisabled, and any other
 * unhandled value throws.
 */
using System;
using System.Collections.Generic;
namespace Assets.Scripts.Utilities.Activating {
    public static class ActivationController {
        public static bool Evaluate(ActivationControl control, Dictionary<object, bool> requests) {
            if (control == ActivationControl.Default)
                control = ActivationControl.PreferDisabled; // Set the default

            switch (control) {
                case ActivationControl.PreferDisabled:
                    return PreferDisabled(requests);
                case ActivationControl.PreferEnabled:
                    return PreferEnabled(requests);
                default:
                    throw new ArgumentOutOfRangeException("control", control, null);
            }
        }

        /// <summary>
        /// Any false request wins: {A: true, B: false} gives false. An empty set would give true.
        /// </summary>
        private static bool PreferDisabled(Dictionary<object, bool> requests) {
            foreach (var request in requests) {
                if (!request.Value)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Any true request wins: {A: true, B: false} gives true. An empty set would give false.
        /// </summary>
        private static bool PreferEnabled(Dictionary<object, bool> requests) {
            foreach (var request in requests) {
                if (request.Value)
                    return true;
            }
            return false;
        }
    }
}
