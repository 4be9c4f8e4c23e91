/*
 * Counts a card total up from a previous value to a new one over a fixed duration, updating
 * localized owned and needed text and a fill bar each frame. Begin arms the counter and Stop
 * disarms it; Update does nothing unless it is armed and not finished. If the final count reaches
 * the needed amount, the bar and arrow sprites switch to their upgrade versions once, on the frame
 * the displayed count gets there, and the card tweener is told to animate its upgrade message out.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;
using RalneVia;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.CrateReveal
{
    public class UpgradeBarLerper : DJBehaviour
    {
        [SerializeField, Header("Upgrade Bar"), Space]
        private Image progressMask, progressBar, progressArrow;

        [SerializeField] private Sprite upgradeArrowSprite, upgradeBarSprite;

        [SerializeField, Header("Localization"), Space]
        private PlaceholderId ownedCards, neededCards;
        
        [SerializeField] private LocalizedTextSetter numCardsTextLocalizer;

        [SerializeField, Header("Misc"), Space] private CrateCardTween cardTweener;

        [SerializeField, Header("Timing"), Space]
        private float duration = 1.0f;
    
        private int currentCardCount;
        private int startCardCount;
        private int finishedCardCount;
        private int neededCardCount;

        private float lerp;

        private bool finished;
        private bool ready;
        private bool willTriggerUpgradeMessage;
        
        [SingletonRef] private LocalizationManager localizationManager;

        /// <summary>
        /// Whether the upgrade fires is decided here: going from 4 to 12 with 10 needed gives true,
        /// while going from 4 to 8 gives false and the sprites never change.
        /// </summary>
        public void Begin(int previousCount, int finishedCount, int neededCount)
        {
            lerp = 0.0f;
            ready = true;
            finished = false;
            currentCardCount = previousCount;
            startCardCount = previousCount;
            finishedCardCount = finishedCount;
            neededCardCount = neededCount;
            willTriggerUpgradeMessage = finishedCardCount >= neededCount;
        }

        public void Stop()
        {
            finished = false;
            ready = false;
            lerp = 0.0f;
        }

        private void Update()
        {
            if (finished || !ready)
                return;

            // lerp advances by the elapsed fraction of duration, and Mathf.Lerp clamps it, so the
            // count holds at finishedCardCount once lerp passes 1.
            lerp += Time.deltaTime / duration;

            float count = Mathf.Lerp(startCardCount, finishedCardCount, lerp);
            // Truncation keeps the shown count at or below the interpolated value, e.g. from 4 to
            // 12 over 1s, time 0.1s gives 4.8, which shows as 4.
            currentCardCount = (int) count;
            numCardsTextLocalizer.LocalPlaceholderMap[ownedCards] = () => 
                localizationManager.GetLocalizedStringFromNumber(currentCardCount, "N0");
            numCardsTextLocalizer.AddReplacementAndUpdate(neededCards, () =>
                localizationManager.GetLocalizedStringFromNumber(Mathf.RoundToInt(neededCardCount), "N0"));

            // Uses the unrounded count so the bar fills smoothly, e.g. 7.5 of 10 gives 0.75;
            // anything past the needed amount clamps to a full bar.
            float progressValue = count / neededCardCount;
            progressValue = Mathf.Clamp(progressValue, 0, 1);
            progressBar.fillAmount = progressValue;
            
            // Fires at most once per Begin, on the first frame the displayed count reaches the
            // needed amount.
            if (willTriggerUpgradeMessage && currentCardCount >= neededCardCount)
            {
                willTriggerUpgradeMessage = false;
                cardTweener.AnimateOutUpgradeMessage();
                
                progressArrow.sprite = upgradeArrowSprite;
                progressBar.sprite = upgradeBarSprite;
            }

            // Once lerp reaches 1 the count equals finishedCardCount, and this stops updates until
            // the next Begin.
            if (currentCardCount == finishedCardCount)
            {
                finished = true;
                ready = false;
            }
        }
        
    }
}
