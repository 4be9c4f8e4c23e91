/*
 * Plays a level-up popup whenever the player's Level statistic changes. Start subscribes LevelUp
 * to that value's change event. LevelUp resets the visuals and starts ShowLevelUp, which waits
 * until PlayerXpDisplay sets CanShow and no other popup is open. It then shows the previous level
 * and health figures and plays the opening animations, and finally bursts to the new level. Once
 * the sequence ends, allowHiding lets the next left click in Update start the Hide coroutine.
 */
using System.Collections;
using System.Linq;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.UI.Tweens;
using DG.Tweening;
using RalneVia;
using RalneVia.SingletonSystem;
using HeliumMetagame.DataModels;
using HeliumMetagame.Systems;
using HeliumMetagame.Util;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using AnimationState = Spine.AnimationState;

namespace Assets.Scripts.Metagame
{
    public partial class PlayerLevelPopUp : DJBehaviour, Singleton 
    {
        /// <summary>
        /// Durations in seconds for the background alpha fades, used by ShowLevelUp and Hide
        /// respectively.
        /// </summary>
        [SerializeField] private float backgroundImageFadeInTime = 0.1f;
        [SerializeField] private float backgroundImageFadeOutTime = 0.1f;
        [ComponentRef] private PlayerLevelLocalizer levelLocalizer;
        [SingletonRef] private PlayerXpDisplay xpDisplay;
        [SingletonRef] private PopupManager popUpManager;
        [SingletonRef] private EntityDB entityDB;
        [SingletonRef] private LocalizationManager localizationManager;
        
        [SerializeField, Space, Header("UI References")] private Image backgroundImage;
        [SerializeField] private Image fadeToBlackImage;
        [SerializeField] private GameObject levelUpUiGameObject;

        /// <summary>
        /// Display Tweeners
        /// </summary>
        [SerializeField, Space, Header("Tweening")] private TargetedScaleTween levelUpTextTweener;
        [SerializeField] private TargetedScaleTween levelUpIconTweener;
        [SerializeField] private TargetedScaleTween levelUpStatsTweener;
        [SerializeField] private TargetedScaleTween levelUpNumberTween;
        [SerializeField] private TargetedScaleTween lightShaftTweener;

        /// <summary>
        /// Localization
        /// </summary>
        [SerializeField, Header("Localization"), Space] private LocalizedTextSetter previousHealth;
        [SerializeField] private LocalizedTextSetter healthChangedAmount;

        /// <summary>
        /// SkeletonData
        /// </summary>
        [SerializeField, Header("SkeletonData Related"), Space] private SkeletonGraphic iconSkeleton;
        [SerializeField] private SkeletonGraphic particleSkeleton;
        private AnimationState iconAnimationState;
        private AnimationState particleAnimationState;

        /// <summary>
        /// Miscellaneous
        /// </summary>
        [Header("Misc")]
        [SerializeField, Space] private Stat healthStat;
        [SerializeField] private EntityId shipId;
        [SerializeField] private float timeBeforeFadingToBlack;
        [SerializeField] private float fadeToBlackTime;
        /// <summary>
        /// PlayerXpDisplay.AnimateOnXpArrival sets this when the displayed XP reaches its target;
        /// ShowLevelUp waits on it and clears it at the end.
        /// </summary>
        [HideInInspector] public bool CanShow;

        //Private Properties used in calculations.
        private DInt level;
        private float previousValue;
        private float updatedAmount;
        private int levelUp;
        /// <summary>
        /// True only between the end of ShowLevelUp and the first click that starts Hide.
        /// </summary>
        private bool allowHiding;
        private StatsWrapper statsPerLevel;
        
        protected override void Awake()
        {
            base.Awake();
            // Each skeleton is initialized before its AnimationState is read and cached.
            iconSkeleton.Initialize(true);
            iconAnimationState = iconSkeleton.AnimationState;
            particleSkeleton.Initialize(true);
            particleAnimationState = particleSkeleton.AnimationState;
            Singletons.Register(this);
            // popUpManager is also assigned through this dependency callback, besides the
            // SingletonRef attribute.
            Singletons.Depend<PopupManager>(p => popUpManager = p);
        }

        private void Start()
        {
            // Uses the first player statistic named Level and keeps its live value object rather
            // than a copy of the number.
            level = ClientPlayerLoader.Player.PlayerStatistics.list.FirstOrDefault(s => s.StatisticName == "Level")
                .Value;
            levelLocalizer.Level = level.Value.ToString();
            // Add returns a handle stored in levelUp; OnDestroy removes the listener with it.
            levelUp = level.OnChangedValue.Add(LevelUp, this);
        }

        /// <summary>
        /// The passed value is not read here; ShowLevelUp reads level.Value itself once its waits
        /// are over.
        /// </summary>
        private void LevelUp(int i)
        {
            // Reset stops any running show or hide coroutine, so a second level change restarts
            // the sequence from scratch.
            Reset();
            // Clicks cannot hide the popup until the new sequence finishes.
            allowHiding = false;
            StartCoroutine(ShowLevelUp());
        }

        private void Reset()
        {
            iconAnimationState = iconSkeleton.AnimationState;
            particleAnimationState = particleSkeleton.AnimationState;
            // Stops both ShowLevelUp and Hide, since both run as coroutines on this behaviour.
            StopAllCoroutines();
            levelUpTextTweener.ZeroOut();
            levelUpIconTweener.ZeroOut();
            levelUpStatsTweener.ZeroOut();
            lightShaftTweener.ZeroOut();
            // Background alpha goes to 0 so the fade-in in ShowLevelUp starts from transparent.
            Color c = backgroundImage.color;
            c.a = 0;
            backgroundImage.color = c;
        }

