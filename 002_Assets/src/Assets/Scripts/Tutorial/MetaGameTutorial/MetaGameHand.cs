/*
 * Places and animates a tutorial pointer on a UI canvas, and registers it as a singleton so other
 * tutorial code can drive it. World positions are converted to canvas-local coordinates before
 * they are applied to the hand transform. Showing, hiding, pausing and killing are passed to the
 * tweening component, which scales the visual container. Visibility is read back from that
 * container's scale, so an immediate hide and a finished hide tween both count as hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using RalneVia;
using RalneVia.SingletonSystem;
using Assets.Scripts.Tutorial.Dude;

namespace Assets.Scripts.Tutorial.MetaGameTutorial
{
    public partial class MetaGameHand : DJBehaviour, Singleton
    {
        [SerializeField]
        [Space]
        [Header("UI Related")]
        private RectTransform handTransform;
        [SerializeField]
        private RectTransform canvasRectTransform;
        [SerializeField]
        private Transform handVisualContainer;
        [SerializeField]
        [Header("Testing")]
        [Space]
        private bool placeHandAtClickPosition;

        /// <summary>
        /// Cached in Awake, so every conversion uses the main camera as it was at that moment.
        /// </summary>
        private Camera mainCamera;
        private Vector2 uiOffset;

        [ComponentRef]
        private MetaGameHandTweening handTweener;
        protected override void Awake()
        {
            base.Awake();
            Singletons.Register(this);
            mainCamera = Camera.main;
        }

        /// <summary>
        /// Maps a world point to viewport space (0 to 1 on each axis), scales it by the canvas
        /// size, then subtracts half that size so the result is measured from the canvas centre. On
        /// a 1080 by 1920 canvas, viewport (0.5, 0.5) gives (0, 0) and viewport (0, 0) gives (-540,
        /// -960).
        /// </summary>
        private void MoveHandToPosition(Vector3 pos)
        {
            uiOffset = new Vector2(canvasRectTransform.sizeDelta.x / 2f, canvasRectTransform.sizeDelta.y / 2f);
            Vector2 viewportPosition = mainCamera.WorldToViewportPoint(pos);
            Vector2 proportionalPosition = new Vector2(viewportPosition.x * canvasRectTransform.sizeDelta.x, viewportPosition.y * canvasRectTransform.sizeDelta.y);
            handTransform.localPosition = proportionalPosition - uiOffset;
        }

        public void RotateHand(float angle)
        {
            handTransform.rotation = Quaternion.Euler(0, 0, angle);
        }
           
        private void Update()
        {
            //for testing
            if (Input.GetMouseButtonDown(0) && placeHandAtClickPosition)
            {
                Vector3 wp = mainCamera.ScreenToWorldPoint(Input.mousePosition);

                MoveHandToPosition(wp);

                
            }
        }

        #region Tween handling
        public void HideHand()
        {
            handTweener.HideHand();
        }

        public void ShowHand()
        {
            handTweener.ShowHand();
        }

        /// <summary>
        /// The show tween is queued and the hand is moved in the same call, so it grows at the new
        /// spot rather than the old one.
        /// </summary>
        public void ShowHand(Vector3 pos)
        {
            handTweener.ShowHand();

            MoveHandToPosition(pos);

        }

        public void HideImmediate()
        {
            handVisualContainer.localScale = Vector3.zero;
        }
        public void KillTween()
        {
            handTweener.KillTween();
        }

        public void PauseHand()
        {
            handTweener.PauseTween();
        }

        public void ResumeHand()
        {
            handTweener.ResumeTween();
        }

        /// <summary>
        /// Any nonzero x scale counts as visible, including partway through a show or hide tween.
        /// </summary>
        public bool WasVisible()
        {
            if (handVisualContainer.localScale.x == 0) return false;

            return true;
        }
        #endregion

        /// <summary>
        /// Mirrors the hand on the x axis for the left side; any other side restores the unflipped
        /// scale.
        /// </summary>
        public void FlipHand(ScreenSide side)
        {
            if (side == ScreenSide.Left)
                handTransform.localScale = new Vector3(-1,1, 1);
            else
                handTransform.localScale = new Vector3(1, 1, 1);
        }

        #region Deregister and Destroy
        private void OnDestroy()
        {
            // Skips deregistration while the app is closing.
            if (Battles.App.Closing) return;
            Singletons.Remove<MetaGameHand>();
        }
        #endregion
    }
}
