/*
 * Drives the battle HUD for two teams: health fill bars, health text, star bars and disconnection
 * markers. Each public method first maps the given team through CameraFlipped, so a team is drawn
 * on the side that matches the camera orientation. UpdateHealth only stores targets, and Update
 * eases each fill bar toward its target every frame. The health text reads the current health
 * integers through placeholder lambdas bound in Awake.
 */
using System;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.Teams;
using RalneVia;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Assets.Scripts.UI.ProgressIndicator {
    public partial class ProgressIndicatorDisplay : DJBehaviour, RalneVia.SingletonSystem.Singleton {
        [SerializeField] private Image playerOneHealth;
        [SerializeField] private Image playerOneOneStarBar;
        [SerializeField] private Image playerOneTwoStarBar;
        [SerializeField] private LocalizedTextSetter teamOneHealth;

        [SerializeField] private Image playerTwoHealth;
        [SerializeField] private Image playerTwoOneStarBar;
        [SerializeField] private Image playerTwoTwoStarBar;
        [SerializeField] private LocalizedTextSetter teamTwoHealth;

        [SerializeField] private GameObject playerOneDisconnection;
        [SerializeField] private GameObject playerTwoDisconnection;
        /// <summary>
        /// Scales how fast the fill bars ease toward their targets; Update multiplies it by
        /// unscaled frame time.
        /// </summary>
        [SerializeField] private float lerpSpeed;

        private int playerOneCurrentHealth;
        private int playerTwoCurrentHealth;
        /// <summary>
        /// Fill targets range from 0 to 1; starting at 1 keeps the bars full before the first
        /// health update.
        /// </summary>
        private float playerOneHealth01 = 1;
        private float playerTwoHealth01 = 1;

        protected override void Awake() {
            base.Awake();
            // The lambdas capture the fields, so each localization refresh shows the latest stored
            // health.
            teamOneHealth.LocalPlaceholderMap[PlaceholderId.Dynamic] = () => playerOneCurrentHealth;
            teamTwoHealth.LocalPlaceholderMap[PlaceholderId.Dynamic] = () => playerTwoCurrentHealth;
            Singletons.Register(this);
        }

        public GameObject GetDisconnectUiForTeam(TeamID team) {
            team = team.CameraFlipped();

            if (team == TeamID.TeamOne) {
                return playerOneDisconnection;
            } else {
                // After flipping, any team other than TeamOne is treated as TeamTwo; the assertion
                // only flags anything else.
                Assert(team == TeamID.TeamTwo);
                return playerTwoDisconnection;
            }
        }

        public void AnimateBar(TeamID team, int barIdx) {
            team = team.CameraFlipped();

            Image targetBarObject = null;
            switch (team) {
                case TeamID.TeamOne:
                    if (barIdx == 0) {
                        targetBarObject = playerOneOneStarBar;
                    } else if (barIdx == 1) {
                        targetBarObject = playerOneTwoStarBar;
                    } else {
                        LogError("Invalid barIdx: %", barIdx);
                        return;
                    }
                    break;
                case TeamID.TeamTwo:
                    if (barIdx == 0) {
                        targetBarObject = playerTwoOneStarBar;
                    } else if (barIdx == 1) {
                        targetBarObject = playerTwoTwoStarBar;
                    } else {
                        LogError("Invalid barIdx: %", barIdx);
                        return;
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException("team", team, null);
            }

            // The chosen star bar fades out and grows to double size over half a second; only
            // indices 0 and 1 exist for each team.
            targetBarObject.DOFade(0, 0.5f);
            ((RectTransform)targetBarObject.transform).DOScale(2, 0.5f);
        }

        public void UpdateHealth(TeamID teamToUpdate, int newHealth, int maxHealth) {
            teamToUpdate = teamToUpdate.CameraFlipped();

            // Example: 30 of 120 gives 0.25, while 150 of 100 gives 1.5, which is clamped to 1 for
            // the bar even though the text still shows 150.
            var hpPercent = ((float)newHealth / (float)maxHealth);
            if (teamToUpdate == TeamID.TeamOne) {
                playerOneHealth01 = Mathf.Clamp(hpPercent, 0, 1);
                playerOneCurrentHealth = newHealth;
                // The content is switched to the dynamic one only when needed, so the refresh
                // below renders the placeholder value.
                if (teamOneHealth.ContentId != ContentId.Dynamic) {
                    teamOneHealth.ContentId = ContentId.Dynamic;
                }
                teamOneHealth.OnUpdateLocalization();
            } else {
                playerTwoHealth01 = Mathf.Clamp(hpPercent, 0, 1);
                playerTwoCurrentHealth = newHealth;
                if (teamTwoHealth.ContentId != ContentId.Dynamic) {
                    teamTwoHealth.ContentId = ContentId.Dynamic;
                }
                teamTwoHealth.OnUpdateLocalization();
            }
        }

        private void OnDestroy() {
            // Skips unregistering while the app is closing.
            if (!App.Closing) {
                Singletons.Remove<ProgressIndicatorDisplay>();
            }
        }

        private void Update() {
            // Mathf.Lerp clamps t to the range 0 to 1. Example: lerpSpeed 5 at 0.02 s per frame
            // gives t = 0.1, so a bar at 1 heading to 0.25 drops to 0.925 that frame. Unscaled
            // time keeps the bar moving when timeScale changes.
            playerOneHealth.fillAmount = Mathf.Lerp(playerOneHealth.fillAmount, playerOneHealth01, lerpSpeed * Time.unscaledDeltaTime);
            playerTwoHealth.fillAmount = Mathf.Lerp(playerTwoHealth.fillAmount, playerTwoHealth01, lerpSpeed * Time.unscaledDeltaTime);
        }
    }
}
