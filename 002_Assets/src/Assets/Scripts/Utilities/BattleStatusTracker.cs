/*
 * Records battle analytics through BIManager, and only on an active network client. Awake
 * subscribes handlers to singleton events, and the handlers share the tracker's flags, timestamps
 * and card table. Elapsed times for the opponent search and loading are measured from
 * sceneLoadTime. Match start and end produce a result, a length, an overtime flag and a star
 * count. Card stats are collected from hands, counted on spawns, and sent with the battle end.
 * OnMatchStarted must fire first, or hands and spawns are ignored and an end is reported as false.
 */
using System.Collections.Generic;
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Battles.Entities.EntityHands;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.StarSystem;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.NetworkComms;
using Assets.Scripts.Tutorial;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Utilities
{
    public class BattleStatusTracker : DJBehaviour
    {
        /// <summary>
        /// Gates hand and spawn tracking. A match end that arrives while this is false is recorded
        /// as a false end instead of a result.
        /// </summary>
        private bool matchHasStarted = false;
        /// <summary>
        /// Set by the overtime event and never cleared here. It is passed unchanged to the battle
        /// end record.
        /// </summary>
        private bool overtimeTriggered = false;

        /// <summary>
        /// Set when the match starts and subtracted at the end. A start at 30.0s and an end at
        /// 210.5s give a length of 180.5.
        /// </summary>
        private float battleStartTime;

        /// <summary>
        /// Name of the last tutorial that was started. Only populated if the game is a tutorial. This helps
        /// with the logic for recording that a tutorial has completed.
        /// </summary>
        private string activeTutorialName = null;
        
        /// <summary>
        /// Keyed by card ID. Filled from hands and incremented by spawns. Writing through the
        /// indexer means a repeated ID replaces the stored object.
        /// </summary>
        private Dictionary<string, CardUsageStat> cardStats = new Dictionary<string, CardUsageStat>();

        /// <summary>
        /// Game time at which the scene Awake was called
        /// </summary>
        private float sceneLoadTime = 0f;

        /// <summary>
        /// Resolves the BIManager singleton on every access rather than holding a reference.
        /// </summary>
        private BIManager BI
        {
            get { return Singletons.Get<BIManager>(); }
        }

        protected override void Awake()
        {
            base.Awake();
            // When no client is active, no handler is registered and sceneLoadTime stays 0.
            if (NetworkClient.active)
            {
                Singletons.Depend<GameLifeCycle>(lifecycle =>
                {
                    lifecycle.OnMatchStart.Event += OnMatchStarted;
                    lifecycle.OnMatchEnd.Event += OnMatchEnded;
                    lifecycle.OnMatchOvertime += OnOvertimeTriggered;
                });
                Singletons.Depend<LocalPlayer>(OnPlayerLoaded);
                Singletons.Depend<GlobalEntitySpawner>(ges => { ges.OnEntitySpawned += OnEntitySpawned; });
                Singletons.Depend<NetworkingManager>(net =>
                {
                    net.OnServerDisconnectEvent += OnServerDisconnect;
                    net.OnClientErrorDisconnectEvent += OnClientErrorDisconnect;
                });
                Singletons.Depend<TutorialManager>(tm =>
                {
                    tm.OnStarted += OnTutorialStarted;
                    tm.OnFinished += OnTutorialFinished;
                });
                Singletons.Depend<PlayerSpawner>(ps => { ps.OnAllPlayersSpawned.Event += OnAllPlayersSpawned; });
                // The handler is wrapped in a lambda because the list takes a parameterless
                // action.
                Singletons.Depend<ApplicationLifeCycle>(alc => { alc.OnCancelConnection.Add(() => OnCancelConnection()); });
                
                // Baseline for the opponent search and loading times recorded by the connection
                // handlers.
                sceneLoadTime = Time.time;
            }
        }

        /// <summary>
        /// Returns true if this is a tutorial.
        /// </summary>
        private bool IsTutorial => !string.IsNullOrEmpty(activeTutorialName);

        private void OnCancelConnection()
        {
            // Reports how long the search ran before it was cancelled, counted from Awake.
            BI.RecordOpponentSearchFail(Time.time - sceneLoadTime);
        }

        private void OnAllPlayersSpawned()
        {
            // Both records use the same elapsed time. Awake at 2.0s and all players spawned at
            // 14.5s give 12.5 for each.
            BI.RecordLoadingTime("OtherPlayerWait", Time.time - sceneLoadTime);
            BI.RecordOpponentSearchSuccess(Time.time - sceneLoadTime);
        }

        /// <summary>
        /// Called when tutorial has been completed
        /// </summary>
        private void OnTutorialFinished(TutorialId tutorial)
        {
            if (tutorial == null)
            {
                LogWarning("Received Tutorial Finish callback with null tutorial");
                return;
            }

            BI.RecordTutorialComplete(tutorial.name);
        }

        /// <summary>
        /// Called when a tutorial is started
        /// </summary>
        private void OnTutorialStarted(TutorialId tutorial, int step)
        {
            if (tutorial == null)
            {
                LogWarning("Received Tutorial Start callback with null tutorial");
                return;
            }

            // Only step 0 counts as a start, so a tutorial entered at a later step records no
            // start and leaves the stored name unchanged.
            if (step != 0)
            {
                return;
            }

            // The stored name makes IsTutorial true and is passed to the battle start and end
            // records.
            activeTutorialName = tutorial.name;
            BI.RecordTutorialStart(activeTutorialName);
        }

        /// <summary>
        /// Called when the client is server has encountered an error (e.g. host timeout, auth error, etc...)
        /// </summary>
        private void OnClientErrorDisconnect()
        {
            BI.RecordBattleConnectionStatus(BattleNetworkStatus.Disconnected);
        }

        /// <summary>
        /// Called when the local client is has been disconnected.
        /// </summary>
        private void OnServerDisconnect(NetworkConnection obj)
        {
            BI.RecordBattleConnectionStatus(BattleNetworkStatus.Disconnected);
        }

        /// <summary>
        /// Subscribe to the OnNewHand event so we can surface
        /// the cards in the decks of this match
        /// </summary>
        private void OnPlayerLoaded(LocalPlayer player)
        {
            // Requires an EntityHandManager on the local player's object.
            player.GetComponent<EntityHandManager>().OnNewHand += OnNewHand;
        }

        /// <summary>
        /// Called when a battle officially begins.
        /// </summary>
        private void OnMatchStarted()
        {
            matchHasStarted = true;
            BI.RecordBattleStart(activeTutorialName);
            battleStartTime = Time.time;
        }

        /// <summary>
        /// Called when overtime kicks in
        /// </summary>
        private void OnOvertimeTriggered()
        {
            overtimeTriggered = true;
        }

        /// <summary>
        /// Called when a battle has completed
        /// </summary>
        private void OnMatchEnded(TeamID teamId)
        {
            if (!matchHasStarted)
            {
                LogWarning("Received a match end event before the game started");
                // Reports the spurious end and skips result, length and card stats.
                BI.RecordBattleFalseEnd();
                return;
            }

            BattleResult battleResult = BattleResult.Draw;
            // The local team is read from the Team component on the local player.
            TeamID localTeamID = Singletons.Get<LocalPlayer>().GetComponent<Team>().TeamIdentifier;
            // A NoTeam winner is a draw. Otherwise the result is a win only when the winning team
            // matches the local team.
            if (teamId == TeamID.NoTeam)
            {
                battleResult = BattleResult.Draw;
            }
            else if (localTeamID == teamId)
            {
                battleResult = BattleResult.Win;
            }
            else
            {
                battleResult = BattleResult.Loss;
            }

            float length = Time.time - battleStartTime;
            // Copies the table's values into the list form the end record takes.
            List<CardUsageStat> stats = new List<CardUsageStat>();
            foreach (var s in cardStats.Values)
            {
                stats.Add(s);
            }

            var starManager = Singletons.Get<StarManager>();
            int starCount = starManager.GetStarCount(localTeamID);
            // Completion is also recorded here for a tutorial battle, in addition to the tutorial
            // finished callback.
            if (!string.IsNullOrEmpty(activeTutorialName))
            {
                BI.RecordTutorialComplete(activeTutorialName);
            }

            BI.RecordBattleEnd(battleResult, length, overtimeTriggered, starCount, stats, activeTutorialName);
        }

        /// <summary>
        /// Ignores hands dealt before the match starts, so cards seen only in earlier hands never
        /// get an entry and their spawns go uncounted.
        /// </summary>
        private void OnNewHand(List<HandEntry> newHand, Entity nextEntity, bool doCycling)
        {
            if (!matchHasStarted)
            {
                return;
            }

            List<CardUsageStat> deckList = new List<CardUsageStat>();
            foreach (HandEntry entry in newHand)
            {
                Entity e = entry.Entity;
                // Hidden or automatically included cards are left out of both the deck record and
                // the usage table.
                if (e.Definition.HiddenFromRoster || e.Definition.IncludedAutomatically)
                {
                    continue;
                }

                CardUsageStat stat = new CardUsageStat();
                stat.CardId = e.ID;
                // The code is the first two characters of the ID in upper case, so "ab123" gives
                // "AB". An ID shorter than two characters throws.
                stat.CardCode = (e.ID).Substring(0, 2).ToUpper();
                stat.Level = e.PlayerData.CustomData.Level.Value;
                deckList.Add(stat);
                cardStats[stat.CardId] = stat;
            }

            // The whole filtered hand is sent each time a new hand arrives.
            BI.RecordBattleDeck(deckList);
        }

        /// <summary>
        /// Called when an entity has been spawned in the game objects
        /// </summary>
        private void OnEntitySpawned(GameObject obj)
        {
            if (!matchHasStarted)
            {
                return;
            }

            if (obj == null)
            {
                return;
            }

            // Spawned objects without an EntityReference are not counted.
            EntityReference reference = obj.GetComponent<EntityReference>();
            if (reference == null)
            {
                return;
            }

            Entity entity = reference.Entity;

            // When the reference holds no entity, it is looked up by its UnityID in EntityDB. If
            // that fails, the spawn is dropped.
            if (entity == null)
            {
                EntityDB entityDb = Singletons.Get<EntityDB>();
                entityDb.All.TryGetValue(reference.UnityID.Id, out entity);
            }

            if (entity != null)
            {
                CardUsageStat stat = null;
                // Only entities whose ID already has an entry from a hand are counted.
                if (cardStats.TryGetValue(entity.ID, out stat))
                {
                    stat.UsageCount++;
                }
            }
        }
    }
}
