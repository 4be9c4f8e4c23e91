/*
 * A floating view that stands in for a dragged item, follows the pointer and snaps onto accepting
 * targets. Items registered through RegisterItem drive BeginDrag, Drag and TryEndDrag through
 * their DragHandler events. Update blends the offset pointer position with a smoothed target using
 * controlFade. The view follows the pointer while dragging, leans toward a target within
 * snapRadius, and moves fully onto its target while snapping. Release near a target ends the drag
 * there, and otherwise CancelDrag glides back to the origin first. After hideAnimationTime the
 * view raises OnEndDragAnimation and deactivates itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RalneVia;
using UnityEngine;
using UnityEngine.EventSystems;
using ZALNOZA.ZALROVIO;

namespace Assets.Scripts.UI.DragDrop
{
    public partial class DragView : DJBehaviour
    {
        /// <summary>
        /// Compared in squared form in GetClosest.
        /// </summary>
        [Tooltip("Distance from the center of this item to snappable items to start snapping.")] [SerializeField]
        private float snapRadius;

        [Tooltip("Speed to lerp to the target position while snapping or cancelling.")] [SerializeField]
        private float lerpSpeed;

        [Tooltip("Balance between dragging and snapping while in the snapPreview (hovering above a snap) state. See summary.")]
        [SerializeField]
        private float snappingControlFade;

        [Tooltip("Speed to lerp between snap control fade. See summary.")] [SerializeField]
        private float controlFadeLerp;

        [Tooltip("Delay to allow animations to play out before hiding outself.")] [SerializeField]
        private float hideAnimationTime;

        [ComponentRef] private RectTransform rect;

        /// <summary>
        /// snapTargets holds every registered target. currentSnapTargets is rebuilt at each
        /// BeginDrag with only those whose AcceptsSnap accepts the dragged origin.
        /// </summary>
        private List<SnapTarget> snapTargets;
        private List<SnapTarget> currentSnapTargets;

        public float HideAnimationTime => hideAnimationTime;
        public GameObject Origin { get; private set; }

        public SerializableEvent<GameObject> OnBeginDrag = new SerializableEvent<GameObject>();
        public SerializableEvent<GameObject> OnEndDrag = new SerializableEvent<GameObject>();
        public SerializableEvent<GameObject> OnEndDragAnimation = new SerializableEvent<GameObject>();

        /// <summary>
        /// Origin position minus grab point, so the view keeps the spot where the item was grabbed
        /// instead of centring on the pointer.
        /// </summary>
        private Vector2 offset;
        private Vector2 positionTarget;
        private Vector2 lerpedTarget;
        private Vector2 currentMouse;
        /// <summary>
        /// A blend weight where 0 puts the view at currentMouse and 1 puts it at lerpedTarget.
        /// </summary>
        private float controlFade;

        private SnapState snapState;

        protected override void Awake()
        {
            base.Awake();

            snapTargets = new List<SnapTarget>();
            currentSnapTargets = new List<SnapTarget>();

            // Hidden until the first drag begins.
            gameObject.SetActive(false);
        }

        private void BeginDrag(PointerEventData data)
        {
            // A drag that starts while the view is still shown, for example during HideTimer,
            // first fires the previous origin's drag-end animation. StopAllCoroutines then drops
            // that pending HideTimer or CancelDrag.
            if (gameObject.activeInHierarchy)
            {
                FinishOrigin();
            }

            gameObject.SetActive(true);
            StopAllCoroutines();

            Origin = data.pointerDrag;

            currentSnapTargets.Clear();

            foreach (SnapTarget snapTarget in snapTargets)
            {
                if (snapTarget.AcceptsSnap(Origin))
                {
                    currentSnapTargets.Add(snapTarget);
                }
            }

            RectTransform originRect = Origin.GetComponent<RectTransform>();

            rect.sizeDelta = originRect.sizeDelta;

            var mouse = GetMouse(data);
            var origPos = (Vector2)originRect.position;

            offset = origPos - mouse;
            // Equals origPos, so the view starts exactly over the origin.
            transform.position = mouse + offset;

            positionTarget = mouse;
            lerpedTarget = mouse;

            controlFade = 0;
            snapState = SnapState.Dragging;
            OnBeginDrag.Invoke(Origin);
        }

        private void Drag(PointerEventData data)
        {
            positionTarget = GetMouse(data) + offset;
            // Holds the unsnapped position that includes the grab offset, which Update follows
            // while controlFade is low.
            currentMouse = positionTarget;

            var closest = GetClosest(positionTarget);

            if (closest != null)
            {
                snapState = SnapState.SnapPreviewing;
                // While previewing, the target becomes the snap object's own position instead of
                // the pointer.
                positionTarget = closest.transform.position;
            }
            else
            {
                snapState = SnapState.Dragging;
            }
        }

        private void Update()
        {
            // Both lerps are scaled by frame time. With lerpSpeed 10 at 60 fps, lerpedTarget
            // closes about a sixth of the remaining gap each frame.
            controlFade = Mathf.Lerp(controlFade, GetControlFadeTarget(), controlFadeLerp * Time.deltaTime);
            lerpedTarget = Vector2.Lerp(lerpedTarget, positionTarget, lerpSpeed * Time.deltaTime);

            // For example, with snappingControlFade 0.3 while previewing, the view settles 30% of
            // the way from the pointer toward the snap target.
            transform.position = Vector2.Lerp(currentMouse, lerpedTarget, controlFade);
        }

        private float GetControlFadeTarget()
        {
            switch (snapState)
            {
                case SnapState.Dragging:
                    return 0.0f;
                case SnapState.SnapPreviewing:
                    return snappingControlFade;
                case SnapState.Snapping:
                    return 1.0f;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private GameObject GetClosest(Vector2 position)
        {
            // Seeding with the squared radius admits only targets strictly inside snapRadius and
            // avoids square roots. On a tie, the earlier target in the list is kept.
            float closest = snapRadius * snapRadius;
            SnapTarget closestTarget = null;

            foreach (SnapTarget snapTarget in currentSnapTargets)
            {
                var dist = Vector2.SqrMagnitude(position - snapTarget.Position);

                if (dist < closest)
                {
                    closest = dist;
                    closestTarget = snapTarget;
                }
            }

            if (closestTarget != null)
            {
                return closestTarget.GameObject;
            }

            return null;
        }

        private void TryEndDrag(PointerEventData data)
        {
            // Uses the same test as Drag on the release position, so a target previewed at release
            // is where the drag ends.
            var endObject = GetClosest(GetMouse(data) + offset);

            if (endObject == null)
            {
                StartCoroutine(CancelDrag());

                return;
            }

            EndDrag(endObject);
        }

        private IEnumerator CancelDrag()
        {
            snapState = SnapState.Snapping;

            // positionTarget is reset every frame, so the view follows the origin even if it
            // moves. The loop ends once the view is within 0.02 world units of it.
            float epsilon = 0.02f;

            while (Vector2.Distance(transform.position, Origin.transform.position) > epsilon)
            {
                positionTarget = Origin.transform.position;

                yield return null;
            }

            // A cancelled drag still ends through EndDrag, with the origin itself as the end
            // object.
            EndDrag(Origin);
        }

        private void EndDrag(GameObject endObject)
        {
            // Setting Snapping lets Update move the view fully onto positionTarget, which is still
            // the target last chosen in Drag, while HideTimer runs.
            StartCoroutine(HideTimer(endObject));
            FinishOrigin();
            OnEndDrag.Invoke(endObject);
            snapState = SnapState.Snapping;
        }

        private IEnumerator HideTimer(GameObject endObject)
        {
            // WaitForSeconds uses scaled time, so the hide delay stretches if the time scale is
            // lowered.
            yield return new WaitForSeconds(hideAnimationTime);
            OnEndDragAnimation.Invoke(endObject);
            gameObject.SetActive(false);
        }

        private Vector2 GetMouse(PointerEventData data)
        {
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(rect, data.position, data.pressEventCamera, out var result))
            {
                return result;
            }

            // If the pointer cannot be projected onto the rect's plane, world zero is used.
            return Vector2.zero;
        }

        /// <summary>
        /// Items without a DragHandler can still be snap targets. A snap target is expected to
        /// carry a SnapTarget component.
        /// </summary>
        public void RegisterItem(GameObject item, bool snapTarget)
        {
            DragHandler dragger = item.GetComponent<DragHandler>();

            if (dragger != null)
            {
                dragger.OnDragStart.Add(BeginDrag);
                dragger.OnDragEvt += Drag;
                dragger.OnDragEnd.Add(TryEndDrag);
            }

            if (snapTarget)
            {
                snapTargets.Add(item.GetComponent<SnapTarget>());
            }
        }

        private void OnDisable()
        {
            // activeSelf is false when HideTimer has already hidden the view, so this runs only
            // when the view is disabled some other way mid-drag. The origin then still gets its
            // drag-end animation callback.
            if (gameObject.activeSelf)
            {
                gameObject.SetActive(false);
                FinishOrigin();
            }
        }

        private void FinishOrigin()
        {
            if (Origin != null)
            {
                Origin.GetComponent<DragHandler>().OnDragEndAnimation.Invoke();
            }
        }

        private enum SnapState
        {
            Dragging,
            SnapPreviewing,
            Snapping
        }
    }
}
