/*
 * Drives the camera's orthographic size toward ZoomTarget every LateUpdate. When a target
 * transform is set, it also keeps that transform fixed on screen during the zoom, or pans toward a
 * map edge instead. SetZoomAroundTransform starts a zoom around a transform, and EndZooming resets
 * position, zoom and panning to the map's normal view. Panning direction and inset bounds follow
 * CameraFlipSetting.Flip.
 */
namespace Assets.Scripts.Battles.CameraComponents
{
    using Assets.Scripts.Battles.CameraComponents.Flipping;
    using RalneVia;
    using UnityEngine;
    using UnityEngine.Networking;

    /// <summary>
    /// This class is intended to allow for zooming in a camera on an interest point.
    /// Open perspective edge panning is also supported.
    /// </summary>
    public partial class CameraZoom : DJBehaviour
    {
        [ComponentRef]
        private Camera sceneCamera;

        [ComponentRef]
        private CameraLerp lerp;

        [SingletonRef]
        private MapData mapData;

        [SerializeField]
        private float lerpSpeed = 5.0f;

        [SerializeField]
        private float powerZoomModifier = 0.1f;

        /// <summary>
        /// Will perform edge panning towards the map edges based on the zoom target
        /// </summary>
        [SerializeField]
        private float edgePanModifier = 5.0f;

        /// <summary>
        /// Distance will define where the camera will stop moving if an edge is hit
        /// </summary>
        [SerializeField]
        private float edgeDistance = 5.0f;

        /// <summary>
        /// The initial 10 is stored directly, not through the ZoomTarget setter, so it is not
        /// aspect-adjusted.
        /// </summary>
        private float _zoomTarget = 10f;

        /// <summary>
        /// Set to true to perform edge panning
        /// </summary>
        private bool isEdgePanning;

        private Vector2 edgePanOffset;

        private Transform targetTransform;

        /// <summary>
        /// In other words, the camera's orthographic size.
        /// Is modified by the screen aspect ratio.
        /// </summary>
        public float ZoomTarget
        {
            // Returns the aspect-adjusted value, so callers must assign raw zoom values and must
            // not adjust them themselves.
            get { return this._zoomTarget; }
            set
            {
                this._zoomTarget = GetAspectModifiedZoom(value);
            }
        }

        public static float GetAspectModifiedZoom(float zoom)
        {
            return zoom * ((float)Screen.height / Screen.width);
        }

        private void LateUpdate()
        {
            // With no target, only the zoom is lerped and the position is left to CameraLerp.
            if (this.targetTransform != null)
            {
                if (this.isEdgePanning)
                {
                    // The edge-pan offset is handed to CameraLerp, so the camera moves toward it
                    // smoothly instead of snapping.
                    this.lerp.TargetPosition = this.edgePanOffset;
                    this.DoZoomLerp();
                }
                else
                {
                    // Make sure to save the distance BEFORE lerping as it shifts the offset post-move
                    Vector3 targetStart = this.sceneCamera.WorldToScreenPoint(this.targetTransform.position);
                    this.DoZoomLerp();
                    // Converts the old screen point back to world space after the zoom step. The
                    // difference from the target's real position is how far the target drifted on
                    // screen. Subtracting it and snapping cancels the drift, so the target stays
                    // at the same screen spot.
                    Vector3 postLerp = this.sceneCamera.ScreenToWorldPoint(targetStart);
                    Vector3 offset = postLerp - this.targetTransform.position;
                    
                    // The horizontal correction is negated when the view is flipped, matching the
                    // reversed horizontal comparisons in CalculatePanOffset.
                    offset.x *= CameraFlipSetting.Flip ? -1 : 1;
                    this.lerp.TargetPosition -= (Vector2)offset;
                    this.lerp.SnapToTarget();
                }
            }
            else
            {
                this.DoZoomLerp();
            }
        }

