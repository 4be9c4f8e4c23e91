/*
 * Fills the end screen's score text, with the local side's star count in the left placeholder and
 * the opposing count in the right. FormatScore reads both counts from the StarManager singleton.
 * It picks which count is whose by comparing the team with the result of its CameraFlipped(). It
 * then hands both numbers to the localized text setter as formatters and refreshes the text.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles.StarSystem;
using Assets.Scripts.Battles.Teams;
using RalneVia;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.UI
{
    class EndScreenScore : DJBehaviour
    {
        [SerializeField] private PlaceholderId leftScore;

        [SerializeField] private PlaceholderId rightScore;

        [SerializeField] private LocalizedTextSetter scoreSetter;

        private StarManager starManager;
        
        private LocalizationManager localizationManager;


        public void FormatScore(TeamID myTeam)
        {
            // Both singletons are looked up on every call, so they must already be registered
            // before FormatScore runs.
            starManager = Singletons.Get<StarManager>();
            localizationManager = Singletons.Get<LocalizationManager>();
            
            int ownScore = 0;
            int otherScore = 0;
            
            Debug.Log("My Team = " + myTeam);
            
            if (myTeam == TeamID.TeamOne)
            {
                Debug.Log("In First Condition");

                // Example: for TeamOne, if CameraFlipped() gives TeamOne, own comes from
                // TeamOneCount and other from TeamTwoCount. Any other result swaps the two counts.
                ownScore = myTeam.CameraFlipped() == TeamID.TeamOne
                    ? starManager.TeamOneCount
                    : starManager.TeamTwoCount;

                otherScore = myTeam.CameraFlipped() == TeamID.TeamOne
                    ? starManager.TeamTwoCount
                    : starManager.TeamOneCount;
            }
            else
            {
                Debug.Log("In Second Condition");

                // Mirrors the first branch: if CameraFlipped() gives TeamTwo, own comes from
                // TeamTwoCount. Otherwise the counts swap.
                ownScore = myTeam.CameraFlipped() == TeamID.TeamTwo
                    ? starManager.TeamTwoCount
                    : starManager.TeamOneCount; 

                otherScore = myTeam.CameraFlipped() == TeamID.TeamTwo
                    ? starManager.TeamOneCount
                    : starManager.TeamTwoCount;
                
            }
            
            // The lambdas capture the computed locals, so later localization refreshes reformat
            // these same numbers with "N0" rather than rereading the star counts.
            scoreSetter.LocalPlaceholderMap[leftScore] = () => localizationManager.GetLocalizedStringFromNumber(ownScore, "N0");
            scoreSetter.LocalPlaceholderMap[rightScore] =  () => localizationManager.GetLocalizedStringFromNumber(otherScore, "N0");
            // Applies the new placeholder values to the text straight away.
            scoreSetter.OnUpdateLocalization();
        }
    }
}
