/*
 * Fills a crate-unlock popup for one crate slot. Initialize sets the title, image, reward summary,
 * button texts and confirm action from the crate's metadata, the slot state and the unlock flags,
 * and later steps overwrite texts set by earlier ones. Localized placeholders are bound to lambdas
 * that read the slot or metadata live. Update re-renders the timer and button while the progress
 * bar or the other-unlock notice is visible.
 */
using System.Linq;
using Assets.Scripts.Metagame;
using Assets.Scripts.Metagame.Lootboxes;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.UI.Tooltip;
using Assets.Scripts.Utilities.Extensions;
using RalneVia;
using RalneVia.DJLogging;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;
using RalneVia.SingletonSystem;
using HeliumMetagame.DataModels.Entities;
using UnityEngine;
using UnityEngine.UI;

public partial class CrateUnlockModal : DJBehaviour
{
    #region Inspector

    [SerializeField] private CrateContentsTooltipContent tooltipContent;
    [SerializeField] private Image crateImage;
    [SerializeField] private Button confirmButton;
    [SerializeField] private GameObject buttonExtraText;
    [SerializeField] private GameObject contentsComplex;
    [SerializeField] private GameObject contentsSimple;
    [SerializeField] private GameObject anotherUnlockText;
    [SerializeField] private GameObject progressBar;
    [Space, Header("Localization")]
    [SerializeField, Header("Localized Text Setters")]
    private LocalizedTextSetter coinAmount;
    [SerializeField]
    private LocalizedTextSetter totalCardCount;
    [SerializeField]
    private LocalizedTextSetter buttonText;
    [SerializeField]
    private LocalizedTextSetter extraButtonLocalizer;
    [SerializeField]
    private LocalizedTextSetter crateTitle;
    [SerializeField]
    private LocalizedTextSetter[] verboseCardCounts;
    [SerializeField]
    private LocalizedTextSetter timerText;
    [Space, SerializeField, Header("PlaceHolderIds")]
    private PlaceholderId minGoldValueId;
    [SerializeField]
    private PlaceholderId maxGoldValueId;
    [SerializeField]
    private PlaceholderId spriteId;
    [SerializeField]
    private PlaceholderId rarityId;
    [SerializeField]
    private PlaceholderId premiumCost;
    [Space, SerializeField, Header("ContentIds")]
    private ContentId openNowContentId;
    [SerializeField]
    private ContentId startUnlockContentId;
    [SerializeField]
    private ContentId hoursContentId;
    [SerializeField]
    private ContentId secondsContentId;
    [SerializeField]
    private ContentId unlockEarlyId;

    #endregion Inspector

    #region Dependencies

    [SingletonRef]
    private PlayerPlanet playerPlanet;

    [SingletonRef]
    private LocalizationManager localizationManager;

    #endregion Dependencies

    #region API
    
    public void Initialize(string crateType, CrateSlotState state, PlayfabItem crateItem, UnityEngine.Events.UnityAction onClick, CrateSlot slot, bool otherUnlockInProgress = false, bool selfInProgress = false)
    {
        var metaData = playerPlanet.CurrentPlanet.CrateMetas.VGet(crateType);

        buttonExtraText.SetActive(true);

        // This is the default extra text; SetStartText replaces it when no unlock is running.
        extraButtonLocalizer.ContentId = openNowContentId;

        crateTitle.ContentId = crateItem.NameContent;
        crateImage.sprite = crateItem.Sprite;

        // Clearing first stops listeners from earlier Initialize calls piling up. The caller's
        // onClick is added before HideMyself, so it runs first.
        confirmButton.onClick.RemoveAllListeners();
        confirmButton.onClick.AddListener(onClick);
        confirmButton.onClick.AddListener(GetComponent<PopupRegistration>().HideMyself);

        // The complex view is used when any Rare, Epic or Legendary minimum is nonzero: minimums
        // 0, 0 and 1 sum to 1 and select it, while all zeros fall back to the simple coin and card
        // totals.
        bool useComplexRewards = (metaData.MinCounts[EntityRarityDefinition.Rare] + metaData.MinCounts[EntityRarityDefinition.Epic] + metaData.MinCounts[EntityRarityDefinition.Legendary] != 0);

        contentsComplex.SetActive(useComplexRewards);
        contentsSimple.SetActive(!useComplexRewards);

        var isNotAlreadyUnlocking = true;
        // isNotAlreadyUnlocking is fixed at true, so the notice shows exactly when
        // otherUnlockInProgress is set.
        var anotherUnlockInProgress = otherUnlockInProgress && isNotAlreadyUnlocking;
        anotherUnlockText.SetActive(anotherUnlockInProgress);

        // buttonText ends up as the early-unlock text if either flag is set, and otherwise as the
        // start-unlock duration; a Done state below overrides both with open-now.
        if (otherUnlockInProgress)
        {
            SetUnlockEarlyText(slot);
        }

        progressBar.SetActive(selfInProgress);

        if (selfInProgress)
        {
            SetProgressTimerText(slot);
            SetUnlockEarlyText(slot);
        }

        if (!selfInProgress && !otherUnlockInProgress)
        {
            SetStartText(slot);
        }

        if (!useComplexRewards)
        {
            SetGeneralCrateStatTexts(metaData);
        }
        else
        {
            tooltipContent.Initialize(metaData);
        }
        
        
        // Running initializes the tooltip again even when the complex branch already did; Done
        // replaces the button text and hides the extra text.
        switch (state) 
        {
            case CrateSlotState.Idle:
                break;
            case CrateSlotState.Running:
                tooltipContent.Initialize(metaData);
                break;
            case CrateSlotState.Done:
                buttonText.ContentId = openNowContentId;
                buttonExtraText.SetActive(false);
                break;
            case CrateSlotState.Empty:
                break;
            default:
                DJLog.LogWarning("No crate unlock modal configuration defined for CrateSlotState.%.", state);
                break;
        }
    }

