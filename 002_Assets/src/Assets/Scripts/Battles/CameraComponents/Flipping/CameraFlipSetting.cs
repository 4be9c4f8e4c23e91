/*
 * Decides once the local player's team is known whether the battle view is mirrored horizontally.
 * It waits for the LocalPlayer singleton, then listens for that player's team being set. It
 * compares the team with the player's stored handedness choice, writes the static Flip, and fires
 * OnFlipSet so other components can mirror themselves.
 */
namespace Assets.Scripts.Battles.CameraComponents.Flipping
{
    using Assets.Scripts.Battles.Players;
    using Assets.Scripts.Battles.Teams;
    using Assets.Scripts.Settings;
    using Assets.Scripts.Utilities;
    using RalneVia;
    using RalneVia.Utils;
    using UnityEngine;

    public class CameraFlipSetting : DJBehaviour
    {
        [SingletonRef]
        private GameConfiguration gameConfig;

        [SerializeField]
        private Setting handednessSetting;

        [SerializeField]
        private SettingChoice leftHand;

        [SerializeField]
        private SettingChoice rightHand;

        private SettingChoice currentOption = null;

        /// <summary>
        /// Static so camera and layout code can read it without a reference. It keeps its last
        /// value after this object is destroyed.
        /// </summary>
        public static bool Flip
        {
            get; private set;
        }

        public static OneTimeEvent<bool> OnFlipSet = new OneTimeEvent<bool>();

        protected override void Awake()
        {
            base.Awake();

            this.Singletons.Depend<LocalPlayer>(
                player =>
                {
                    player.GetComponent<Team>().OnTeamSet.Event += myTeam =>
                        {
                            currentOption = this.gameConfig.GetConfiguration(this.handednessSetting);

                            // No flip for TeamOne with the left-hand choice or TeamTwo with the
                            // right-hand choice. Every other combination, including an unmatched
                            // choice, flips.
                            if (myTeam == TeamID.TeamOne && currentOption == this.leftHand ||
                                myTeam == TeamID.TeamTwo && currentOption == this.rightHand)
                            {
                                Flip = false;
                            }
                            else
                            {
                                Flip = true;
                            }

                            OnFlipSet.Fire(Flip);
                        };
                });
        }

        private void OnDestroy()
        {
            // Replaces the static event with a new instance, so handlers added during this battle
            // are dropped and a later scene subscribes to a fresh event.
            OnFlipSet = new OneTimeEvent<bool>();
        }
    }
}
