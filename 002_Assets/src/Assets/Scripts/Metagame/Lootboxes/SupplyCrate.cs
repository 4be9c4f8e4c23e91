/*
 * Runs the timed free supply crate. It tracks the next availability time from the player data,
 * shows a countdown while waiting, and shows a highlighted claim button once the clock is strictly
 * past that time. Update refreshes the UI whenever TimeUtil.GetTime returns a new value. Claiming
 * executes SupplyCrateAction, records and opens the crate, blanks the stored notification id and
 * tries to schedule a reminder for the next crate. A notification is scheduled only while no id is
 * stored and the crate is still in the future.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Funding;
using Assets.Scripts.Metagame.Crates;
using Assets.Scripts.Notifications;
using Assets.Scripts.Notifications.LocalNotifications;
using Assets.Scripts.Utilities;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Popup;
using RalneVia;
using HeliumMetagame;
using HeliumMetagame.Actions;
using HeliumMetagame.DataModels;
using HeliumMetagame.Util;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Metagame.Lootboxes
{
    public partial class SupplyCrate : DJBehaviour
    {
        [SerializeField] private ThemedButton themedButton;
        [SerializeField] private LocalizedTextSetter timerText;
        [SerializeField] private GameObject timerRoot;
        [SerializeField] private GameObject claimButtonRoot;

        /// <summary>
        /// The last clock reading. UpdateUI, AttemptClick and ScheduleNotification all write it,
        /// and Update compares against it to detect a tick, so a tick already read by one of the
        /// others does not trigger UpdateUI from Update.
        /// </summary>
        private long currentSeconds;
        /// <summary>
        /// The absolute time at which the next crate becomes claimable. A handler added in OnEnable
        /// keeps it in sync.
        /// </summary>
        private long nextChestSeconds;
        private long hours;
        private long minutes;
        private long seconds;

        [SerializeField] private ContentId localNotificationMessage;
        [SerializeField] private ContentId crateNotReadyText;
        [SerializeField] private LocalNotificationId supplyCrateNotificationId;
        [SingletonRef] private NotificationController notificationController;
        [SingletonRef] private LocalizationManager localizationManager;

        [Space]
        [Header("UI References")]
        [SerializeField] private Image backing;
        [SerializeField] private Image crateImage;
        [SerializeField] private GameObject highlightBar;
        [SerializeField] private GameObject highlightShadow;
        
        [Header("Sprite References")]
        [SerializeField] private Sprite normalCrate;
        [SerializeField] private Sprite highlightCrate;
        [SerializeField] private Sprite normalBackingSprite;
        [SerializeField] private Sprite highlightBackingSprite;

        public const double TicksPerSecond = 10000000;
        
        private string localNotificationString;
        private bool inUnlockState;
		
		[SerializeField] private string crateId = "SilverCrate";

        public void OnClaimButtonClicked()
        {
            Singletons.Get<MetagameSystem>().ExecuteAction(new SupplyCrateAction());
            Singletons.Get<BIManager>().RecordCrateEarned(crateId);
            Singletons.Get<CrateOpener>().OpenCrates(crateId);
			PlayerPrefs.SetString(supplyCrateNotificationId.name, string.Empty);
            ScheduleNotification();
            UpdateUI();
        }
        
        private void OnEnable()
        {
            var player = ClientPlayerLoader.Player;
            // The handler only stores the new value. The UI picks it up on the next clock tick
            // through Update.
            player.UserReadOnlyData.NextSupplyCrateTimeSeconds.Value.OnChangedValue.UnityEvt += newValue =>
            {
                nextChestSeconds = newValue;
            };
            nextChestSeconds = player.UserReadOnlyData.NextSupplyCrateTimeSeconds.Value.Value;
            ScheduleNotification();
            UpdateUI();
        }
        
        protected override void Awake()
        {
            base.Awake();
            // The message text is fetched once here and reused for every notification scheduled
            // later.
            localNotificationString = localizationManager.GetLocalizedTextString(localNotificationMessage);
            timerText.LocalPlaceholderMap[PlaceholderId.Hours] = () => hours;
            timerText.LocalPlaceholderMap[PlaceholderId.Minutes] = () => minutes;
            timerText.LocalPlaceholderMap[PlaceholderId.Seconds] = () => seconds;
            // Awake runs before OnEnable, so here nextChestSeconds is still 0.
            // ScheduleNotification therefore sees a negative difference and schedules nothing, and
            // OnEnable repeats both calls with the real value.
            ScheduleNotification();
            TurnHighlightsOff();
            UpdateUI();
        }

        public void AttemptClick()
        {
            currentSeconds = TimeUtil.GetTime();
            // The test is strictly after, so at exactly the availability second the not-ready
            // toast is shown.
            var dif = currentSeconds > nextChestSeconds;
            if(!dif)
            {
                Toaster.Toast(crateNotReadyText);
                return;
            }
            OnClaimButtonClicked();
        }

        private void UpdateUI()
        {
            currentSeconds = TimeUtil.GetTime();

            // Example: with next = now + 3725, the timer shows 1 h 2 min 5 s. Once that time
            // passes, the value goes negative, but the timer is hidden by then.
            var remainingSeconds = nextChestSeconds - currentSeconds;
            var hms = DJTimeUtil.GetHMSFromSeconds(remainingSeconds);
            hours = hms.Hours;
            minutes = hms.Minutes;
            seconds = hms.Seconds;

            var shouldActivateClaimButton = currentSeconds > nextChestSeconds;
            timerRoot.SetActive(!shouldActivateClaimButton);
            claimButtonRoot.SetActive(shouldActivateClaimButton);

            if (shouldActivateClaimButton)
            {
                if (!inUnlockState)
                {
                    TurnHighlightsOn();
                }
            }
            else
            {
                if (inUnlockState)
                {
                    TurnHighlightsOff();
                }
            }

            timerText.OnUpdateLocalization();
        }
        
        
        private void TurnHighlightsOn()
        {
            inUnlockState = true;
            backing.sprite = highlightBackingSprite;
            highlightBar.SetActive(true);
            highlightShadow.SetActive(true);
            crateImage.sprite = highlightCrate;
        }
        
        private void TurnHighlightsOff()
        {
            inUnlockState = false;
            backing.sprite = normalBackingSprite;
            highlightBar.SetActive(false);
            highlightShadow.SetActive(false);
            crateImage.sprite = normalCrate;
        }

        private void Update()
        {
            // Refreshes only when the clock value changes, so the UI work happens once per tick
            // instead of every frame.
            var previousTime = currentSeconds;
            currentSeconds = TimeUtil.GetTime();
            if (previousTime != currentSeconds)
            {
                UpdateUI();
            }
        }

        private void ScheduleNotification()
        {
			// Scheduling is skipped while an id is stored. OnClaimButtonClicked blanks it first,
			// so a claim can schedule again.
			if (PlayerPrefs.GetString(supplyCrateNotificationId.name, string.Empty) != string.Empty)
            {
				return;
			}
            currentSeconds = TimeUtil.GetTime();
            var difference = nextChestSeconds - currentSeconds; //time from now
			// Zero or a past time schedules nothing; for example, a crate available in 600 seconds
			// gets a notification 600 seconds from now.
			if (difference > 0)
            {
                notificationController.ScheduleLocalNotification(localNotificationString, difference, supplyCrateNotificationId.name);
            }
        }
    }
}
