/*
 * Sends gameplay, economy, loading and error analytics to two back ends, GameAnalytics and Unity
 * Analytics, through one scene-persistent singleton. Almost every public Record method checks its
 * input, logs a warning and returns on bad values, then builds an event name or payload and hands
 * it to SendGAEvent and SendUnityAnalyticsEvent. Each of those two helpers checks the global
 * developer switch and its own per-service flag, so callers can send without gating. Currency
 * flows are reported as GameAnalytics resource events, and purchases and crate openings feed
 * RecordCurrencySpent and RecordCurrencyEarned. On clients, a subscription made once the player
 * has loaded turns changes to the player's "Level" statistic into level-up events.
 */
using System.Collections.Generic;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Developer;
using Assets.Scripts.Loading;
using Assets.Scripts.Metagame;
using RalneVia;
using GameAnalyticsSDK;
using HeliumMetagame.Actions;
using HeliumMetagame.DataModels;
using HeliumMetagame.Util;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;

namespace Assets.Scripts.Utilities
{
    /// <summary>
    /// Scene-persistent singleton that other systems fetch to report analytics; CardUsageStat,
    /// defined below, carries the per-card numbers for the battle and deck events.
    /// </summary>
    public class BIManager : DJBehaviour, RalneVia.SingletonSystem.Singleton
    {
        /// <summary>
        /// Optional developer toggle for all analytics; AnalyticsEnabled treats an unassigned
        /// option as on.
        /// </summary>
        [SerializeField]
        private DeveloperOption analyticsEnabled;
        /// <summary>
        /// Per-service switch; it only matters while AnalyticsEnabled is also true.
        /// </summary>
        [SerializeField]
        private bool unityAnalyticsEnabled = true;
        [SerializeField]
        private bool gameAnalyticsEnabled = true;
        /// <summary>
        /// When set, Start tags GameAnalytics with a fixed custom id and skips every player-level
        /// hook, and OnDestroy skips the matching unhooks.
        /// </summary>
        [SerializeField]
        private bool serverMode;

        /// <summary>
        /// Currency ids passed to GameAnalytics resource events and copied into the Unity currency
        /// payloads; determineCurrencyId maps CurrencyDefinition values onto them.
        /// </summary>
        public const string GA_CURRENCYID_COIN = "coin";
        public const string GA_CURRENCYID_GEMS = "gems";
        /// <summary>
        /// Resource item types for currency events; the crate constant also serves as the metaData
        /// key that holds a crate id.
        /// </summary>
        private const string GA_RESOURCE_TYPE_CRATE = "crate";
        private const string GA_RESOURCE_TYPE_PURCHASE = "purchase";
        private const string GA_RESOURCE_TYPE_UNLOCK = "unlock";
        private const string GA_RESOURCE_TYPE_UPGRADE = "upgrade";
        
        /// <summary>
        /// Registering in Awake lets other objects find the manager through Singletons before any
        /// Start runs, and DontDestroyOnLoad keeps that one instance alive across scene loads.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            Singletons.Register(this);
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Hooks are made in Start rather than Awake, so the subscription to ClientPlayerLoader
        /// happens after every Awake has run.
        /// </summary>
        private void Start () 
        {
            if (serverMode)
            {
                GameAnalytics.SetCustomId("helium-server");
            }
            else
            {
                // The level-change hook cannot be attached until a Player exists, so it is
                // deferred to OnPlayerLoaded.
                ClientPlayerLoader.OnPlayerLoaded += OnPlayerLoaded; 
            }
        }

        /// <summary>
        /// Removes both handlers so a destroyed manager is not called by the loader event or by the
        /// player's Level statistic.
        /// </summary>
        private void OnDestroy()
        {
            if (!serverMode)
            {
                ClientPlayerLoader.OnPlayerLoaded -= OnPlayerLoaded;

                // The Level hook was only added if a player loaded, so the player is checked
                // before reaching into its statistics.
                if (ClientPlayerLoader.Player != null)
                    ClientPlayerLoader.Player.PlayerStatistics.GetValueByName("Level").OnChangedValue.UnityEvt -=
                        OnPlayerLevelChange;
            }
        }
        /// <summary>
        /// Attaches to the "Level" statistic's change event; from then on every level change
        /// reaches RecordPlayerLevelUp.
        /// </summary>
        private void OnPlayerLoaded(Player player)
        {
            player.PlayerStatistics.GetValueByName("Level").OnChangedValue.UnityEvt += OnPlayerLevelChange;
        }
        private void OnPlayerLevelChange(int level)
        {
            RecordPlayerLevelUp(level);
        }

