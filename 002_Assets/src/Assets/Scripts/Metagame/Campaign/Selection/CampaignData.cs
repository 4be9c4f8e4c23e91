/*
 * Holds the tutorial picked for the next battle and announces it once, when matchmaking starts,
 * through OnCampaignSelected. The first instance registers itself as the singleton and later ones
 * remove themselves. Callers pick a tutorial directly or by index into the collection. Match
 * clean-up or a cancelled connection unregisters the singleton and destroys its whole object.
 */
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.Maps;
using Assets.Scripts.PlayFab;
using Assets.Scripts.Tutorial;
using Assets.Scripts.Utilities;
using RalneVia;
using RalneVia.SingletonSystem;
using RalneVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Metagame.Campaign.Selection
{
    public class CampaignData : DJBehaviour, Singleton
    {
        [SerializeField] TutorialCollection tutoralCollection;

        /// <summary>
        /// LoadCampaign checks Fired, so this fires at most once for each instance.
        /// </summary>
        public OneTimeEvent<TutorialId> OnCampaignSelected = new OneTimeEvent<TutorialId>();

        public TutorialId Campaign { get; private set; }

        private PlayFabMatchmaking playFabMatchMaking;

        protected override void Awake()
        {
            base.Awake();
            if (Singletons.IsRegistered<CampaignData>())
            {
                // Destroy(this) removes only this duplicate component; its GameObject stays.
                Destroy(this);
                return;
            }

            Singletons.Register<CampaignData>(this);

            Singletons.Depend<PlayFabMatchmaking>(matchmaking =>
            {
                this.playFabMatchMaking = matchmaking;
                matchmaking.OnStartMatchmaking += LoadCampaign;
            });

            Singletons.Depend<GameLifeCycle>(game =>
            {
                game.OnMatchCleanUp.Event += OnCleanUp;
            });

            Singletons.Depend<ApplicationLifeCycle>(game =>
            {
                game.OnCancelConnection.Add(OnCleanUp);
            });
        }

        private void OnDestroy()
        {
            // The Unity bool check is false when matchmaking never arrived or has already been
            // destroyed.
            if (!App.Closing && this.playFabMatchMaking)
            {
                this.playFabMatchMaking.OnStartMatchmaking -= LoadCampaign;
            }
        }

        private void OnCleanUp()
        {
            // This singleton registry may be null if we cancel our connection before videos are done buffering
            if (Singletons != null)
            {
                Singletons.Remove<CampaignData>();
            }
            // Both clean-up events call this method, and this evaluates false once Unity has
            // destroyed the component, so a second call only skips the destroy.
            if (this && this.gameObject)
            {
                Destroy(this.gameObject);
            }
        }

        public void Set(int id, bool reset = false)
        {
            TutorialId[] tutorialsList = tutoralCollection.Tutorials;
            // With 5 tutorials, 7 clamps to 4 and -2 to 0. An empty collection ends at index 0 and
            // throws.
            if (id >= tutorialsList.Length)
            {
                id = tutorialsList.Length - 1;
            }
            if (id < 0)
            {
                id = 0;
            }
            Set(tutorialsList[id], reset);
        }

        public void Set(TutorialId campaign, bool reset = false)
        {
            Campaign = campaign;
            LogInfo("Selected campaign %", campaign);
        }

        public void LoadCampaign()
        {
            if (this.OnCampaignSelected.Fired)
            {
                return;
            }

            // With nothing selected, nothing fires and the event stays unfired, so a later call
            // can still announce a selection.
            if (this.Campaign != null)
            {
                OnCampaignSelected.Fire(Campaign);
            }
        }
    }
}
