/*
 * Decides whether the local player can pay a cost in a given currency and, when not, can open the
 * matching insufficient-funds popup through the FundConverter it receives in Awake.
 */
using System;
using Assets.Scripts.Metagame;
using RalneVia;

namespace Assets.Scripts.Funding
{
    public class FundsChecker : DJBehaviour
    {
        private FundConverter fundsConverter;

        protected override void Awake()
        {
            base.Awake();

            Singletons.Depend<FundConverter>(controller =>
            {
                fundsConverter = controller;
            });
        }

        /// <summary>
        /// Returns true when the balance is at least cost, equality included. Example: cost 300
        /// gold against a balance of 120 gives fundingNeeded 180, returns false and, with
        /// displayPrompt, opens the gold popup for 180. Only Gold and Gems have a popup; the
        /// science types just return false. callback is handed only to the gold popup, where it
        /// runs after a successful conversion, so it is not called when funds already suffice.
        /// </summary>
        public bool CheckIfHasEnoughFunds(int cost, FundingType fundingType, System.Action callback = null, bool displayPrompt = true)
        {
            bool hasEnoughFunds = true;

            // Stays 0 for any type not listed below, so any positive cost then reports
            // insufficient funds.
            int fundingAmount = 0;
            switch (fundingType)
            {
                case FundingType.Gold:
                    fundingAmount = ClientPlayerLoader.Player.SoftCurrency.Value;
                    break;
                case FundingType.Gems:
                    fundingAmount = ClientPlayerLoader.Player.PremiumCurrency.Value;
                    break;
                case FundingType.AlienScience:
                    fundingAmount = ClientPlayerLoader.Player.UserVirtualCurrency.dict["AS"].Value;
                    break;
                case FundingType.BioScience:
                    fundingAmount = ClientPlayerLoader.Player.UserVirtualCurrency.dict["BS"].Value;
                    break;
                case FundingType.DarkScience:
                    fundingAmount = ClientPlayerLoader.Player.UserVirtualCurrency.dict["DS"].Value;
                    break;
                case FundingType.RoboticScience:
                    fundingAmount = ClientPlayerLoader.Player.UserVirtualCurrency.dict["RS"].value;
                    break;
            }


            int fundingNeeded = cost - fundingAmount;

            if (fundingAmount < cost)
            {
                hasEnoughFunds = false;

                if (displayPrompt)
                {
                    switch (fundingType)
                    {
                        case FundingType.Gold:
                            fundsConverter.ShowGoldModal(fundingNeeded, callback);
                            break;
                        case FundingType.Gems:
                            fundsConverter.ShowGemModal();
                            break;
                    }
                }
            }

            return hasEnoughFunds;
        }
    }
}