        /// <summary>
        /// True when no developer option is assigned or when the option's value is true; every send
        /// path checks this first.
        /// </summary>
        public bool AnalyticsEnabled
        {
            get
            {
                return analyticsEnabled == null || analyticsEnabled.Value;
            }
        }
        /// <summary>
        /// Public entry for Unity custom events; it sends only when both the global switch and
        /// unityAnalyticsEnabled are on, and a null eventData sends the event with no parameters.
        /// </summary>
        public void SendUnityAnalyticsEvent(string eventName, IDictionary<string, object> eventData = null)
        {
            if (AnalyticsEnabled && unityAnalyticsEnabled)
            {
                if (eventData == null)
                {
                    Analytics.CustomEvent(eventName);

                }
                else
                {
                    Analytics.CustomEvent(eventName, eventData);
                }
            }
        }
        /// <summary>
        /// Sends a GameAnalytics design event, with a numeric value only when val has one; it is
        /// gated by the global switch and gameAnalyticsEnabled.
        /// </summary>
        private void SendGAEvent(string eventName, float? val = null)
        {
            if (AnalyticsEnabled && gameAnalyticsEnabled)
            {
                if (val.HasValue)
                {
                    GameAnalytics.NewDesignEvent(eventName, val.Value);
                }
                else
                {
                    GameAnalytics.NewDesignEvent(eventName);
                }
            }
        }

