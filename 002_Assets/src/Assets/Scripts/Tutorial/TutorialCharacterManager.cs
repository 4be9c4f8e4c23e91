/*
 * Places, turns, shows and hides the tutorial drone and its speech bubble on the UI. The drone
 * goes either to one of the configured anchors, picked by a TutorialCharacterPosition, or to a
 * given world position. Setting text fills and reveals the bubble, and SetTextOrientation pins the
 * bubble to one side of its parent. The manager registers itself as a singleton in Awake and
 * removes itself on destroy unless the app is closing.
 */
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles;
using Assets.Scripts.UI.Tooltip;
using RalneVia;
using RalneVia.SingletonSystem;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Tutorial
{
    /// <summary>
    /// The tutorial character (a drone) with its speech bubble; TutorialCharacterCallers move, show and hide it.
    /// </summary>
    public class TutorialCharacterManager : DJBehaviour, Singleton
    {
        [SerializeField] private RectTransform drone;
        [SerializeField] private RectTransform droneVisual;
        [SerializeField] private RectTransform textBubble;
        [SerializeField] private TextMeshProUGUI text;
        /// <summary>
        /// Indexed by the enum's numeric value, so the array needs one entry per position: Top is
        /// 0, giving (0.5, 0.75).
        /// </summary>
        [Tooltip("Anchor of the drone for each TutorialCharacterPosition, in its order")]
        [SerializeField] private Vector2[] configuredAnchors = { new Vector2(0.5f, 0.75f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.25f) };

        public void SetFacing(ScreenSide side)
        {
            // Only droneVisual is scaled, so the drone's placement is unchanged. Left gives an x
            // scale of -1, a horizontal mirror.
            droneVisual.localScale = new Vector2(side == ScreenSide.Left ? -1 : 1, 1);
        }

        public void SetToConfiguredLocation(TutorialCharacterPosition position)
        {
            // Equal min and max anchors collapse to one point, and a zero anchored position puts
            // the pivot on it. For example, Middle centres the drone in its parent.
            drone.anchorMin = drone.anchorMax = configuredAnchors[(int)position];
            drone.anchoredPosition = Vector2.zero;
        }

        public void SetCharacterToPosition(Vector2 position)
        {
            // Sets the world position directly, leaving the anchors from any earlier configured
            // location in place.
            drone.position = position;
        }

        public void ShowDrone()
        {
            drone.gameObject.SetActive(true);
        }

        public void HideDrone()
        {
            drone.gameObject.SetActive(false);
        }

        public void UpdateTextContentId(ContentId content)
        {
            text.text = Singletons.Get<LocalizationManager>().GetLocalizedTextString(content);
            // Setting the text also reveals the bubble; HideText hides it again.
            textBubble.gameObject.SetActive(true);
        }

        /// <summary>
        /// Puts the speech bubble on the given side of the drone.
        /// </summary>
        public void SetTextOrientation(TooltipAlignment alignment)
        {
            Vector2 anchor;
            switch (alignment)
            {
                case TooltipAlignment.RIGHT: anchor = new Vector2(1f, 0.5f); break;
                case TooltipAlignment.BOTTOM: anchor = new Vector2(0.5f, 0f); break;
                case TooltipAlignment.LEFT: anchor = new Vector2(0f, 0.5f); break;
                // TOP and any other value put the bubble above.
                default: anchor = new Vector2(0.5f, 1f); break;
            }

            textBubble.anchorMin = textBubble.anchorMax = anchor;
            // The pivot is the opposite corner of the anchor, so the bubble's near edge touches
            // that side. For example, RIGHT gives anchor (1, 0.5) and pivot (0, 0.5), so the
            // bubble's left middle sits on the parent's right middle.
            textBubble.pivot = Vector2.one - anchor;
            textBubble.anchoredPosition = Vector2.zero;
        }

        public void HideText()
        {
            textBubble.gameObject.SetActive(false);
        }

        protected override void Awake()
        {
            base.Awake();
            Singletons.Register(this);
        }

        private void OnDestroy()
        {
            if (!App.Closing)
            {
                Singletons.Remove<TutorialCharacterManager>();
            }
        }
    }
}
