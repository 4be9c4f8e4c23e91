/*
 * Splits its own rect into equal horizontal bands stacked from top to bottom, one per child, by
 * rewriting each child's anchors. It reruns on enable, on start, after animation, on resize, on
 * reparenting and from the context menu.
 */
using RalneVia;
using UnityEngine;
namespace Assets.Scripts.UI {
    public class VerticalAnchorGroup : DJUIBehaviour {
        protected override void OnEnable() {
            UpdateSize();
        }
        protected override void Start() {
            UpdateSize();
        }
        protected override void OnDidApplyAnimationProperties() {
            UpdateSize();
        }
        protected override void OnRectTransformDimensionsChange() {
            UpdateSize();
        }
        protected override void OnTransformParentChanged() {
            UpdateSize();
        }
        private void ForceUpdate() {
            UpdateSize();
        }

        [ContextMenu("Update")]
        private void UpdateSize() {
            // Anchors are fractions of this rect's height. With 4 children cellHeight is 0.25, so
            // child 1 spans anchors 0.5 to 0.75. With no children the loop never runs.
            var cellHeight = 1f / transform.childCount;
            for (int i = 0; i < transform.childCount; i++) {
                var childRect = transform.GetChild(i).GetComponent<RectTransform>();

                childRect.anchorMax = new Vector2(1f, 1f - i * cellHeight);
                childRect.anchorMin = new Vector2(0f, 1f - (i + 1) * cellHeight);

                // A zero position and size delta make each child fill exactly its anchor band.
                childRect.anchoredPosition = Vector2.zero;
                childRect.sizeDelta = Vector2.zero;
            }
        }
    }
}
