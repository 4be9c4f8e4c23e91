/*
 * Fills a crate reward card for either a currency grant or a turret-card grant, and later plays
 * the card's upgrade-progress animation. Both Activate methods first clear the three stored counts
 * and stop the bar lerper. They then set the icon, frame, title, description and amount text
 * through the localized setters. Only the turret path computes the progress bar and stores
 * previous, current and needed counts, which ShowUpgrade reads later. ShowUpgrade must therefore
 * come after an Activate call, and it does nothing after a currency setup because curOwned stays
 * zero.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Metagame;
using Assets.Scripts.UI;
using DG.Tweening;
using RalneVia;
using HeliumMetagame.DataModels;
using HeliumMetagame.DataModels.Entities;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.CrateReveal
{
  public class CrateCard : DJBehaviour
  {
    [Space, Header("Rarity Related")]
    [SerializeField] private Image cardFrame;
    [SerializeField] private UI.RarityMapping.RarityFrameMapping frameMapping;

    [Space, Header("PlaceHolder Ids")]
    [SerializeField, Header("Localization Related")] private PlaceholderId ownedCards;
    [SerializeField] private PlaceholderId neededCards;

    [Header("Content Ids"), Space]
    [SerializeField] private ContentId goldTitleId;
    [SerializeField] private ContentId gemTitleId;
    [SerializeField] private ContentId goldDescriptionId;
    [SerializeField] private ContentId gemDescriptionId;
    [SerializeField] private ContentId numberWithPlus;
    [SerializeField] private ContentId numberWithX;
    [SerializeField] private ContentId[] rarityIds;

    [Header("Localized Text Setters"), Space]
    [SerializeField] private LocalizedTextSetter cardTextLocalizer;
    [SerializeField] private LocalizedTextSetter titleText;
    [SerializeField] private LocalizedTextSetter titleDescription;
    [SerializeField] private LocalizedTextSetter numCardsTextLocalizer;
    [SerializeField] private TextMeshProUGUI titleDescriptionText;

    [Header("Currency Icons"), Space]
    [SerializeField] private CurrencyIconMapping currencyIconMapping;

    [Header("Misc"), Space]
    [SerializeField] private Stat upgradeCardCost;
    [SerializeField] private Image cardIcon;

    [Header("Upgrade Bar Related"), Space]
    [SerializeField] private Image barFill;
    [SerializeField] private Image arrow;
    [SerializeField] private Sprite normalArrow;
    [SerializeField] private Sprite upgradeArrow;
    [SerializeField] private Sprite normalBarFillSprite;
    [SerializeField] private Sprite upgradeBarFillSprite;
    [SerializeField] private UpgradeBarLerper barLerper;

    private WaitForSeconds halfSecond = new WaitForSeconds(0.5f);
    private WaitForSeconds fullSecond = new WaitForSeconds(1f);

    /// <summary>
    /// Counts saved by ActivateTurretAttributes for ShowUpgrade; a curOwned of zero tells
    /// ShowUpgrade to skip the animation.
    /// </summary>
    int prevOwned = 0;
    int curOwned = 0;
    int nextCount = 0;


    [ComponentRef]
    private CrateCardTween cardTweener;

    [SingletonRef]
    private LocalizationManager localizationManager;

    public void ActivateCurrencyAttributes(string currencyCode, int amount)
    {
      // Clearing the counts stops a card that was last used for a turret from replaying that
      // turret's upgrade bar when ShowUpgrade is called.
      prevOwned = 0;
      curOwned = 0;
      nextCount = 0;
      barLerper.Stop();
      // Stops any ShowUpgradeProgress coroutine left running from this card's previous use.
      HideUI();

      titleDescriptionText.color = frameMapping.GetMapping(EntityRarityDefinition.Undefined).labelColor;

      // Only the exact code "PR" selects the gem visuals; any other code, including null, falls
      // through to the coin branch.
      if (currencyCode == "PR")
      {
        cardIcon.sprite = currencyIconMapping.GetIcon(CurrencyDefinition.Gem);
        titleText.ContentId = gemTitleId;
        titleDescription.ContentId = gemDescriptionId;
      }
      else
      {
        cardIcon.sprite = currencyIconMapping.GetIcon(CurrencyDefinition.Coin);
        titleText.ContentId = goldTitleId;
        titleDescription.ContentId = goldDescriptionId;
      }

      // Currency cards always use the Common frame, while their label color comes from the
      // Undefined mapping above.
      cardFrame.sprite = frameMapping.GetMapping(EntityRarityDefinition.Common).PureFrame;

      // The amount is formatted once here, and the lambda returns this fixed string rather than
      // re-reading the amount.
      string localizedAmount = localizationManager.GetLocalizedStringFromNumber(amount);
      cardTextLocalizer.ContentId = numberWithPlus;
      cardTextLocalizer.AddReplacementAndUpdate(PlaceholderId.Dynamic, () => localizedAmount);
    }

    public void ActivateTurretAttributes(Entity entity, int count)
    {
      prevOwned = 0;
      curOwned = 0;
      nextCount = 0;
      barLerper.Stop();

      int level = entity.PlayerData.CustomData.Level.Value;

      // Example: at level 3 the cost is read for level 4, say 10; RemainingUses 8 gives
      // currentOwned 7, and a grant of count 3 gives previousOwned 4, so the fill is 4 / 10 = 0.4.
      // The float casts keep this from being integer division, which would give 0.
      int nextLevelCount = (int)entity.GlobalStats.ByLevel(upgradeCardCost, level + 1);
      int currentOwned = entity.PlayerData.RemainingUses.value - 1; //should be one behind, because then we show upgrade
      int previousOwned = currentOwned - count;
      barFill.fillAmount = ((float)previousOwned) / ((float)nextLevelCount);

      string localizedOwned = localizationManager.GetLocalizedStringFromNumber(previousOwned);
      string localizedNext = localizationManager.GetLocalizedStringFromNumber(Mathf.RoundToInt(nextLevelCount));

      // The owned count goes straight into the placeholder map so that it is already present when
      // AddReplacementAndUpdate runs for the needed count.
      numCardsTextLocalizer.LocalPlaceholderMap[ownedCards] = () => localizedOwned;
      numCardsTextLocalizer.AddReplacementAndUpdate(neededCards, () => localizedNext);

      // Upgrade sprites are chosen from the count before this grant; e.g. previousOwned 10 with
      // nextLevelCount 10 already shows them.
      if (previousOwned >= nextLevelCount)
      {
        barFill.sprite = upgradeBarFillSprite;
        arrow.sprite = upgradeArrow;
      }
      else
      {
        barFill.sprite = normalBarFillSprite;
        arrow.sprite = normalArrow;
      }

      cardIcon.sprite = entity.UnityID.Icon;

      // The rarity's integer value indexes rarityIds, so that array needs an entry for each rarity
      // value, in enum order.
      int rarityAsInt = (int)entity.Definition.Rarity;
      titleDescriptionText.color = frameMapping.GetMapping(entity.Definition.Rarity).labelColor;
      cardFrame.sprite = frameMapping.GetMapping(entity.Definition.Rarity).PureFrame;

      string localizedCount = localizationManager.GetLocalizedStringFromNumber(count);
      cardTextLocalizer.ContentId = numberWithX;
      cardTextLocalizer.AddReplacementAndUpdate(PlaceholderId.Dynamic, () => localizedCount);
      titleText.ContentId = entity.Localization.DisplayNameContent;
      titleDescription.ContentId = rarityIds[rarityAsInt];

      prevOwned = previousOwned;
      curOwned = currentOwned;
      nextCount = nextLevelCount;
    }

    /// <summary>
    /// Waits for the progress bar punch to finish. It then plays the upgrade message only if the
    /// new count reaches the threshold (e.g. 8 to 11 of 10 plays it, 4 to 7 of 10 does not), and
    /// finally starts the bar lerp from the previous to the current count.
    /// </summary>
    IEnumerator ShowUpgradeProgress(int previousOwned, int currentOwned, int nextLevelCount)
    {
      yield return cardTweener.AnimateProgressBarOut().WaitForCompletion();
      if (currentOwned >= nextLevelCount)
      {
        cardTweener.AnimateOutUpgradeMessage();
      }
      barLerper.Begin(previousOwned, currentOwned, nextLevelCount);
    }

    public void ShowUpgrade()
    {
      // curOwned is zero after a currency setup, and also when RemainingUses is 1, so no animation
      // runs in either case.
      if (curOwned != 0)
        StartCoroutine(ShowUpgradeProgress(prevOwned, curOwned, nextCount));
    }

    public void HideUI()
    {
      // Stops every coroutine on this behaviour, including a running ShowUpgradeProgress; it does
      // not stop barLerper.
      StopAllCoroutines();
    }
  }
}
