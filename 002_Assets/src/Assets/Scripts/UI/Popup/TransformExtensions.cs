/*
 * Extension that sets only the x of a transform's local position.
 */
using UnityEngine;

namespace RalneVia {
    public static class TransformExtensions {
        public static void SetLocalX(this Transform transform, float x) {
            var position = transform.localPosition;
            // localPosition gives a copy, so the change counts only once it is written back.
            position.x = x;
            transform.localPosition = position;
        }
    }
}
