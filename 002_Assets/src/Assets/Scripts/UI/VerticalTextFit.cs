/*
 * Keeps a TextMeshPro font size proportional to its own rect's height, or its width depending on
 * scaleAxis, and also runs in edit mode. Every lifecycle and layout callback funnels into
 * UpdateSize. UpdateSize writes the font size and rebuilds the parent layout only when the rounded
 * size actually changes.
 */
using System;
using Assets.Scripts.UI;
using RalneVia;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace Assets.Scripts.UI {
    [ExecuteInEditMode]
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class VerticalTextFit : DJUIBehaviour {
        /// <summary>
        /// Assigned in Awake; until then UpdateSize returns early.
        /// </summary>
        private RectTransform rect;
        private TextMeshProUGUI text;

        [SerializeField]
        private float ratio = 0.5f;

        [SerializeField]
        private RectTransform.Axis scaleAxis = RectTransform.Axis.Vertical;

        /// <summary>
        /// NonSerialized, so it starts at 0 on each load and any nonzero first size gets applied.
        /// </summary>
        [NonSerialized]
        private int previousSize;

        /// <summary>
        /// Setting Ratio recomputes the font size immediately.
        /// </summary>
        public float Ratio {
            get { return ratio; }
            set {
                ratio = value;
                ForceUpdate();
            }
        }

        protected override void Awake() {
            rect = GetComponent<RectTransform>();
            text = GetComponent<TextMeshProUGUI>();
            UpdateSize();
        }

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

        private void UpdateSize() {
            if (rect == null)
                return;

            var size = scaleAxis == RectTransform.Axis.Horizontal ? rect.rect.width : rect.rect.height;

            // For example, a height of 37 with a ratio of 0.5 gives 18.5, which RoundToInt rounds
            // to the even value 18.
            var fontSize = Mathf.RoundToInt(size * ratio);

            // Skipping unchanged sizes stops repeated callbacks from forcing a layout rebuild
            // every time.
            if (fontSize == previousSize) return;

            previousSize = fontSize;

            text.fontSize = fontSize;

            // Rebuilds the parent's layout at once, so layout groups react to the new text size
            // this frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent.GetComponent<RectTransform>());
        }
    }
}