        /// <summary>
        /// Maps the internal currency enum to the GameAnalytics id; any value other than Gem or
        /// Coin yields null, which is then passed on as the currency id.
        /// </summary>
        private string determineCurrencyId(CurrencyDefinition cur)
        {
            switch (cur)
            {
                case CurrencyDefinition.Gem:
                    return GA_CURRENCYID_GEMS;

                case CurrencyDefinition.Coin:
                    return GA_CURRENCYID_COIN;

                default:
                    return null;
            }
        }
        /// <summary>
        /// Converts a metagame currency code, ignoring case, to the enum: "SO" becomes Coin and
        /// "PR" becomes Gem. Any other code returns null, and callers use that to skip or reject
        /// the value.
        /// </summary>
        private CurrencyDefinition? metagameCurrencyIdToEnum(string currencyId)
        {

            if(string.Equals("SO", currencyId, System.StringComparison.OrdinalIgnoreCase))
            {
                return CurrencyDefinition.Coin;
            }
            else if(string.Equals("PR", currencyId, System.StringComparison.OrdinalIgnoreCase))
            {
                return CurrencyDefinition.Gem;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Only Unity Analytics gets the user id; a null or empty id is ignored, as are calls made
        /// while analytics are off.
        /// </summary>
        public void SetPlayerID(string id)
        {
            if(!AnalyticsEnabled)
            {
                return;
            }
            if (string.IsNullOrEmpty(id))
            {
                return;
            }
            if (unityAnalyticsEnabled)
                Analytics.SetUserId(id);
        }

        /// <summary>
        /// Sends the same event name to both services, with an optional GA value and an optional
        /// Unity payload; each half is gated on its own.
        /// </summary>
        private void logSimpleEvent(string eventName, float? gaStat = null, Dictionary<string, object> unityEventData = null)
        {
            SendGAEvent(eventName, gaStat);
            SendUnityAnalyticsEvent(eventName, unityEventData);
        }

        /// <summary>
        /// Truncates toward zero to two decimals: 1.239 becomes 123.9, then 123, then 1.23; a
        /// negative value such as -1.239 becomes -1.23.
        /// </summary>
        private float roundTime(float timeInSeconds)
        {
            return (int)(timeInSeconds * 100) / 100f;

        }

        /// <summary>
        /// Rejects empty phases and negative times, then sends the rounded duration both as the GA
        /// value of a phase-specific event name and as the "duration" field of a shared Unity
        /// "LoadTime" event.
        /// </summary>
        public void RecordLoadingTime(string loadPhase, float timeInSeconds)
        {
            if(string.IsNullOrEmpty(loadPhase))
            {
                LogWarning("Null or empty loading phase provided");
                return;
            }

            if(timeInSeconds < 0)
            {
                LogWarning("Attempting to log a negative loading time for '%': %", loadPhase, timeInSeconds);
                return;
            }

            var duration = roundTime(timeInSeconds);
            // GA keeps each phase in its own event name ("LoadTime:" plus the phase), while Unity
            // keeps one event name and puts the phase in the payload.
            SendGAEvent("LoadTime:" + loadPhase, duration);
            SendUnityAnalyticsEvent("LoadTime", new Dictionary<string, object>()
            {
                {"phase", loadPhase },
                {"duration", duration }
            });
        }

        /// <summary>
        /// Start and End events share the "Init:&lt;step&gt;" prefix, so each pair can be matched
        /// on step name; empty names are dropped with a warning.
        /// </summary>
        public void RecordGameInitStepStart(string stepName)
        {
            if(string.IsNullOrEmpty(stepName))
            {
                LogWarning("Null or empty step name provided for Game Init step");
                return;
            }
            logSimpleEvent("Init:" + stepName + ":Start");
        }
        public void RecordGameInitStepEnd(string stepName)
        {
            if(string.IsNullOrEmpty(stepName))
            {
                LogWarning("Null or empty step name provided for Game Init step");
                return;
            }
            logSimpleEvent("Init:" + stepName + ":End");
        }

        /// <summary>
        /// The attempt number is sent twice: as the GA value, converted to float, and as the Unity
        /// "attempt" field.
        /// </summary>
        public void RecordLoginEvent(LoginEventType type, int attemptNum)
        {
            logSimpleEvent("Login:" + type.ToString(), attemptNum, new Dictionary<string, object>()
            {
                { "attempt", attemptNum }
            });
        }

        /// <summary>
        /// Each level gets its own GA event name, for example "LevelUp:5", while Unity uses one
        /// "LevelUp" event with the level in the payload.
        /// </summary>
        public void RecordPlayerLevelUp(int playerLevel)
        {
            SendGAEvent("LevelUp:" + playerLevel);
            SendUnityAnalyticsEvent("LevelUp", new Dictionary<string, object>()
            {
                {"level", playerLevel }
            });
        }

        /// <summary>
        /// Records a currency sink. Negative amounts and the Undefined reason are rejected. The
        /// reason then selects a GA resource type and which metaData key supplies the item label.
        /// The label stays "n/a" when metaData is null or when the reason needs no lookup.
        /// </summary>
        public void RecordCurrencySpent(int amount, CurrencyDefinition currency, CurrencySpendReason reason, IDictionary<string, string> metaData)
        {
            if (amount < 0)
            {
                LogWarning("Attempting to log a negative currency spend % %", amount, currency.ToString());
                return;
            }
            else if (reason == CurrencySpendReason.Undefined)
            {
                LogWarning("Attempting to log a currency spend with bad reason type: %", reason.ToString());
                return;
            }


            if (AnalyticsEnabled)
            {
                // GA formatting rules:
                // https://gameanalytics.com/docs/item/design-events#section-3
                // max length 32
                // no spaces
                //only use alphanumerics and any of the symbols: - _ .( ) ! ? @
                var gaCurrencyId = determineCurrencyId(currency);
                // Reasons with no branch below, other than Debug, leave the resource type empty.
                var resourceType = string.Empty;
                var reasonStr = "n/a";
                // Crate purchases and crate unlocks both read the label from the crate key, but
                // they report different resource types.
                if(reason == CurrencySpendReason.CratePurchase)
                {
                    resourceType = GA_RESOURCE_TYPE_CRATE;
                    if (metaData != null)
                    {
                        metaData.TryGetValue(GA_RESOURCE_TYPE_CRATE, out reasonStr);
                    }
                }
                else if(reason == CurrencySpendReason.CardUpgrade)
                {
                    resourceType = GA_RESOURCE_TYPE_UPGRADE;
                    if (metaData != null)
                    {
                        metaData.TryGetValue("card", out reasonStr);
                    }
                }
                else if (reason == CurrencySpendReason.StoreItem)
                {
                    resourceType = GA_RESOURCE_TYPE_PURCHASE;
                    if (metaData != null)
                    {
                        metaData.TryGetValue("itemId", out reasonStr);
                    }
                }
                else if (reason == CurrencySpendReason.CrateUnlock)
                {
                    resourceType = GA_RESOURCE_TYPE_UNLOCK;
                    if (metaData != null)
                    {
                        metaData.TryGetValue(GA_RESOURCE_TYPE_CRATE, out reasonStr);
                    }
                }
                else if (reason == CurrencySpendReason.Debug)
                {
                    // Debug spends get their own resource type and no item label lookup.
                    resourceType = "DebugCmd";
                }

                // The GA resource event is sent directly instead of through SendGAEvent, so this
                // per-service check repeats that helper's gating.
                if (gameAnalyticsEnabled)
                {
                    GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, gaCurrencyId, amount, resourceType, reasonStr);
                }

                //unity data size limit is 10240bytes per event.
                if(unityAnalyticsEnabled)
                {
                    // The Unity payload reuses the GA currency id and label, and adds the reason
                    // enum's name.
                    SendUnityAnalyticsEvent("CurrencySpent", new Dictionary<string, object>()
                    {
                        { "currency", gaCurrencyId },
                        { "amount", amount },
                        { "reason" , reason.ToString() },
                        { "item", reasonStr }
                    });
                }
            }
        }

        /// <summary>
        /// Validates the catalog item, currency code and a positive price, then logs the price as a
        /// StoreItem spend. For items whose class is "Currency", it also logs each recognised
        /// bundled currency as a Purchase earning.
        /// </summary>
        public void RecordItemPurchased(CatalogItem itemPurchased, string currencyIdentifier, int price)
        {
            if(itemPurchased == null)
            {
                LogWarning("Failed to log item purchased event due to null item");
                return;
            }
            if (string.IsNullOrEmpty(currencyIdentifier))
            {
                LogWarning("Failed to log item purchased event due to null or empty currency: %", currencyIdentifier);
                return;
            }
            if(price <= 0)
            {
                LogWarning("Failed to log item purchased event due to invalid price: %", price);
                return;
            }

            // An unrecognised currency code makes the whole event return here, before any spend is
            // recorded.
            var currencyDef = metagameCurrencyIdToEnum(currencyIdentifier);
            if(currencyDef == null)
            {
                LogWarning("Bad currency identify provided with event: %", currencyIdentifier);
                return;
            }

            RecordCurrencySpent(price, currencyDef.Value, CurrencySpendReason.StoreItem, new Dictionary<string, string>()
            {
                {"itemId", itemPurchased.ItemId }
            });

            // The class match ignores case; for other item classes only the spend side is
            // recorded.
            if(string.Equals("Currency", itemPurchased.ItemClass, System.StringComparison.OrdinalIgnoreCase))
            {
                //log the currency that was earned
                foreach(var kvp in itemPurchased.Bundle.BundledVirtualCurrencies)
                {
                    // Bundled currencies with codes other than "SO" and "PR" are skipped without a
                    // warning, and each amount is cast to int before it is recorded.
                    var earnedCur = metagameCurrencyIdToEnum(kvp.Key);
                    if(earnedCur != null)
                    {
                        RecordCurrencyEarned((int)kvp.Value, earnedCur.Value, CurrencyEarnReason.Purchase, new Dictionary<string, string>()
                        {
                            {"itemId", itemPurchased.ItemId }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of RecordCurrencySpent for sources: it uses the Source flow type, has a smaller
        /// set of reasons, and uses the default label "none".
        /// </summary>
        public void RecordCurrencyEarned(int amount, CurrencyDefinition currency, CurrencyEarnReason reason, IDictionary<string, string> metaData)
        {
            if (amount < 0)
            {
                LogWarning("Attempting to log a negative currency spend % %", amount, currency.ToString());
                return;
            }
            else if (reason == CurrencyEarnReason.Undefined)
            {
                LogWarning("Attempting to log a currency earning with bad reason type: %", reason.ToString());
                return;
            }

            if (AnalyticsEnabled)
            {

                // GA formatting rules:
                // https://gameanalytics.com/docs/item/design-events#section-3
                // max length 32
                // no spaces
                //only use alphanumerics and any of the symbols: - _ .( ) ! ? @
                var gaCurrencyId = determineCurrencyId(currency);
                var resourceType = string.Empty;
                // The label stays "none" when metaData is null or when the reason has no lookup
                // branch.
                var reasonStr = "none";
                // Crate earnings read the crate id, and purchase earnings read the itemId key that
                // RecordItemPurchased supplies.
                if (reason == CurrencyEarnReason.Crate)
                {
                    resourceType = GA_RESOURCE_TYPE_CRATE;
                    if (metaData != null)
                    {
                        metaData.TryGetValue(GA_RESOURCE_TYPE_CRATE, out reasonStr);
                    }
                }
                else if (reason == CurrencyEarnReason.Purchase)
                {
                    resourceType = GA_RESOURCE_TYPE_PURCHASE;
                    if (metaData != null)
                    {
                        metaData.TryGetValue("itemId", out reasonStr);
                    }
                }
                else if (reason == CurrencyEarnReason.Debug)
                {
                    resourceType = "DebugCmd";
                }

                if (gameAnalyticsEnabled)
                {
                    // Unlike the spend path, this uses the Source flow, so the same amount moves
                    // the opposite way in GA's resource balance.
                    GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, gaCurrencyId, amount, resourceType, reasonStr);
                }

                //unity data size limit is 10240bytes per event.
                if (unityAnalyticsEnabled)
                {

                    SendUnityAnalyticsEvent("CurrencyEarned", new Dictionary<string, object>()
                    {
                        { "currency", gaCurrencyId },
                        { "amount", amount },
                        { "reason" , reason.ToString() },
                        { "item", reasonStr }
                    });
                }
            }
        }

        /// <summary>
        /// A non-empty tutorial id replaces the generic start event with a tutorial-specific one;
        /// the two are never sent together.
        /// </summary>
        public void RecordBattleStart(string tutorialId = null)
        {
            if (!string.IsNullOrEmpty(tutorialId))
            {
                logSimpleEvent("Tutorial:BattleStart:" + tutorialId);
            } else
            {
                logSimpleEvent("BattleStatus:Start");
            }
        }

        /// <summary>
        /// Logs the end of a battle. A missing card list only produces a warning. Tutorial battles
        /// send duration and completion events named after the tutorial. Other battles send result,
        /// overtime, duration and per-card GA events, plus a Unity "BattleSummary".
        /// </summary>
        public void RecordBattleEnd(BattleResult result, float durationInSeconds, bool hadOvertime, int starsEarned, List<CardUsageStat> cardUsageCounts, string tutorialId = null)
        {
            if (cardUsageCounts == null || cardUsageCounts.Count == 0)
            {
                LogWarning("No card usage count data provided to end-of-battle event");
                //NOTE: Just a warning.  This should still be logged because we'll still want to know 
                //      how long the battle lasted & the result
            }

            if(AnalyticsEnabled)
            {
                // The same truncated duration goes to both services; for example, 95.678 s is sent
                // as 95.67.
                var duration = roundTime(durationInSeconds);
                if (!string.IsNullOrEmpty(tutorialId))
                {
                    
                    // In a tutorial battle the result, stars, overtime flag and card usage are not
                    // reported.
                    SendGAEvent("Tutorial:Duration:" + tutorialId, duration);
                    SendUnityAnalyticsEvent("Tutorial:Duration:" + tutorialId, new Dictionary<string, object>()
                    {
                        {"duration", duration }
                    });

                    var battleCompleteStr = "Tutorial:BattleComplete:" + tutorialId;
                    SendGAEvent(battleCompleteStr);
                    SendUnityAnalyticsEvent(battleCompleteStr);
                }
                else
                {   

                    var battleCompleteStr = "BattleStatus:Complete";
                    // This block holds several GA events, so the flag is checked once around all
                    // of them; SendGAEvent checks it again for each event.
                    if (gameAnalyticsEnabled)
                    {
                        if (hadOvertime)
                        {
                            SendGAEvent("BattleStatus:Overtime");
                        }


                        // The result name goes into the event name and the star count is its
                        // value, so "BattleResult:Win" could carry 3.
                        SendGAEvent("BattleResult:" + result.ToString(), starsEarned);
                        SendGAEvent("BattleInfo:Duration", duration);
                        SendGAEvent(battleCompleteStr);


                        //send Deck analytics
                        if (cardUsageCounts != null && cardUsageCounts.Count > 0)
                        {
                            // Cards with zero usage are left out, and diffCountCardsUsed counts
                            // only the cards that were played. With an 8-card list where 5 were
                            // played, it sends 5 "BattleCardUsed" events and DiffCardsUsed 5.
                            string eventFormat = "BattleCardUsed:{0}:{1}";
                            int diffCountCardsUsed = 0;
                            foreach (var statPack in cardUsageCounts)
                            {
                                if (statPack.UsageCount > 0)
                                {
                                    ++diffCountCardsUsed;
                                    //log to GA event+levels
                                    SendGAEvent(string.Format(eventFormat, statPack.CardId, statPack.Level), statPack.UsageCount);
                                }
                            }

                            //Record how many different cards we used in the battle
                            SendGAEvent("BattleInfo:DiffCardsUsed", diffCountCardsUsed);
                        }
                    }
                    // The Unity events are sent whether or not GA is enabled. "cardsUsed" is the
                    // list length, not the played count, so the example above gives 8 here.
                    SendUnityAnalyticsEvent(battleCompleteStr, null);
                    SendUnityAnalyticsEvent("BattleSummary", new Dictionary<string, object>()
                    {
                        { "result", result.ToString() },
                        { "overtime", hadOvertime ? "true" : "false" },
                        { "duration", duration },
                        { "cardsUsed", cardUsageCounts != null ? cardUsageCounts.Count : 0 },
                        { "stars", starsEarned }
                    });
                }
            }
        }

        /// <summary>
        /// Sends one fixed "BattleStatus:FalseComplete" event to both services, and only while
        /// analytics are on.
        /// </summary>
        public void RecordBattleFalseEnd()
        {
            if(AnalyticsEnabled)
            {
                var battleCompleteStr = "BattleStatus:FalseComplete";
                logSimpleEvent(battleCompleteStr);
            }
        }

        /// <summary>
        /// GA puts the game mode in the event name, while Unity puts it in the payload; both get
        /// the truncated match time.
        /// </summary>
        public void RecordMatchFail(string gameMode, float matchTime)
        {
            SendGAEvent("Match:" + gameMode + ":Fail", roundTime(matchTime));
            SendUnityAnalyticsEvent("Match:Fail", new Dictionary<string, object>()
            {
                {"mode", gameMode },
                {"duration", roundTime(matchTime) }
            });
        }

        /// <summary>
        /// Same layout as RecordMatchFail, with a Success suffix and a Unity "Match:Success" event
        /// name.
        /// </summary>
        public void RecordMatchSuccess(string gameMode, float matchTime)
        {
            SendGAEvent("Match:" + gameMode + ":Success", roundTime(matchTime));
            SendUnityAnalyticsEvent("Match:Success", new Dictionary<string, object>()
            {
                {"mode", gameMode },
                {"duration", roundTime(matchTime) }
            });
        }

        /// <summary>
        /// No duration here; the mode appears in the GA name and in the Unity "mode" field.
        /// </summary>
        public void RecordMatchStart(string gameMode)
        {
            SendGAEvent("Match:" + gameMode + ":Start");
            SendUnityAnalyticsEvent("Match:Start", new Dictionary<string, object>()
            {
                {"mode", gameMode }
            });
        }

        /// <summary>
        /// Search time is sent to GA only, without the rounding used for match times.
        /// </summary>
        public void RecordOpponentSearchSuccess(float timeToComplete)
        {
            SendGAEvent("OpponentSearch:Success", timeToComplete);
        }
        public void RecordOpponentSearchFail(float timeToComplete)
        {
            SendGAEvent("OpponentSearch:Fail", timeToComplete);
        }

        /// <summary>
        /// Sends one GA event per card in the deck, named by card id and level, and one Unity event
        /// with the concatenated card codes. An empty or null deck produces only a warning.
        /// </summary>
        public void RecordBattleDeck(List<CardUsageStat> deck)
        {
            if (deck == null || deck.Count == 0)
            {
                LogWarning("No card usage count data provided to deck tracking event");
                return;
            }

            //GA
            string eventFormat = "BattleCardInDeck:{0}:{1}";
            foreach (var statPack in deck)
            {
                //log to GA event+levels
                SendGAEvent(string.Format(eventFormat, statPack.CardId, statPack.Level));
            }

            //Unity


            string deckCode = string.Empty;
            // The deck string joins every card's CardCode in list order, so codes "A", "B" and "C"
            // give "ABC".
            foreach(var card in deck)
            {
                deckCode += card.CardCode;
            }

            // When every card code is empty, the Unity event is skipped while the GA events have
            // already gone out.
            if(!string.IsNullOrEmpty(deckCode))
            {
                SendUnityAnalyticsEvent("Battle:DeckUsed", new Dictionary<string, object>()
                {
                    { "deck", deckCode }
                });
            }
        }

        /// <summary>
        /// Maps a network status to a fixed "BattleStatus" event name and sends it to both
        /// services.
        /// </summary>
        public void RecordBattleConnectionStatus(BattleNetworkStatus status)
        {
            string eventStr = null;
            if (status == BattleNetworkStatus.LostConnection)
            {
                eventStr = "BattleStatus:Disconnect";
            }
            else if (status == BattleNetworkStatus.ReconnectSuccess)
            {
                eventStr = "BattleStatus:Reconnect:Success";
            }
            else if (status == BattleNetworkStatus.ReconnectFailure)
            {
                eventStr = "BattleStatus:Reconnect:Failure";
            }

            logSimpleEvent(eventStr);
        }

        /// <summary>
        /// Crate awards go to GA as "CrateAward:&lt;id&gt;" and to Unity as one event carrying the
        /// id.
        /// </summary>
        public void RecordCrateEarned(string crateId)
        {
            if(string.IsNullOrEmpty(crateId))
            {
                LogWarning("Null or empty crate ID provided to BI event");
                return;
            }
            SendGAEvent("CrateAward:" + crateId);
            SendUnityAnalyticsEvent("CrateAward", new Dictionary<string, object>()
            {
                {"crateId", crateId }
            });
        }

        /// <summary>
        /// Sends an open event for each crate id, then reports the loot. Currency grants become
        /// Crate earnings, and granted items found in the EntityDB are reported as earned cards.
        /// </summary>
        public void RecordCratesOpened(string[] crateIds, LootGrants loot)
        {
            if(crateIds == null || crateIds.Length == 0)
            {
                LogWarning("Null or empty crate ID list provided to BI event");
                return;
            }

            foreach(var crate in crateIds)
            {
                SendGAEvent("CrateOpen:" + crate);
                SendUnityAnalyticsEvent("CrateOpen", new Dictionary<string, object>()
                {
                    {"crateId", crate }
                });
            }

            // The opens above are gated inside the send helpers, but the loot breakdown is also
            // checked here because it reaches RecordCurrencyEarned and the EntityDB.
            if(AnalyticsEnabled && loot != null)
            {
                foreach(var currencyGrant in loot.CurrencyGrants)
                {
                    var currencyEnum = metagameCurrencyIdToEnum(currencyGrant.Key);
                    if(currencyEnum != null)
                    {
                        // All currency from this batch is labelled with the first crate id, even
                        // when several crates were opened together.
                        RecordCurrencyEarned(currencyGrant.Value.count, currencyEnum.Value, CurrencyEarnReason.Crate, new Dictionary<string, string>()
                        {
                            {GA_RESOURCE_TYPE_CRATE, crateIds[0] }
                        });
                    }
                }
                // Without a registered EntityDB, item grants are not reported at all.
                var entityDB = Singletons.Get<EntityDB>();
                if (entityDB != null)
                {
                    foreach (var cardGrant in loot.ItemGrants)
                    {
                        var cardId = cardGrant.Key;
                        var amount = cardGrant.Value.count;

                        Entity entity = null;
                        // Grant keys that do not match an entity in the database are skipped.
                        if(entityDB.All.TryGetValue(cardId, out entity))
                        {
                            RecordCardsEarned(entity, amount);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends the amount as the GA value under a per-card event name, and as a field in the
        /// Unity payload.
        /// </summary>
        public void RecordCardsEarned(Entity card, int amount)
        {
            SendGAEvent("CardsEarned:" + card.ID, amount);
            SendUnityAnalyticsEvent("CardsEarned", new Dictionary<string, object>()
            {
                {"card_id", card.ID }, {"amount", amount }
            });
        }

        /// <summary>
        /// Logs a card upgrade, then also records its coin cost as a CardUpgrade spend. The cost is
        /// read from the "Data/Stats/UpgradeCost" resource at the card's current level.
        /// </summary>
        public void RecordCardUpgrade(Entity card)
        {
            if(card == null)
            {
                LogWarning("No card object provided to the BI event");
                return;
            }

            // The card level comes from the card's player data and the player level from the
            // loaded Player, both read before the checks that follow.
            var cardId = card.ID;
            var cardLevel = card.PlayerData.CustomData.Level.Value;
            var playerLevel = ClientPlayerLoader.Player.PlayerStatistics.GetValueByName("Level").Value;

            if (string.IsNullOrEmpty(card.ID))
            {
                LogWarning("Null or empty card ID provided to BI event");
                return;
            }
            else if (cardLevel <= 1)
            {
                LogWarning("Bad card level provided to BI event: %", cardLevel);
                return;
            }

            else if (playerLevel < 1)
            {
                LogWarning("Bad player level provided to BI event: %", playerLevel);
                return;
            }
            //max ga length: 32
            SendGAEvent(string.Format("CardUpgrade:{0}:{1}", cardId, cardLevel));

            SendUnityAnalyticsEvent("CardUpgrade", new Dictionary<string, object>()
            {
                {"cardId", cardId },
                {"level", cardLevel },
                {"playerLevel", playerLevel }
            });

            //Also Record currency spent
            //max GA paramter size is 32
            var valuesResource = Resources.Load<Stat>("Data/Stats/UpgradeCost");
            if (valuesResource == null)
            {
                LogWarning("Unable to load stat object: %", "Data/Stats/UpgradeCost");
                return;
            }
            // The stat value for this level is rounded to the nearest int before it is logged as a
            // coin spend; a stat of 149.6 logs 150.
            var upgradeCost = Mathf.RoundToInt(card.GlobalStats.ByLevel(valuesResource, cardLevel));
            RecordCurrencySpent(upgradeCost, CurrencyDefinition.Coin, CurrencySpendReason.CardUpgrade, new Dictionary<string, string>()
            {
                {"card", cardId }
            });

        }

        /// <summary>
        /// Same checks as RecordCardUpgrade except card level; it sends only the unlock events and
        /// records no currency.
        /// </summary>
        public void RecordCardUnlock(Entity card)
        {
            if (card == null)
            {
                LogWarning("No card object provided to the BI event");
                return;
            }

            var cardId = card.ID;
            var playerLevel = ClientPlayerLoader.Player.PlayerStatistics.GetValueByName("Level").Value;

            if (string.IsNullOrEmpty(card.ID))
            {
                LogWarning("Null or empty card ID provided to BI event");
                return;
            }

            else if (playerLevel < 1)
            {
                LogWarning("Bad player level provided to BI event: %", playerLevel);
                return;
            }
            //max ga length: 32
            SendGAEvent(string.Format("CardUnlock:{0}", cardId));

            SendUnityAnalyticsEvent("CardUnlock", new Dictionary<string, object>()
            {
                {"cardId", cardId },
                {"playerLevel", playerLevel }
            });
        }
        /// <summary>
        /// The tutorial id goes into the GA event name and into the Unity "tutorial" field.
        /// </summary>
        public void RecordTutorialStart(string tutorialId)
        {
            if(string.IsNullOrEmpty(tutorialId))
            {
                LogWarning("Null or empty tutorial ID provided to BI event");
                return;
            }
            SendGAEvent("Tutorial:Start:" + tutorialId);
            SendUnityAnalyticsEvent("Tutorial:Start", new Dictionary<string, object>()
            {
                {"tutorial", tutorialId }
            });
        }

        /// <summary>
        /// Pairs with RecordTutorialStart under the same "Tutorial:" prefix, which lets start and
        /// completion counts be compared.
        /// </summary>
        public void RecordTutorialComplete(string tutorialId)
        {
            if (string.IsNullOrEmpty(tutorialId))
            {
                LogWarning("Null or empty tutorial ID provided to BI event");
                return;
            }
            SendGAEvent("Tutorial:Complete:" + tutorialId);
            SendUnityAnalyticsEvent("Tutorial:Complete", new Dictionary<string, object>()
            {
                {"tutorial", tutorialId }
            });
        }

        /// <summary>
        /// Errors go to GameAnalytics only; empty messages are dropped without a warning.
        /// </summary>
        public void RecordError(string message)
        {
            if(AnalyticsEnabled && !string.IsNullOrEmpty(message) && gameAnalyticsEnabled)
            {
                GameAnalytics.NewErrorEvent(GAErrorSeverity.Error, message);
            }
        }

        /// <summary>
        /// Same as RecordError, but sent at Critical severity.
        /// </summary>
        public void RecordCriticalError(string message)
        {
            if (AnalyticsEnabled && !string.IsNullOrEmpty(message) && gameAnalyticsEnabled)
            {
                GameAnalytics.NewErrorEvent(GAErrorSeverity.Critical, message);
            }
        }

        /// <summary>
        /// Reports a real-money purchase as a GA business event. A null product or an item without
        /// a class aborts the event, and a missing shop type falls back to "undefined".
        /// </summary>
        public void RecordIAP(Product product, CatalogItem item, string shopType)
        {
            if(product == null)
            {
                LogWarning("Null product was provided to IAP event.  Ignoring the event");
                return;
            }

            if(item == null || string.IsNullOrEmpty(item.ItemClass))
            {
                LogWarning("No item type was provided to IAP event.  Ignoring the event");
                return;
            }

            if(string.IsNullOrEmpty(shopType))
            {
                LogWarning("No specific shop type provided with IAP event.  Using 'undefined'");
                shopType = "undefined";
            }

            if(AnalyticsEnabled && gameAnalyticsEnabled)
            {
                //GA: https://gameanalytics.com/docs/item/business-events#section-1
                //in cents
                string currencyCode = product.metadata.isoCurrencyCode;
                // The localized price is converted to cents before it is truncated to int, so 4.99
                // is sent as 499.
                var cost = decimal.ToInt32(product.metadata.localizedPrice * 100);
                GameAnalytics.NewBusinessEvent(currencyCode, cost, item.ItemClass, product.definition.id, shopType);
            }
        }

        /// <summary>
        /// Force-opening a crate is recorded as a gem spend of the CrateUnlock kind, labelled with
        /// the crate id.
        /// </summary>
        public void RecordCrateForceOpen(string crateId, int gemsSpent)
        {
            RecordCurrencySpent(gemsSpent, CurrencyDefinition.Gem, CurrencySpendReason.CrateUnlock, new Dictionary<string, string>()
            {
                {GA_RESOURCE_TYPE_CRATE, crateId }
            });
        }

        /// <summary>
        /// Only the crate part of a match reward is reported, and only when it has a non-empty key.
        /// </summary>
        public void RecordBattleRewards(MatchRewardAction rewardAction)
        {
            if(rewardAction == null)
            {
                LogWarning("Null or empty rewards provided");
                return;
            }

            if (rewardAction.CrateRewarded != null && !string.IsNullOrEmpty(rewardAction.CrateRewarded.Key))
            {
                RecordCrateEarned(rewardAction.CrateRewarded.Key);
            }
        }

        /// <summary>
        /// Records the player's answer to the push notification prompt as a GA-only event.
        /// </summary>
        public void RecordPushNotificationAnswer(bool enabled)
        {
            SendGAEvent("PushNotifications:" + (enabled ? "Enabled" : "Disabled"));
        }

        /// <summary>
        /// Uses the restart cause's enum name as the event suffix and sends it to both services.
        /// </summary>
        public void RecordGameRestart(GameRestartManager.RestartCause cause)
        {
            logSimpleEvent("GameRestart:" + cause.ToString());
        }
    }

    /// <summary>
    /// Per-card numbers for the battle and deck events. CardId and Level make up the GA event
    /// names, CardCode is joined into the deck string, and a UsageCount above zero marks a card as
    /// played.
    /// </summary>
    public class CardUsageStat
    {
        public string CardId;
        public string CardCode;
        public int Level;
        public int UsageCount;
    }
}
