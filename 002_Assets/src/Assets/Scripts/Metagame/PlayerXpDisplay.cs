/*
 * Drives the XP bar and two localized numbers, current XP and XP for the next level, from the
 * leveling system's relative XP values. Awake registers placeholder replacements that read
 * DisplayNumberString and TargetString, and setting either property tells the localization manager
 * to refresh that placeholder. Start shows the real XP. AnimateOnXpArrival then advances a
 * separately tracked displayed value, capping it at the target and setting the popup's CanShow
 * when it is reached. PlayerLevelPopUp later calls SetToCurrent to snap bar and text back to the
 * leveling values.
 */
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.Scripts.Battles;
using DG.Tweening;
using RalneVia;
using RalneVia.SingletonSystem;
using HeliumMetagame.Systems;
using HeliumMetagame.Util;
using UnityEngine;
using UnityEngine.UI;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.UI.Popup;
using System;
using HeliumMetagame.DataModels;

namespace Assets.Scripts.Metagame
{
    public class PlayerXpDisplay : DJBehaviour, Singleton
    {
        [SerializeField, Space, Header("Localization")] private PlaceholderId playerXpPlaceholderId;
        [SerializeField] private PlaceholderId xpForNextLevel;

        [SerializeField, Space, Header("Object References")] private Image xpBar;
        [SerializeField] private Transform levelIcon;

        [SerializeField, Space, Header("Animation")] private float barLerpTime = 0.15f;
        [SerializeField] private float levelIconPunchUpScale = 1.2f;
        [SerializeField] private float levelIconPunchUpTime = 0.25f;

        /// <summary>
        /// Animated XP value, which can lag behind playerXp while arrivals are being shown.
        /// </summary>
        private int currentDisplayedXp;
        private HeliumMetagame.Systems.PlayerLevelingSystem leveling;
        private DInt playerXp;
        private int PlayerXp;
        private int displayNumber;
        [SingletonRef] private PlayerLevelPopUp levelPopUp;
        [SingletonRef] private PopupManager popUpManager;
        /// <summary>
        /// Cached XP needed for the next level, read in Awake and refreshed only when the displayed
        /// value reaches it.
        /// </summary>
        private int target;
        [SingletonRef] private LocalizationManager localizationManager;
        private string displayNumberString;
        private string targetString;
        /// <summary>
        /// Setting the string notifies the localization manager, so every text bound to the
        /// placeholder updates.
        /// </summary>
        public string DisplayNumberString {
            get => displayNumberString;
            set
            {
                displayNumberString = value;
                localizationManager.OnReplacementChanged(playerXpPlaceholderId);
            }
        }
        public string TargetString {
            get => targetString;
            set
            {
                targetString = value;
                localizationManager.OnReplacementChanged(xpForNextLevel);
            }
        }

        protected override void Awake()
        {
            base.Awake();
            Singletons.Register(this);
            leveling = PlayerLevelingSystem.Instance;
            // The replacements are lambdas, so they always return the current property value.
            localizationManager.RegisterReplacement(playerXpPlaceholderId, () => DisplayNumberString);
            localizationManager.RegisterReplacement(xpForNextLevel, () => TargetString);
            target = leveling.RelativeNextXP.Value;
        }

        private void Start()
        {
            playerXp = leveling.RelativeCurrentXP;
            displayNumber = playerXp.Value;
            DisplayNumberString = localizationManager.GetLocalizedStringFromNumber(displayNumber, "N0");
            TargetString = localizationManager.GetLocalizedStringFromNumber(target, "N0");
            currentDisplayedXp = playerXp.Value;
            CalculateFill();
        }
        
        private void CalculateFill()
        {
            // Initial fill is the plain ratio, e.g. 150 of 300 gives 0.5.
            float fill = (float)playerXp.Value / (float)leveling.RelativeNextXP.Value;
            xpBar.fillAmount = fill;
        }
        
        public void SetToCurrent()
        {
            currentDisplayedXp = playerXp.Value;
            float fill = (float)currentDisplayedXp / (float)leveling.RelativeNextXP.Value;
            // Unlike CalculateFill, the ratio here is clamped to 0..1.
            xpBar.fillAmount = Mathf.Clamp(fill, 0f, 1f);
            displayNumber = currentDisplayedXp;
            DisplayNumberString = localizationManager.GetLocalizedStringFromNumber(displayNumber, "N0");
            // Uses the cached target, which AnimateOnXpArrival has already refreshed if the
            // previous level was filled.
            TargetString = localizationManager.GetLocalizedStringFromNumber(target, "N0");
        }
        
        /// <summary>
        /// Adds arriving XP to the displayed value, with any excess over the target dropped: target
        /// 300, displayed 250 and worth 80 give 330, capped to 300. That fills the bar to 1, sets
        /// CanShow and refreshes target from the leveling system.
        /// </summary>
        public void AnimateOnXpArrival(int worth)
        {
            currentDisplayedXp += worth;
            if (currentDisplayedXp >= target)
            {
                currentDisplayedXp = target;
                levelPopUp.CanShow = true;
            }

            float fill = (float)currentDisplayedXp / (float)target;
            fill = Mathf.Clamp(fill, 0f, 1f);
            // The fill tweens over barLerpTime instead of jumping.
            xpBar.DOFillAmount(fill, barLerpTime);

            //Punch Level
            DOTween.Sequence()
                .Append(levelIcon.DOScale(levelIconPunchUpScale, levelIconPunchUpTime))
                .Append(levelIcon.DOScale(1.0f, levelIconPunchUpTime));
            // After the cap, this holds exactly when the earlier check did; TargetString keeps the
            // old target until SetToCurrent.
            if (currentDisplayedXp >= target)
            {
                target = leveling.RelativeNextXP.Value;
            }

            displayNumber = currentDisplayedXp;
            DisplayNumberString = localizationManager.GetLocalizedStringFromNumber(displayNumber, "N0");
        }

        /// <summary>
        /// Unregistering the placeholders and the singleton is skipped while the app is closing.
        /// </summary>
        private void OnDestroy()
        {
            playerXp.OnChangedValue.Remove(PlayerXp);
            if (!App.Closing)
            {
                Singletons.Remove<PlayerXpDisplay>();
                localizationManager.UnregisterReplacement(playerXpPlaceholderId);
                localizationManager.UnregisterReplacement(xpForNextLevel);
            }
        }
    }
}
