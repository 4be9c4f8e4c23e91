using System;

namespace Assets.Scripts.Utilities {
    public static class DelegateExtensions {
        /// <summary>
        /// A delegate can be called when it is set and its target, if a Unity object, is not destroyed
        /// </summary>
        public static bool IsInvokable(this Delegate del) {
            if (del == null) {
                return false;
            }
            UnityEngine.Object target = del.Target as UnityEngine.Object;
            // A null target means a static method or a non-Unity object. Unity's == reports
            // destroyed objects as null.
            return ReferenceEquals(target, null) || target != null;
        }
    }
}
