/*
 * A registered singleton that shows the end-of-match screen. ShowEndScreen flips both team IDs for
 * the camera. In a tutorial it disables the configured objects, and otherwise it generates turret
 * cards for the local team. It then activates the screen, formats the score, applies the local
 * team's frame sprites and sets its outcome text to draw, win or lose. The singleton is removed on
 * destroy unless the app is closing.
 */
using System;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.MatchManagement.GameModes;
using Assets.Scripts.Battles.Teams;
using RalneVia;
using RalneVia.Utils;
using RalneVia.SingletonSystem;
using ZALNOZA.ZALROVIO;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    public partial class EndScreenDisplay : DJBehaviour, Singleton
    {
        [SerializeField] private GameObject endScreen;
        [SerializeField] private GameObject[] objectsToDisableOnTraining;
        [SerializeField] private TeamDisplay team1Display;
        [SerializeField] private TeamDisplay team2Display;

        [SerializeField] private ContentId drawContentId;
        [SerializeField] private ContentId winContentId;
        [SerializeField] private ContentId loseContentId;

        [SerializeField] private Sprite headerSprite;
        [SerializeField] private Sprite bodySprite;

        [ComponentRef] private EndScreenScore endScreenScore;
        [ComponentRef] private EndScreenTurretCardDisplay turretCardDisplay;

        [SingletonRef] private GameModeSync gameMode;

        protected override void Awake()
        {
            base.Awake();

            Singletons.Register(this);
        }

        public void ShowEndScreen(TeamID winner, TeamID myTeam)
        {
            // Both IDs are flipped alike, so the comparisons and the panel choice below stay
            // consistent with each other.
            winner = winner.CameraFlipped();
            myTeam = myTeam.CameraFlipped();

            if (gameMode.IsTutorial())
            {
                foreach (var obj in objectsToDisableOnTraining)
                {
                    obj.SetActive(false);
                }
            }
            else
            {
                turretCardDisplay.GenerateTurretCards(myTeam);
            }

            endScreen.SetActive(true);

            // Any value other than TeamOne selects team2Display.
            TeamDisplay myteamDisplay = myTeam == TeamID.TeamOne ? team1Display : team2Display;

            endScreenScore.FormatScore(myTeam);
            SwapSprites(myteamDisplay);

            // A winner of None is treated as a draw.
            if (winner == TeamID.None)
            {
                myteamDisplay.DisplayOutCome(drawContentId);
            }
            else
            {
                bool isWin = winner == myTeam;

                if (isWin)
                {
                    myteamDisplay.DisplayOutCome(winContentId);
                }
                else
                {
                    myteamDisplay.DisplayOutCome(loseContentId);
                }
            }
        }

        private void SwapSprites(TeamDisplay myTeamDisplay)
        {
            myTeamDisplay.HeaderFrame.sprite = headerSprite;
            myTeamDisplay.BodyFrame.sprite = bodySprite;
        }

        private void OnDestroy()
        {
            // During app shutdown the removal is skipped.
            if (!App.Closing)
            {
                Singletons.Remove<EndScreenDisplay>();
            }
        }
    }

    /// <summary>
    /// Serializable so each team's text setter and frame images can be assigned in the inspector.
    /// </summary>
    [Serializable]
    public class TeamDisplay
    {
        [SerializeField] private LocalizedTextSetter outcomeTextSetter;
        public Image HeaderFrame;
        public Image BodyFrame;

        public void DisplayOutCome(ContentId contentId)
        {
            outcomeTextSetter.ContentId = contentId;
        }
    }
}
