/*
 * Grants the local player's end-of-match reward. The grant runs on each GameLifeCycle.OnMatchEnd
 * after this component registers itself in Start. Campaign progress is updated on every peer. On a
 * client with a local player, CreateReward builds one MatchRewardAction from that player's rating
 * effects, star count and team. The action is applied locally through
 * MetagameSystem.ExecuteClientAction, recorded for BI and passed to OnRewarded listeners. The same
 * action is then sent once to the "applyRewards" CloudScript function.
 */
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Networking;
using HeliumMetagame.Actions;
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.MatchManagement.GameModes;
using Assets.Scripts.Metagame.Campaign.Selection;
using Assets.Scripts.Utilities;
using Assets.Scripts.Battles.PlayerRating;
using Assets.Scripts.Battles.StarSystem;
using Assets.Scripts.PlayFab;
using RalneVia;
using RalneVia.SingletonSystem;
using RalneVia.Utils;
using HeliumMetagame.Util;

namespace Assets.Scripts.Metagame
{
    public class MatchRewardComponent : DJBehaviour, Singleton
    {
        [SingletonRef]
        private StarManager stars;

        [SingletonRef]
        private VersionedCloudScript cloudScript;

        [SingletonRef]
        private GameModeSync gameModeSync;

        [SingletonRef]
        private CampaignData campaignData;

        public OneTimeEvent<MatchRewardAction> OnRewarded = new OneTimeEvent<MatchRewardAction>();

        private void Start()
        {
            Singletons.Register(this);

            var lifeCycle = Singletons.Get<GameLifeCycle>();
            // OnMatchEnd receives the winning TeamID; TeamID.None means nobody won.
            lifeCycle.OnMatchEnd.Event += OnMatchEnd;
        }

        private void OnMatchEnd(TeamID winnerId)
        {
            Debug.Log("match rewards winner: " + winnerId);

            UpdateCampaignProgress progress = FindObjectOfType<UpdateCampaignProgress>();
            // This runs before the server check, so campaign progress is updated on the server and
            // on clients whenever an UpdateCampaignProgress object is in the scene.
            if (progress != null)
            {
                progress.UpdateProgress(winnerId);
            }
            
            // if this executes on the server, let the client that owns the player record handle it
            if (NetworkServer.active)
                return;

            var localPlayer = Singletons.TryGet<LocalPlayer>();
            Debug.Log("Match rewards local player: " + localPlayer);
            if (localPlayer == null)
                return;

            // ExecuteClientAction applies the reward to the local player model without adding it
            // to MetagameSystem's send queue, so it reaches PlayFab only through the CloudScript
            // call below.
            var action = CreateReward(localPlayer.gameObject, winnerId);
            Singletons.Get<MetagameSystem>().ExecuteClientAction(action);
            Singletons.Get<BIManager>().RecordBattleRewards(action);

            // Listeners are notified right after the local apply and before the upload, so they
            // see the reward whether or not the CloudScript call later succeeds.
            OnRewarded.Fire(action);

            // The stored player gets the same reward from the CloudScript, which checks that it comes from the player who played
            var request = new RewardsRequest { Actions = new MatchRewardAction[] { action } };
            // The ticket must be stamped before the call, because the request object itself is the
            // function parameter that gets sent.
            Singletons.Get<MatchmakingLogin>().StampTicket(request);
            // Both callbacks only log; a failed upload is neither retried nor rolled back locally.
            cloudScript.ExecuteCloudScript(new ExecuteCloudScriptRequest { FunctionName = "applyRewards", FunctionParameter = request, GeneratePlayStreamEvent = true },
                ok => LogInfo("Sent the match rewards to PlayFab"), err => LogError("Error sending the match rewards to PlayFab:\n%", err.ToString()));

            Debug.Log("match rewards applied");
        }

        /// <summary>
        /// Works out won and lost as follows: with team A and winner B, won is false and lost is
        /// true; with winner TeamID.None both are false, which counts as a tie. Tutorial matches
        /// add a crate only when the campaign grants a reward and both crate fields are non-empty;
        /// every other case yields the plain action.
        /// </summary>
        private MatchRewardAction CreateReward(GameObject player, TeamID winnerId)
        {
            var ratedPlayer = player.GetComponent<RatedPlayer>();
            int winEffect = ratedPlayer.WinEffect;
            int loseEffect = ratedPlayer.LoseEffect;
            int tieEffect = ratedPlayer.TieEffect;

            var teamId = player.GetComponent<global::Assets.Scripts.Battles.Teams.Team>().TeamIdentifier;
            // The local "stars" shadows the field, so the field is reached through this.stars.
            var stars = this.stars.GetStarCount(player.GetComponent<global::Assets.Scripts.Battles.Teams.Team>().TeamIdentifier);

            var won = teamId == winnerId;
            var lost = !won && winnerId != TeamID.None; // only a loss if we lost a team battle, a tie is just a tie

            if (gameModeSync.IsTutorial())
            {

                if (!campaignData.Campaign.grantReward)
                {
                    return new MatchRewardAction(won, lost, stars, TimeUtil.GetTime(), winEffect, loseEffect, tieEffect);
                }

                if (campaignData.Campaign.crateName.IsNullOrEmpty() || campaignData.Campaign.crateVarient.IsNullOrEmpty())
                {
                    return new MatchRewardAction(won,
                                                 lost,
                                                 stars, TimeUtil.GetTime(),
                                                 winEffect,
                                                 loseEffect,
                                                 tieEffect);
                }
                return new MatchRewardAction(won,
                                             lost,
                                             stars,
                                             TimeUtil.GetTime(),
                                             winEffect,
                                             loseEffect,
                                             tieEffect,
                                             campaignData.Campaign.crateName,
                                             campaignData.Campaign.crateVarient);
                    
            }

            return new MatchRewardAction(won, lost, stars, TimeUtil.GetTime(), winEffect, loseEffect, tieEffect);
        }

        private void OnDestroy()
        {
            if (!App.Closing)
                Singletons.Remove<MatchRewardComponent>();
        }

        /// <summary>
        /// Payload for "applyRewards": the reward actions plus whatever authentication fields the
        /// base request carries.
        /// </summary>
        private class RewardsRequest : AuthenticatedCloudScriptRequest
        {
            public MatchRewardAction[] Actions;
        }
    }
}