        /// <summary>
        /// Reads the ship's health stat curve and stores health at previousLevel and the gain to
        /// the next level; e.g. ByLevel(4)=1200 and ByLevel(5)=1300 give previousValue 1200 and
        /// updatedAmount 100.
        /// </summary>
        private void SetStatTexts(int previousLevel)
        {
            Entity e = null;
            entityDB.All.TryGetValue(shipId.name, out e);
            statsPerLevel = e.GlobalStats.Get(healthStat);
            previousValue = statsPerLevel.ByLevel(previousLevel);
            updatedAmount = statsPerLevel.ByLevel(previousLevel + 1) - previousValue;

            // The placeholders are lambdas, so they read the fields whenever localization
            // refreshes; OnUpdateLocalization forces an immediate refresh, and "N0" formats
            // without decimals.
            previousHealth.LocalPlaceholderMap[PlaceholderId.Dynamic] = () =>
                localizationManager.GetLocalizedStringFromNumber(previousValue, "N0");
            previousHealth.OnUpdateLocalization();
            healthChangedAmount.LocalPlaceholderMap[PlaceholderId.Dynamic] = () =>
                localizationManager.GetLocalizedStringFromNumber(updatedAmount, "N0");
            healthChangedAmount.OnUpdateLocalization();
        }

        private IEnumerator ShowLevelUp()
        {
            // Both conditions are polled each frame, so the popup never overlaps another popup.
            yield return new WaitUntil(() => CanShow == true);
            yield return new WaitUntil(() => !popUpManager.IsPopupVisible());
            // Shows the level before the change, floored at 1: level 5 shows 4, and level 1 gives
            // 0, which is raised to 1.
            int number = (level.Value - 1) > 0 ? level.Value - 1 : 1;
            levelLocalizer.Level = number.ToString();
            levelUpUiGameObject.SetActive(true);
            // Passes level.Value - 1 unfloored, unlike the displayed number.
            SetStatTexts(level.Value - 1);
            // Open plays once, and Idle is queued to loop after it on the same track; the
            // particles do the same.
            iconAnimationState.SetAnimation(0, "Open", false);
            iconAnimationState.AddAnimation(0, "Idle", true, 0);
            particleAnimationState.SetAnimation(0, "Open", false);
            particleAnimationState.AddAnimation(0, "Idle", true, 0);
            DOTween.Sequence().Append(backgroundImage.DOFade(1, backgroundImageFadeInTime));
            levelUpTextTweener.PunchUpAndDown(true);
            // Text, icon and stats punches are staggered 0.1 seconds apart, then 0.5 seconds pass
            // before the text grows.
            yield return new WaitForSeconds(0.1f);
            levelUpIconTweener.PunchUpAndDown(true);
            yield return new WaitForSeconds(0.1f);
            levelUpStatsTweener.PunchUpAndDown(true);
            yield return new WaitForSeconds(0.5f);
            levelUpTextTweener.SetToTargetScale(1.4f, 0.1f);
            yield return new WaitForSeconds(0.1f);
            DoUpgradeBurst();
            // Snaps the XP bar and numbers to the leveling system's values for the new level.
            xpDisplay.SetToCurrent();
            allowHiding = true;
            // Cleared so the next level-up waits for the XP display again.
            CanShow = false;
        }

        /// <summary>
        /// Swaps the shown number from the previous level to the new one, alongside the light
        /// shafts, icon change animation and number punch.
        /// </summary>
        private void DoUpgradeBurst()
        {
            lightShaftTweener.Show(0.1f, 2f);
            levelLocalizer.Level = level.Value.ToString();
            iconAnimationState.SetAnimation(0, "ValueChange", false);
            levelUpIconTweener.PunchUpAndDown(false);
            levelUpNumberTween.PunchUpAndDown(1.35f, 1f, 0.15f, 0.1f, false);
        }

        /// <summary>
        /// The listener is always removed, but singleton removal is skipped while the app is
        /// closing.
        /// </summary>
        private void OnDestroy()
        {
            level.OnChangedValue.Remove(levelUp);
            if (!App.Closing)
            {
                Singletons.Remove<PlayerLevelPopUp>();
            }
        }

        /// <summary>
        /// Runs the show steps roughly in reverse; the waits total 1.3 seconds before the level-up
        /// UI is deactivated.
        /// </summary>
        private IEnumerator Hide()
        {
            DOTween.Sequence().Append(backgroundImage.DOFade(0, backgroundImageFadeOutTime));
            lightShaftTweener.Hide(0.1f);
            yield return new WaitForSeconds(0.1f);
            levelUpTextTweener.Hide(0.3f);
            yield return new WaitForSeconds(0.1f);
            levelUpIconTweener.PunchUpAndDown(1.25f, 0f, 0.25f, 0.15f, false);
            levelUpStatsTweener.Hide(0.35f);
            yield return new WaitForSeconds(0.1f);
            iconAnimationState.SetAnimation(0, "Close", false);
            particleAnimationState.SetAnimation(0, "Close", false);
            yield return new WaitForSeconds(1);
            fadeToBlackImage.gameObject.SetActive(false);
            levelUpUiGameObject.SetActive(false);
        }

        private void Update()
        {
            // Only the first click after allowHiding is set starts Hide, because the flag is
            // cleared right away.
            if (allowHiding && Input.GetMouseButtonDown(0))
            {
                StartCoroutine(Hide());
                allowHiding = false;
            }
        }
    }
}
