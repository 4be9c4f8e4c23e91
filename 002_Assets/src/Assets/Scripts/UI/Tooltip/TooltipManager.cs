/*
 * Shows one tooltip bubble at a time by scaling a shared container open or closed with DOTween.
 * Awake maps each content view by its template type and hides them all. Show starts a hide if
 * anything is shown or opening. Its coroutine then either waits for that hide and swaps in new
 * content, or, for the same template at the same position, cancels the hide and reopens. The show
 * and hide sequences, currentTooltip and currentPosition are shared by these paths, and any left
 * mouse press closes the tooltip.
 */
using Assets.Scripts.UI.Tooltip;
using DG.Tweening;
using RalneVia;
using RalneVia.SingletonSystem;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Tooltip
{
    public class TooltipManager : DJBehaviour, Singleton
    {
        [SerializeField, FormerlySerializedAs("TooltipLookup")]
        List<TooltipContent> TooltipContentObjects;
        Dictionary<Type, TooltipContent> TooltipLookup;
        [SerializeField]
        private Transform tooltipContainer;
        [SerializeField]
        private RectTransform tooltipBubble;
        [SerializeField]
        private float bubbleOpenAnimDuration = 0.25f;
        [SerializeField]
        private Transform pointer;
        [SerializeField]
        private float bubblePointerPadding = 100f;

        private Sequence showSequence;
        private Sequence hideSequence;

        private TooltipTemplate currentTooltip;
        private Vector3 currentPosition;

        /// <summary>
        /// Gives each alignment a pivot and pointer angle; the anchor sits on the side facing the
        /// target, e.g. TOP uses (0.5, 0) so the bubble grows upward from its bottom-centre.
        /// UNDEFINED matches TOP.
        /// </summary>
        private Dictionary<TooltipAlignment, AlignmentConfiguration> alignmentConfigurations = new Dictionary<TooltipAlignment, AlignmentConfiguration>
        {
            { TooltipAlignment.UNDEFINED, new AlignmentConfiguration(){PointerRotation = 180f, AnchorX = 0.5f, AnchorY = 0f } },
            { TooltipAlignment.TOP, new AlignmentConfiguration(){PointerRotation = 180f, AnchorX = 0.5f, AnchorY = 0f } },
            { TooltipAlignment.RIGHT, new AlignmentConfiguration(){PointerRotation = 90f, AnchorX = 0f, AnchorY = 0.5f } },
            { TooltipAlignment.BOTTOM, new AlignmentConfiguration(){PointerRotation = 0f, AnchorX = 0.5f, AnchorY = 1f } },
            { TooltipAlignment.LEFT, new AlignmentConfiguration(){PointerRotation = 270f, AnchorX = 1f, AnchorY = 0.5f } }
        };

        protected override void Awake()
        {
            base.Awake();
            Singletons.Register<TooltipManager>(this);
            tooltipContainer.localScale = Vector3.zero;
            TooltipLookup = new Dictionary<Type, TooltipContent>();
            foreach (var tooltipContent in TooltipContentObjects)
            {
                // Keyed by the view's T, so a second view for the same T replaces the first, and
                // Show needs an exact template type match or the lookup throws.
                TooltipLookup[tooltipContent.GetGenericType()] = tooltipContent;
                tooltipContent.gameObject.SetActive(false);
            }
        }

        private void Update()
        {
            if(Input.GetMouseButtonDown(0))
            {
                Hide();
            }
        }

        public void Show(Vector3 worldPosition, TooltipTemplate tooltipTemplate, TooltipAlignment tooltipAlignment = TooltipAlignment.UNDEFINED)
        {
            // Hide only starts a close tween; ShowCoroutine decides whether to wait for it or
            // cancel it.
            if (currentTooltip != null || (showSequence != null && showSequence.IsPlaying()))
            {
                Hide();
            }

            StartCoroutine(ShowCoroutine(worldPosition, tooltipTemplate, tooltipAlignment));
        }

        IEnumerator ShowCoroutine(Vector3 worldPosition, TooltipTemplate tooltipTemplate, TooltipAlignment tooltipAlignment = TooltipAlignment.UNDEFINED)
        {
            // With a new template or position, waiting for the close lets its OnComplete
            // deactivate the old content before the new content is set up.
            if (currentTooltip != tooltipTemplate || (currentPosition != worldPosition))
            {
                if(hideSequence != null && hideSequence.IsPlaying())
                {
                    yield return hideSequence.WaitForCompletion();
                }
                showSequence = DOTween.Sequence();

                showSequence.AppendCallback(() =>
                    {
                        tooltipContainer.position = worldPosition;
                        currentTooltip = tooltipTemplate;
                        currentPosition = worldPosition;
                        var tooltipContent = TooltipLookup[tooltipTemplate.GetType()];

                        tooltipContent.gameObject.SetActive(true);
                        tooltipContent.Initialize(tooltipTemplate);

                        RectTransform rectTransform = tooltipBubble.GetComponent<RectTransform>();
                        LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
                        AlignmentConfiguration alignment = alignmentConfigurations[tooltipAlignment];

                        // Anchor and pivot share one point, so RIGHT's (0, 0.5) pins the bubble's
                        // left-middle to the matching point of its parent, and the bubble extends
                        // to the right.
                        rectTransform.anchorMin = rectTransform.anchorMax = rectTransform.pivot = new Vector2(alignment.AnchorX, alignment.AnchorY);
                        pointer.localEulerAngles = new Vector3(0, 0, alignment.PointerRotation);

                    });
            }
            else
            {
                // With the same template and position, Kill without completing skips the hide's
                // OnComplete, so the content stays active and currentTooltip is kept.
                if (hideSequence != null && hideSequence.IsPlaying())
                {
                    hideSequence.Kill();
                    hideSequence = null;
                }
                if (showSequence != null && showSequence.IsPlaying())
                {
                    showSequence.Kill();
                    showSequence = null;
                }
                showSequence = DOTween.Sequence();
            }
            // Both paths end by scaling the container to 1 with an OutBack overshoot; in the first
            // path this runs after the setup callback.
            showSequence.Append(tooltipContainer.DOScale(1f, bubbleOpenAnimDuration).SetEase(Ease.OutBack));

            // Clears any hide still referenced so that a later Hide call can start a new one.
            if(hideSequence != null)
            {
                hideSequence.Kill();
            }
            hideSequence = null;
        }

        public void Hide()
        {
            // A non-null hideSequence means a close is already running, so repeated calls, such as
            // one per click, do nothing.
            if(hideSequence == null)
            {
                if (showSequence != null && showSequence.IsPlaying())
                {
                    showSequence.Kill();
                    showSequence = null;
                }

                hideSequence = DOTween.Sequence();
                hideSequence.Append(tooltipContainer.DOScale(0, bubbleOpenAnimDuration).SetEase(Ease.InBack));
                // The content is deactivated and the current template and position are cleared
                // only once the close finishes, so the next Show treats any request as new.
                hideSequence.OnComplete(() =>
                {
                    if (currentTooltip != null)
                    {
                        var tooltipContent = TooltipLookup[currentTooltip.GetType()];
                        tooltipContent.gameObject.SetActive(false);
                        currentTooltip = null;
                        currentPosition = default;
                    }
                    hideSequence = null;
                });
            }
        }

        public struct AlignmentConfiguration
        {
            public float PointerRotation;
            public float AnchorX;
            public float AnchorY;
        }
    }
}
