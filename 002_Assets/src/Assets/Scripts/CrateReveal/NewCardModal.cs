/*
 * Drives a modal that presents one newly obtained card entity: SetUp fills the icon, rarity frame,
 * localized name and level-1 cost, AnimateIn scales the modal up, and AnimateOut scales it to
 * zero. A caller polls FinishedWithModal, which turns true only when the continue button is
 * pressed after the scale-in tween has completed. SetUp resets both flags, so it must run before
 * AnimateIn for each card shown.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.UI;
using Assets.Scripts.UI.RarityMapping;
using DG.Tweening;
using RalneVia;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.CrateReveal
{
    public class NewCardModal : DJBehaviour
    {
        [Header("UI References")]
        [SerializeField] private LocalizedTextSetter turretTitle;
        [SerializeField] private LocalizedTextSetter turretCost;
        [SerializeField] private Image turretImage;
        [SerializeField] private Image cardFrame;
        [SerializeField] private RarityFrameMapping frameMapping;

        [SerializeField, Header("Stats"), Space()] private Stat costStat;

        [SerializeField, Header("Tweening"), Space()]
        private float animationTime = 0.1f;

        [SerializeField] private float targetScale = 1f;

        /// <summary>
        /// Guards FireContinueClicked; it is set true only in AnimateIn's completion callback, so
        /// presses during the scale-in are ignored.
        /// </summary>
        private bool clickable;
        public bool FinishedWithModal;

        public void AnimateIn()
        {
            DOTween.Sequence()
                .Append(transform.DOScale(targetScale, animationTime))
                .OnComplete(() => { clickable = true; });
        }

        /// <summary>
        /// The sequence is returned so the caller can chain it or wait on it; the flags are not
        /// touched here.
        /// </summary>
        public Sequence AnimateOut()
        {
            return DOTween.Sequence()
                .Append(transform.DOScale(0, animationTime));
        }

        public void SetUp(Entity entity)
        {
            FinishedWithModal = false;
            clickable = false;

            turretImage.sprite = entity.UnityID.Icon;

            var rarity = (int) entity.Definition.Rarity;
            cardFrame.sprite = frameMapping.GetMapping(entity.Definition.Rarity).PureFrame;

            turretTitle.ContentId = entity.Localization.DisplayNameContent;
            // Cost is read at level 1 and truncated to an int, e.g. 3.7 becomes 3.
            var energyCost = (int) entity.GlobalStats.ByLevel(costStat, 1);
            // The placeholder resolves through a closure over the captured cost, and the text is
            // refreshed straight after so it shows the new value.
            turretCost.LocalPlaceholderMap[PlaceholderId.Dynamic] = () => energyCost;
            turretCost.OnUpdateLocalization();
        }

        public void FireContinueClicked()
        {
            if (clickable)
                FinishedWithModal = true;
        }
    }
}
