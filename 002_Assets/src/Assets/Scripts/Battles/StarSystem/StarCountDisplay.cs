/*
 * Singleton that shows both teams' star counts in localized texts. Awake blanks the count
 * placeholder in both texts and registers the singleton. Once StarManager exists, each time the
 * camera flip is set it stores the manager, subscribes to delayed star updates and binds each
 * placeholder to the star count of the flipped team. UpdateStarCount refreshes only the text of
 * the flipped team, which re-reads its count through the bound function.
 */
using RalneVia;
using RalneVia.SingletonSystem;
using UnityEngine;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.Scripts.Battles.CameraComponents.Flipping;
using Assets.Scripts.Battles.Teams;

namespace Assets.Scripts.Battles.StarSystem
{
    public class StarCountDisplay : DJBehaviour, Singleton
    {
        [SerializeField] private PlaceholderId dynamicValue;
        [SerializeField] private LocalizedTextSetter teamOneCount;
        [SerializeField] private LocalizedTextSetter teamTwoCount;

        private StarManager starManager;

        protected override void Awake()
        {
            base.Awake();

            Singletons.Depend<StarManager>(s =>
            {
                // This runs every time the flip event fires, so the bindings follow the current
                // flip.
                CameraFlipSetting.OnFlipSet.Event += garb =>
                {
                    starManager = s;

                    starManager.OnDelayStarUpdate += UpdateStarCount;

                    teamOneCount.AddReplacementAndUpdate(dynamicValue, () => starManager.GetStarCount(TeamID.TeamOne.CameraFlipped()));
                    teamTwoCount.AddReplacementAndUpdate(dynamicValue, () => starManager.GetStarCount(TeamID.TeamTwo.CameraFlipped()));
                };
            });

            Singletons.Register<StarCountDisplay>(this);

            // Blank until the bindings above are added.
            teamOneCount.LocalPlaceholderMap[dynamicValue] = () => string.Empty;
            teamTwoCount.LocalPlaceholderMap[dynamicValue] = () => string.Empty;
        }

        public void UpdateStarCount(TeamID teamToUpdate, int count)
        {
            teamToUpdate = teamToUpdate.CameraFlipped();
            if (teamToUpdate == TeamID.TeamOne)
            {
                // The count argument is not used here; the text takes its value from the bound
                // function.
                teamOneCount.OnUpdateLocalization();
            }
            else
            {
                teamTwoCount.OnUpdateLocalization();
            }
        }

        private void OnDestroy()
        {
            if (!App.Closing)
            {
                // Stays null if the flip event never fired.
                if(starManager != null)
                {
                    starManager.OnDelayStarUpdate -= UpdateStarCount;
                }
                Singletons.Remove<StarCountDisplay>();
            }
        }
    }
}
