/*
 * Sets a RectTransform's anchored position to a fraction of a reference size: the size of
 * targetOverride if one is assigned, otherwise the size of this object's own rect. The x and y of
 * the position are driven through a DrivenRectTransformTracker, which locks them in the inspector.
 * They are recomputed on enable, Awake, Start, one frame after Start, after animation and whenever
 * the ratios change, including in edit mode.
 */
using RalneVia;
using RalneVia.Utils;
using UnityEngine;

namespace Assets.Scripts.UI {
    [ExecuteInEditMode]
    public partial class RatioMove : DJUIBehaviour {
        [SerializeField] private RectTransform targetOverride;
        [SerializeField] private Vector3 ratioOffset;
        
        [System.NonSerialized]
        private RectTransform rect;
        [System.NonSerialized]
        private DrivenRectTransformTracker tracker;

        public Vector3 RatioOffset
        {
            get => ratioOffset;
            set
            {
                ratioOffset = value;
                UpdatePosition();
            }
        }
        public float RatioY
        {
            set
            {
                ratioOffset.y = value;
                UpdatePosition();
            }
        }
        public float RatioX
        {
            set
            {
                ratioOffset.x = value;
                UpdatePosition();
            }
        }

        protected override void OnDisable() {
            base.OnDisable();
            tracker.Clear();
        }

        protected override void OnEnable() {
            base.OnEnable();
            UpdatePosition();
        }

        protected override void Awake() {
            rect = GetComponent<RectTransform>();
            UpdatePosition();
        }

        protected override void Start() {
            base.Start();
            UpdatePosition();
            this.StartCoroutine(UpdateDelay());
        }
        
        private System.Collections.IEnumerator UpdateDelay() {
            // Waiting one frame picks up a reference size that layout changes after Start.
            yield return null;
            UpdatePosition();
        }

        protected override void OnDidApplyAnimationProperties() {
            UpdatePosition();
        }

        private void UpdatePosition() {
            RectTransform parentRect = rect;
            if (targetOverride != null)
                parentRect = targetOverride;
                
            // Guards calls that arrive before Awake has cached the rect, such as setting a ratio
            // property.
            if (rect == null)
                return;

            // Example: a 400 x 200 reference with a ratio of (0.5, -0.25, z) gives an anchored
            // position of (200, -50); z is ignored.
            var size = parentRect.rect.size;
            size.x *= ratioOffset.x;
            size.y *= ratioOffset.y;
            
            tracker.Clear();
            tracker.Add(this, rect,
                DrivenTransformProperties.AnchoredPositionX |
                DrivenTransformProperties.AnchoredPositionY
            );
            rect.anchoredPosition = size;
        }
    }
}
