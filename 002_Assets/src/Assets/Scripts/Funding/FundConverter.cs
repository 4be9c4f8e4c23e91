/*
 * Shows insufficient-funds popups and carries out the purchase they offer. ShowGoldModal records
 * the shortfall and its gem price in fields, then queues a popup whose button shows that price;
 * clicking it either converts gems into the missing amount and fires the caller's callback, or
 * falls through to the gem popup. The gem popup's button hides the upgrade popup and opens a menu
 * through MenuLauncher. PopupManager and LocalizationManager arrive through Singletons.Depend in
 * Awake, so the Show methods need both to have been delivered first.
 */
using System.Collections;
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles;
using Assets.Scripts.Metagame;
using Assets.Scripts.UI.Popup;
using RalneVia;
using RalneVia.SingletonSystem;
using RalneVia.Utils;
using HeliumMetagame.Actions;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Funding
{
    public class FundConverter : DJBehaviour, Singleton
    {
        [SerializeField]
        private PopupID InformationModalId;

        [SerializeField]
        private PopupID upgradeModalId;

        [ComponentRef]
        private MenuLauncher menuLauncher;

        [Header("Localization")]
        [SerializeField, Space]
        private PlaceholderId dynamicValueId;
        [SerializeField]
        private ContentId dynamicContentId;

        private PopupManager popUpManager;

        /// <summary>
        /// Shared between ShowGoldModal and the click handler; the click reads them when pressed,
        /// so they hold the values from the most recent ShowGoldModal call.
        /// </summary>
        private int currentCost;
        private int amountToGrant;

        private LocalizationManager localizationManager;

        protected override void Awake()
        {
            base.Awake();

            Singletons.Register(this);
            Singletons.Depend<PopupManager>(manager =>
            {
                popUpManager = manager;
            });
            Singletons.Depend<LocalizationManager>(manager =>
            {
                localizationManager = manager;
            });
        }

        #region Modal Mangement

        public void ShowGoldModal(int neededGold, System.Action callback)
        {
            amountToGrant = neededGold;
            // Gem price of neededGold units of the "SO" currency, as computed by ConversionRate
            // for the current player.
            currentCost = HeliumMetagame.DataModels.ConversionRate.GetRequiredNumberOfGems(ClientPlayerLoader.Player, "SO", neededGold);

            popUpManager.QueuePopup(InformationModalId, (obj)=>
            {
                InformationModalConfigurer modalConfig = obj.GetComponent<InformationModalConfigurer>();
                InformationModalUI modalUI = obj.GetComponent<InformationModalUI>();

                modalUI.buttonText[0].ContentId = dynamicContentId;

                // Formatted once when the popup is built, using N0 grouping with a sprite tag
                // appended; the replacement lambda below returns this fixed string.
                string costText = localizationManager.GetLocalizedStringFromNumber(currentCost, "N0") + "<sprite=0>";
                modalConfig.Configure(InformationModalConfigurer.InformationModalType.INSUFFICIENT_FUNDS_GOLD, new UnityAction[] { ()=>
                {
                    OnClickPurchaseGold(callback);
                } }, null);
                // Fills the dynamicValueId placeholder in the first button's text, whose content
                // was switched to dynamicContentId above.
                modalUI.buttonText[0].AddReplacementAndUpdate(dynamicValueId, ()=>costText);
            });
        }

        public void ShowGemModal()
        {
            popUpManager.QueuePopup(InformationModalId, (obj) =>
            {
                InformationModalConfigurer modalConfig = obj.GetComponent<InformationModalConfigurer>();
                modalConfig.Configure(InformationModalConfigurer.InformationModalType.INSUFFICIENT_FUNDS_GEMS, new UnityAction[] { () =>
                {
                    OnClickPurchaseGems();
                } }, null);
            });
        }

        public IEnumerator DelayedShowGemModal()
        {
            // Even this short wait resumes the coroutine no earlier than a later frame, so the
            // popup is queued after the current frame's work.
            yield return new WaitForSeconds(0.001f);
            popUpManager.QueuePopup(InformationModalId, (obj) =>
            {
                InformationModalConfigurer modalConfig = obj.GetComponent<InformationModalConfigurer>();
                modalConfig.Configure(InformationModalConfigurer.InformationModalType.INSUFFICIENT_FUNDS_GEMS, new UnityAction[] { () =>
                {
                    OnClickPurchaseGems();
                } }, null);
            });
        }

        private void OnClickPurchaseGold(System.Action callback)
        {
            var gems = ClientPlayerLoader.Player.PremiumCurrency.value;
            // For example, if the shortfall is priced at 25 gems, a balance of 30 converts and
            // fires the callback, while a balance of 20 opens the gem popup instead.
            if (gems >= currentCost)
            {
                var system = Singletons.Get<MetagameSystem>();
                system.ExecuteAction(new ConversionAction("SO", amountToGrant));
                callback.Fire();
            }
            else
            {
                ShowGemModal();
            }
        }

        private void OnClickPurchaseGems()
        {
            popUpManager.HidePopup(upgradeModalId);
            menuLauncher.LaunchMenu();
        }

        #endregion

        private void OnDestroy()
        {
            if (!App.Closing)
            {
                Singletons.Remove<FundConverter>();
            }
        }
    }
}