        private void DoZoomLerp()
        {
            this.sceneCamera.orthographicSize = Mathf.Lerp(this.sceneCamera.orthographicSize, this.ZoomTarget, this.lerpSpeed * Time.deltaTime);
        }

        public void SetZoomAroundTransform(float value, Transform origin)
        {
            // The pan offset is computed only when panning is not already active, so the first
            // call fixes the direction until EndZooming clears it.
            bool activeEdgePanning = this.isEdgePanning;

            if (activeEdgePanning == false)
            {
                // For example, an unflipped origin left of the inset minimum gives (-1, 0) * 5 =
                // (-5, 0), which turns panning on. A (0, 0) result leaves panning off.
                this.edgePanOffset = this.CalculatePanOffset(origin.position) * this.edgePanModifier;
                this.isEdgePanning = this.edgePanOffset.sqrMagnitude > 0;
            }

            this.targetTransform = origin;

            //Since pure zoom does not have the concept of modifying by screen ratio, must do so here
            float zoomModifiedValue = this.mapData.NormalZoomLevel + value * this.powerZoomModifier;
            float aspectAdjustedZoom = CameraZoom.GetAspectModifiedZoom(zoomModifiedValue);

            // Both sides of the comparison are aspect-adjusted, so zoom only ever grows here. The
            // raw value is assigned because the setter applies the aspect factor again.
            if (aspectAdjustedZoom > this.ZoomTarget)
            {
                this.ZoomTarget = zoomModifiedValue;
            }
        }

        public void EndZooming()
        {
            // Without map data or an active network client, the call does nothing and the current
            // zoom and pan stay as they are.
            if (this.mapData == null)
            {
                return;
            }

            if (NetworkClient.active == false)
            {
                return;
            }

            this.isEdgePanning = false;
            this.lerp.TargetPosition = Vector2.zero;
            this.ZoomTarget = this.mapData.NormalZoomLevel;
            this.targetTransform = null;
        }

        /// <summary>
        /// Returns -1, 0 or 1 on each axis, depending on whether pos lies outside the visible
        /// screen area inset by edgeDistance.
        /// </summary>
        private Vector2 CalculatePanOffset(Vector2 pos)
        {
            Vector3 offset = Vector3.one * this.edgeDistance;
            
            if (CameraFlipSetting.Flip)
            {
                // With Flip set, the horizontal inset is negated and the x comparisons below are
                // reversed. This matches the screen's left corner mapping to the larger world x.
                offset.x *= -1;
            }
            
            Vector2 minimum = this.sceneCamera.ScreenToWorldPoint(Vector2.zero) + offset;
            
            Vector2 maximum = this.sceneCamera.ScreenToWorldPoint(new Vector2(Screen.width, Screen.height)) - offset;
            
            // Scene-view markers for the two inset corners, shown for 10 seconds.
            Debug.DrawLine(minimum, minimum + Vector2.one, Color.blue, 10);
            Debug.DrawLine(maximum, maximum + Vector2.one, Color.green, 10);
            
            bool leftExceed;
            bool rightExceed;
            
            if (CameraFlipSetting.Flip)
            {
                leftExceed = pos.x > minimum.x;
                rightExceed = pos.x < maximum.x;
            }
            else
            {
                leftExceed = pos.x < minimum.x;
                rightExceed = pos.x > maximum.x;
            }
            
            // Going by the code, a y above the inset maximum gives vertical +1, and a y below the
            // inset minimum gives -1.
            bool bottomExceed = pos.y > maximum.y;
            bool topExceed = pos.y < minimum.y;
            
            float horizontal = 0;

            if (leftExceed)
            {
                horizontal = -1;
            }
            else if (rightExceed)
            {
                horizontal = 1;
            }
            
            float vertical = 0;
            
            if (bottomExceed)
            {
                vertical = 1;
            }
            else if (topExceed)
            {
                vertical = -1;
            }
            
            return new Vector2(horizontal, vertical);
        }
    }
}
