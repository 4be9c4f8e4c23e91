/*
 * Scrolls the MeshRenderer's main texture offset by offsetToAdd per second each Update. It then
 * pulls each axis back toward the range -1 to 1.
 */
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Utilities {
    public partial class MeshRendererOffsetAnimator : DJBehaviour {
        [ComponentRef]
        private new MeshRenderer renderer;

        [SerializeField]
        private Vector2 offsetToAdd;

        /// <summary>
        /// Shifts by one unit at most once per call, so -1.2 becomes -0.2 and 2.5 becomes 1.5.
        /// </summary>
        private float Clamp(float value) {
            if (value < -1f) {
                value++;
            }
            else if (value > 1f) {
                value--;
            }

            return value;
        }

        private void Update() {
            renderer.material.mainTextureOffset = renderer.material.mainTextureOffset + offsetToAdd * Time.deltaTime;

            var offset = renderer.material.mainTextureOffset;
            offset.x = Clamp(offset.x);
            offset.y = Clamp(offset.y);
            renderer.material.mainTextureOffset = offset;
        }
    }
}
