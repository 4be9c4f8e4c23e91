/*
 * Each LateUpdate reads the camera's orthographic size and feeds it into three inspector curves.
 * The curves set this object's uniform local scale and its local x and y position, and local z is
 * left unchanged. Running after all Update calls picks up zoom changes made that frame.
 */
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Utilities {
    public class ForegroundZoom : DJBehaviour {
        [SerializeField]
        private AnimationCurve scaleOverZoom;
        [SerializeField]
        private AnimationCurve xOverZoom;
        [SerializeField]
        private AnimationCurve yOverZoom;
        [SerializeField]
        private Camera cam;

        private void LateUpdate() {
            var cameraZoom = cam.orthographicSize;

            // Set foreground scale.
            transform.localScale = Vector3.one * scaleOverZoom.Evaluate(cameraZoom);

            // Set foreground position.
            var localPosition = transform.localPosition;
            localPosition.x = xOverZoom.Evaluate(cameraZoom);
            localPosition.y = yOverZoom.Evaluate(cameraZoom);
            transform.localPosition = localPosition;
        }
    }
}
