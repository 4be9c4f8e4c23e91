/*
 * Drives one crate slot in the lootbox UI. It binds to the player's slot record at slotIndex,
 * listens for changes to that slot's crate type and unlock time, and rebuilds the visuals in
 * UpdateSlot as Empty, Idle, Running or Done. The button handlers either queue a CrateUnlockModal
 * or execute metagame actions directly: UseCrateSlotAction starts the timer, and
 * OpenCrateSlotAction opens the crate, with a gem cost when it is forced early. Open then hands
 * the crate type to the CrateOpener. While the slot is Running, the per-frame Update recomputes
 * the remaining time and gem cost, and moves the slot to Done when the countdown reaches zero.
 * Before a new unlock starts, CrateSlotManager is asked whether another slot is already running.
 */
using System;
using System.Collections.Generic;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles;
using Assets.Scripts.Funding;
using Assets.Scripts.Metagame.Crates;
using Assets.Scripts.Utilities;
using Assets.Scripts.UI;
using Assets.Scripts.Notifications;
using Assets.Scripts.Notifications.LocalNotifications;
using Assets.Scripts.UI.Popup;
using HeliumMetagame.DataModels;
using RalneVia;
using Firebase.Messaging;
using HeliumMetagame;
using HeliumMetagame.Actions;
using HeliumMetagame.Util;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Metagame.Lootboxes
{
    public partial class CrateSlot : DJBehaviour
    {
        /* Inspector Fields */

        // Misc
        [Header("Misc")]
        [SerializeField] private int slotIndex;
        /// <summary>
        /// Maps the slot's CrateType name to the crate's sprites and name content. UpdateSlot, the
        /// buttons and the modal all look crates up by that name.
        /// </summary>
        [SerializeField] private PlayfabItemList itemList;

        // Localization
        [Header("Localization")] 
        [Space]
        [SerializeField] private ContentId defaultCrateSlotContent;
        [SerializeField] private ContentId lockedCrateSlotContent;
        [SerializeField] private ContentId lockedTimeNormal;
        [SerializeField] private ContentId lockedTimeTutorial;
        [SerializeField] private PlaceholderId premiumCostId;
        [SerializeField] private PlaceholderId playerLevelId;
        [SerializeField] private LocalizedTextSetter crateSlotText;
        [SerializeField] private LocalizedTextSetter timerText;
        [SerializeField] private LocalizedTextSetter gemCostText;
        [SerializeField] private LocalizedTextSetter crateNameText;
        [SerializeField] private LocalizedTextSetter centeredCrateNameText;
        [SerializeField] private LocalizedTextSetter lockedInText;
        [SerializeField] private GameObject lockedInTextGameObject;
        [SerializeField] private GameObject emptyRoot;
        [SerializeField] private GameObject filledRoot;
        [SerializeField] private GameObject timerRoot;
        [SerializeField] private GameObject doneStateRoot;
        [SerializeField] private GameObject unlockingStateRoot;
        [SerializeField] private GameObject idleStateRoot;
        [SerializeField] private GameObject openNowText;
        [SerializeField] private GameObject timerCrateName;
        [SerializeField] private GameObject centeredCrateName;
        [SerializeField] private GameObject highlightBar;
        [SerializeField] private GameObject highlightShadow;

        // Popups
        [SerializeField] private PopupID crateUnlockPopupId;

        [SerializeField] private Image crateImage;
        [SerializeField] private Image backingImage;

        // Sprites
        [Space]
        [Header("Sprite References")]
        [SerializeField] private Sprite normalBackingSprite;
        [SerializeField] private Sprite unlockBackingSprite;

        // Local Notifications
        [Space]
        [Header("Local Notifications")]
        [SerializeField] private ContentId localNotificationMessage;
        [SerializeField] private LocalNotificationId crateNotificationId;
        [SerializeField] private PlaceholderId cratePlaceHolder;

        /* Exposed */
        [NonSerialized] public CrateSlotManager SlotManager;
        /// <summary>
        /// These three values are what the timer and locked-in texts show. They hold the full
        /// unlock duration from CheckTotalUnlockTime when the slot is idle, and the remaining
        /// countdown written by Update while it is Running.
        /// </summary>
        public int Hours => hours;
        public int Minutes => minutes;
        public int Seconds => seconds;
        /// <summary>
        /// The gem price to skip the remaining time. It is only recomputed in Update while the slot
        /// is Running, so UnlockEarly and the gem button call Update first to get a current price.
        /// </summary>
        public int ExpectedPremiumCost { get; private set; }
        public CrateSlotState State { get; private set; }

        /* References */
        [ComponentRef] private FundsChecker fundChecker;
        [SingletonRef] private MetagameSystem metagame;
        [SingletonRef] private PopupManager popupManager;
        [SingletonRef] private NotificationController notificationController;
        [SingletonRef] private LocalizationManager localizationManager;

        /// <summary>
        /// Compared with requiredPlayerLevel, which comes from the title data for this slot index,
        /// to pick the slot's label text.
        /// </summary>
        private int currentPlayerLevel;
        private int requiredPlayerLevel;

        private int hours;
        private int minutes;
        private int seconds;

        /// <summary>
        /// The absolute time on the TimeUtil.GetTime clock at which the running crate finishes. It
        /// is set only when UpdateSlot enters Running, and both Update and ScheduleNotification
        /// count down from it.
        /// </summary>
        private int currentUnlockTime;

        /* Runtime */
        private PlayerCrateSlot slot;
        /// <summary>
        /// The total unlock duration from the matching crate definition, or 0 when no definition
        /// matches the crate's type and variant.
        /// </summary>
        private int crateUnlockTime;

        /* Functions */

        public void OnStartButtonPressed()
        {
            var crateId = slot.CrateType.Value;
            var crate = itemList.FindByName(crateId);
            
            // If no slot is running, confirming the modal simply starts this slot. Otherwise,
            // confirming cross-unlocks: the running slot is force-opened with gems, and this slot
            // starts only if that succeeds.
            var slotManager = SlotManager.GetCurrentRunning();
            if (slotManager == null)
            {
                popupManager.QueuePopup(crateUnlockPopupId, bootup =>
                {
                    var modal = bootup.GetComponent<CrateUnlockModal>();
                    modal.Initialize(crateId, State, crate, () =>{
                            StartUnlocking();
                    }, this, false, false);
                });
            }
            else
            {
                popupManager.QueuePopup(crateUnlockPopupId, bootup =>
                {
                    var modal = bootup.GetComponent<CrateUnlockModal>();
                    modal.Initialize(crateId, State, crate, () =>
                        {
                            // The running slot is looked up again when the player confirms,
                            // instead of being captured before the modal opened.
                            var currentlyRunning = SlotManager.GetCurrentRunning();
                            SlotManager.CrossUnlock(currentlyRunning, this);
                        }, this, true, false);
                });
            }
        }
        
        public void OnOpenButtonPressed()
        {
            var crateId = slot.CrateType.Value;
            var crate = itemList.FindByName(crateId);
            
            var crateType = slot.CrateType.Value;
            // Opening without a cost is the free open; UnlockEarly and the gem button pass
            // ExpectedPremiumCost instead.
            var action = new OpenCrateSlotAction(slotIndex);
            metagame.ExecuteAction(action);
            Open(crateType);
        }
        
        public void OnGemButtonPressed()
        {
            var crateId = slot.CrateType.Value;
            var crate = itemList.FindByName(crateId);

            popupManager.QueuePopup(crateUnlockPopupId, bootup =>
            {
                var modal = bootup.GetComponent<CrateUnlockModal>();
                modal.Initialize(crateId, State, crate, () =>
                {
                    // Update refreshes the gem price to the remaining time at the moment of
                    // confirmation. Without enough gems, no action is executed.
                    Update();
                    if(fundChecker.CheckIfHasEnoughFunds(ExpectedPremiumCost, FundingType.Gems))
                    {
                        var crateType = slot.CrateType.Value;
                        var action = new OpenCrateSlotAction(slotIndex, ExpectedPremiumCost);
                        metagame.ExecuteAction(action);
                        Singletons.Get<BIManager>().RecordCrateForceOpen(slot.Key, ExpectedPremiumCost);
                        Open(crateType);
                    }
        
                }, this, false, true);
            });
        }

        public void StartUnlocking()
        {
            // This method does not touch the visuals. They change through OnSlotDataChanged
            // whenever the slot data it subscribes to changes.
            var action = new UseCrateSlotAction(slotIndex);
            metagame.ExecuteAction(action);
        }

        public bool UnlockEarly()
        {
            // The return value tells CrateSlotManager.CrossUnlock whether to start the next slot.
            // If this slot is not Running, Update leaves ExpectedPremiumCost at its last value.
            Update();
            
            if(fundChecker.CheckIfHasEnoughFunds(ExpectedPremiumCost, FundingType.Gems))
            {
                var crateType = slot.CrateType.Value;
                var action = new OpenCrateSlotAction(slotIndex, ExpectedPremiumCost);
                metagame.ExecuteAction(action);
                
                Singletons.Get<BIManager>().RecordCrateForceOpen(slot.Key, ExpectedPremiumCost);
                Open(crateType);
                return true;
            }
            return false;
        }

        /* Helpers */

        private void Open(string crateType)
        {
            LogInfo("opening slot type % variant %", slot.CrateType.Value, slot.CrateVariant.Value);
            Singletons.Get<CrateOpener>().OpenCrates(crateType);
            // Every open path passes through here. The stored id is cancelled and then blanked,
            // which lets ScheduleNotification schedule again for the next running crate.
            notificationController.CancelLocalNotification(PlayerPrefs.GetString(crateNotificationId.name));
			PlayerPrefs.SetString(crateNotificationId.name, string.Empty);
        }

        /// <summary>
        /// Called when CrateType or UnlockTime changes. It is also called from OnEnable for the
        /// initial state and from Update when the countdown ends.
        /// </summary>
        private void OnSlotDataChanged()
        {
            var crateType = slot.CrateType.Value;
            var unlockTime = slot.UnlockTime.Value;

            UpdateSlot(crateType, unlockTime);
        }

        /* Unity Functions */

        protected override void Awake()
        {
            base.Awake();

            // The placeholders are bound as closures, so each re-localization reads the current
            // field values. Update therefore only needs to call OnUpdateLocalization.
            timerText.LocalPlaceholderMap[PlaceholderId.Hours] = () => hours;
            timerText.LocalPlaceholderMap[PlaceholderId.Minutes] = () => minutes;
            timerText.LocalPlaceholderMap[PlaceholderId.Seconds] = () => seconds;
            gemCostText.LocalPlaceholderMap[premiumCostId] = () => ExpectedPremiumCost;
            crateSlotText.LocalPlaceholderMap[playerLevelId] = () => requiredPlayerLevel;
        }


        /// <summary>
        /// Shows the full duration of an idle crate. A nonzero hours part uses the normal text with
        /// hours; when the hours part is zero, the tutorial text is used and shows only seconds.
        /// </summary>
        private void SetLockedText()
        {
            // set fixed text
            CrateDefinition matchingCrateDef = null;
            // A missing definition gives a duration of 0, which leads to the tutorial text.
            ClientPlayerLoader.Player.TitleData.Crates.TryGetValue(CrateDefinition.CreateKey(slot.CrateType.value, slot.CrateVariant.Value), out matchingCrateDef);
            var hasUnlockTime = matchingCrateDef != null;
            crateUnlockTime = hasUnlockTime ? matchingCrateDef.UnlockTime : 0;
            CheckTotalUnlockTime();
            if (hours != 0)
            {
                lockedInText.ContentId = lockedTimeNormal;
                lockedInText.LocalPlaceholderMap[PlaceholderId.Hours] = () => Hours;
            }
            else
            {
                lockedInText.ContentId = lockedTimeTutorial;
                lockedInText.LocalPlaceholderMap[PlaceholderId.Seconds] = () => Seconds;
            }
        }

        /// <summary>
        /// Picks the state from the data. Null contents mean Empty, and a negative unlock time
        /// means Idle, waiting to be started. An unlock time strictly before now means Done, and
        /// anything else means Running. Example: -1 gives Idle, now-5 gives Done, and now+600 gives
        /// Running. Highlights are reset first, so only the Done branch turns them back on.
        /// </summary>
        private void UpdateSlot(string contents, int unlockTime)
        {
            TurnOffHighlights();
            lockedInTextGameObject.SetActive(false);
            if (contents == null)
            {
                State = CrateSlotState.Empty;
                emptyRoot.SetActive(true);
                filledRoot.SetActive(false);
            }
            else
            {
                var crate = itemList.FindByName(contents);
                Assert(crate != null, "Couldn't find crate with name '%'", contents);
                // The normal sprite is set here on every refresh of a filled slot; this is what
                // undoes the Done branch's highlight sprite.
                crateImage.sprite = crate.Sprite;
                crateNameText.ContentId = crate.NameContent;
                centeredCrateNameText.ContentId = crate.NameContent;
                
                emptyRoot.SetActive(false);
                filledRoot.SetActive(true);
                if (unlockTime < 0)
                {
                    lockedInText.gameObject.SetActive(true);

                    SetLockedText();
                    
                    State = CrateSlotState.Idle;
                    timerRoot.SetActive(false);
                    doneStateRoot.SetActive(false);
                    unlockingStateRoot.SetActive(false);
                    idleStateRoot.SetActive(true);
                }
                else
                {
                    idleStateRoot.SetActive(false);
                    timerRoot.SetActive(true);
                    if (unlockTime < TimeUtil.GetTime())
                    {
                        State = CrateSlotState.Done;
                        doneStateRoot.SetActive(true);
                        unlockingStateRoot.SetActive(false);
                        crateImage.sprite = crate.HighlightSprite;
                        
                        TurnOnHighlights();
                    }
                    else
                    {
                        openNowText.SetActive(true);
                        timerCrateName.SetActive(true);
                        centeredCrateName.SetActive(false);
                        var crateName = localizationManager.GetLocalizedTextString(crate.NameContent);
                        // This must be stored before ScheduleNotification runs, because the
                        // notification delay is computed from it.
                        currentUnlockTime = unlockTime;
                        
                        ScheduleNotification(crateName);

                        State = CrateSlotState.Running;
                        unlockingStateRoot.SetActive(true);
                        doneStateRoot.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// The Done look: highlighted backing, bar and shadow, the centred name instead of the
        /// timer name, and the timer hidden.
        /// </summary>
        private void TurnOnHighlights()
        {
            highlightBar.SetActive(true);
            backingImage.sprite = unlockBackingSprite;
            timerRoot.SetActive(false);
            highlightShadow.SetActive(true);
            centeredCrateName.SetActive(true);
            timerCrateName.SetActive(false);
            openNowText.SetActive(false);
        }
        
        /// <summary>
        /// Resets the look before every UpdateSlot. The Running branch then re-enables the timer
        /// name and the open-now text.
        /// </summary>
        private void TurnOffHighlights()
        {
            highlightBar.SetActive(false);
            backingImage.sprite = normalBackingSprite;
            highlightShadow.SetActive(false);
            centeredCrateName.SetActive(true);
            timerCrateName.SetActive(false);
            openNowText.SetActive(false);
        }
        
        /// <summary>
        /// Splits the crate's full duration into the same hours, minutes and seconds fields that
        /// Update writes while the slot is Running.
        /// </summary>
        public void CheckTotalUnlockTime()
        {
            var hms = DJTimeUtil.GetHMSFromSeconds(crateUnlockTime);
            hours = hms.Hours;
            minutes = hms.Minutes;
            seconds = hms.Seconds;
        }

        /// <summary>
        /// The countdown runs only while the slot is Running. The remaining time is clamped to 0,
        /// so the cost and display never go negative. The texts are refreshed only when the hours,
        /// minutes or seconds actually change.
        /// </summary>
        private void Update()
        {
            if (State == CrateSlotState.Running)
            {
                var yetToUnlock = currentUnlockTime - TimeUtil.GetTime();
                yetToUnlock = Math.Max(0, yetToUnlock);
                ExpectedPremiumCost = PremiumUtil.BuyTime(ClientPlayerLoader.Player, yetToUnlock);
                
                var hms = DJTimeUtil.GetHMSFromSeconds(yetToUnlock);
                var dirty = hms.Hours != hours || hms.Minutes != minutes || hms.Seconds != seconds;
                hours = hms.Hours;
                minutes = hms.Minutes;
                seconds = hms.Seconds;
                
                if (dirty)
                {
                    timerText.OnUpdateLocalization();
                    gemCostText.OnUpdateLocalization();
                }

                // Example: when now equals the unlock time, UpdateSlot still picks Running because
                // its test is strictly-before. This check then repeats each frame until the clock
                // passes the unlock time and Done sticks.
                if (yetToUnlock <= 0)
                {
                    State = CrateSlotState.Done;
                    OnSlotDataChanged();
                }
            }
        }
        
        private void OnLevelChanged(int newLevel)
        {
            currentPlayerLevel = newLevel;
            UpdateLockedState();
        }

        private void UpdateLockedState()
        {
            // Reaching the required level exactly already counts as unlocked. For example, with 5
            // required, level 5 shows the default text and level 4 shows the locked text with the
            // level placeholder.
            if (currentPlayerLevel >= requiredPlayerLevel)
            {
                crateSlotText.ContentId = defaultCrateSlotContent;
            }
            else
            {
                crateSlotText.ContentId = lockedCrateSlotContent;
            }
        }
		
        /// <summary>
        /// The slot list must contain slotIndex. The handlers are subscribed before the first
        /// OnSlotDataChanged call, so any later change is caught.
        /// </summary>
        private void OnEnable()
        {
            var player = ClientPlayerLoader.Player;
            var slots = player.UserReadOnlyData.CrateSlots.Value.Slots.list;
            slot = slots[slotIndex];
            slot.CrateType.OnChanged.UnityEvt += OnSlotDataChanged;
            slot.UnlockTime.OnChanged.UnityEvt += OnSlotDataChanged;

            OnSlotDataChanged();
            
            
            // This is the same definition lookup as SetLockedText. Repeating it here sets
            // crateUnlockTime for slots that are not Idle as well.
            CrateDefinition matchingCrateDef = null;

            player.TitleData.Crates.TryGetValue(CrateDefinition.CreateKey(slot.CrateType.value, slot.CrateVariant.Value), out matchingCrateDef);

            var hasUnlockTime = matchingCrateDef != null;

            crateUnlockTime = hasUnlockTime ? matchingCrateDef.UnlockTime : 0;
            requiredPlayerLevel = player.TitleData.CrateSlots[slotIndex].UnlockLevel;
            // The Level statistic is found by name. OnDisable finds it again by the same name to
            // remove this handler.
            var statLevel = StatGetter.GetValueByName(player.PlayerStatistics, "Level");
            currentPlayerLevel = statLevel.Value;
            statLevel.OnChangedValue.UnityEvt += OnLevelChanged;
            UpdateLockedState();
        }

		private void OnDisable()
        {
            // While the app is closing, the handlers are left attached.
            if (!App.Closing)
            {
                var player = ClientPlayerLoader.Player;
                slot.CrateType.OnChanged.UnityEvt -= OnSlotDataChanged;
                slot.UnlockTime.OnChanged.UnityEvt -= OnSlotDataChanged;
                StatGetter.GetValueByName(player.PlayerStatistics, "Level").OnChangedValue.UnityEvt -= OnLevelChanged;
            }
        }
        
        /* Notifications */
        private void ScheduleNotification(string crateName)
        {
            // A non-empty stored value under the notification id's name stops scheduling; Open
            // blanks that value.
            if (PlayerPrefs.GetString(crateNotificationId.name, string.Empty) != string.Empty)
            {
				return; //Enter this function once - save time at launch
            }
            var timeToSchedule = currentUnlockTime - TimeUtil.GetTime(); //time from now
            if (timeToSchedule > 0) // if timeToSchedule is 0 or less, the notification doesn't get registered.
            {
                // A one-off placeholder map puts the crate's name into the notification message.
                var localizationMap = new Dictionary<PlaceholderId, Func<object>> { { cratePlaceHolder, () => crateName } };
                notificationController.ScheduleLocalNotification(localizationManager.GetLocalizedTextString(localNotificationMessage, localizationMap), timeToSchedule, crateNotificationId.name);
            }
        }
    }
}