    #endregion API
    
    #region Appliers

    /// <summary>
    /// The total is the sum of minimum counts over every rarity; for example, minimums 4, 0, 0 and
    /// 0 give 4. The lambdas are evaluated when OnUpdateLocalization renders each setter.
    /// </summary>
    private void SetGeneralCrateStatTexts(CrateDisplayMetadata metaData)
    {
        int totalMinCards = metaData.MinCounts.Values.Sum();
        totalCardCount.LocalPlaceholderMap[spriteId] = () => 2;
        totalCardCount.LocalPlaceholderMap[PlaceholderId.Dynamic] = () => totalMinCards;
        totalCardCount.OnUpdateLocalization();

        coinAmount.LocalPlaceholderMap[minGoldValueId] = () => metaData.CurrencyMin;
        coinAmount.LocalPlaceholderMap[maxGoldValueId] = () => metaData.CurrencyMax;
        coinAmount.OnUpdateLocalization();
    }

    private void SetStartText(CrateSlot slot)
    {
        // This is called before Hours and Seconds are read for the label.
        slot.CheckTotalUnlockTime();

        extraButtonLocalizer.ContentId = startUnlockContentId;
        // Hours are shown when nonzero; an unlock of zero hours shows the seconds text instead.
        if (slot.Hours != 0)
        {
            buttonText.ContentId = hoursContentId;
            buttonText.LocalPlaceholderMap[PlaceholderId.Hours] = () => slot.Hours;
        }
        else
        {
            buttonText.ContentId = secondsContentId;
            buttonText.LocalPlaceholderMap[PlaceholderId.Seconds] = () => slot.Seconds;
        }
    }

    private void SetUnlockEarlyText(CrateSlot slot)
    {
        // The cost comes from whichever slot is currently running, which may be another crate's
        // slot when a different unlock is in progress.
        var currentlyUnlockingSlot = slot.SlotManager.GetCurrentRunning();
        
        buttonText.ContentId = unlockEarlyId;
        buttonText.LocalPlaceholderMap[premiumCost] = () => currentlyUnlockingSlot.ExpectedPremiumCost;
    }

    private void SetProgressTimerText(CrateSlot slot)
    {
        // The lambdas read the slot on each render, and Update triggers those renders every frame
        // while the progress bar is visible.
        timerText.LocalPlaceholderMap[PlaceholderId.Hours] = () => slot.Hours;
        timerText.LocalPlaceholderMap[PlaceholderId.Minutes] = () => slot.Minutes;
        timerText.LocalPlaceholderMap[PlaceholderId.Seconds] = () => slot.Seconds;
    }

    private void Update()
    {
        // Redrawing each frame makes the timer and button pick up the slot's current values; when
        // both objects are active, buttonText is redrawn twice per frame.
        if (progressBar.activeInHierarchy)
        {
            timerText.OnUpdateLocalization();
            buttonText.OnUpdateLocalization();
        }
        if (anotherUnlockText.activeInHierarchy)
        {
            buttonText.OnUpdateLocalization();
        }
    }

    #endregion Appliers
}
