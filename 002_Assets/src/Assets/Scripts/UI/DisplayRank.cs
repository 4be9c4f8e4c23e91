/*
 * Shows the local player's rating for one team in a localized label, or hides the rating texts
 * during a tutorial. In Awake the dynamic placeholder of text is set to empty. Once LocalPlayer is
 * available, each camera flip setting event checks the game mode. It either subscribes to
 * RatedPlayer for the flipped team and writes each rating into rankLabel, or deactivates both text
 * and rankLabel.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles.CameraComponents.Flipping;
using Assets.Scripts.Battles.MatchManagement.GameModes;
using Assets.Scripts.Battles.PlayerRating;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Teams;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class DisplayRank : DJBehaviour
    {
        [SerializeField] private TeamID team;
        [SerializeField] private PlaceholderId dynamicId;
        [SerializeField] private LocalizedTextSetter text;
        [SerializeField] private LocalizedTextSetter rankLabel;
        [SingletonRef] private GameModeSync gameModeSync;

        protected override void Awake()
        {
            base.Awake();
            // An empty provider lets the text render before any rating has arrived.
            text.LocalPlaceholderMap[dynamicId] = () => string.Empty;
            Singletons.Depend<LocalPlayer>(player =>
            {
                CameraFlipSetting.OnFlipSet.Event += garb =>
                {
                    var ratedPlayer = player.GetComponent<RatedPlayer>();

                    if (!gameModeSync.IsTutorial())
                    {
                        ratedPlayer.EventOf(team.CameraFlipped(),
                            rating => { rankLabel.AddReplacementAndUpdate(dynamicId, () => rating); });
                    }
                    else
                    {
                        text.gameObject.SetActive(false);
                        rankLabel.gameObject.SetActive(false);
                    }
                };
            });
        }
    }
}
