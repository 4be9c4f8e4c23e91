/*
 * Coordinates the metagame systems for one player and runs queues of actions against that player.
 * The manager creates its systems and binds them to the player, then refreshes them before each
 * queue. It checks each action's timestamp and executes the actions in order. The file also holds
 * a simple XP-threshold leveling system and a holder for an action list.
 */
using System;

using HeliumMetagame.DataModels;
using HeliumMetagame.Util;
using System.Collections.Generic;

namespace HeliumMetagame.Systems
{
    public class ActionFactory
    {
        public List<Actions.MetagameAction> Actions { get; private set; }
    }

    public class LevelUpSystem : MetagameSystem
    {
        Player player;
        public LevelUpSystem(Player newPlayer)
        {
            player = newPlayer;

            player.PlayerStatistics.GetValueByName("XP").OnChangedValue.Add(LevelUp, this);
        }

        /// <summary>
        /// Moves up at most one level per call: at 250 XP it removes 100 and adds one level.
        /// </summary>
        void LevelUp(int xp)
        {
            if (xp >= 100)
            {
                player.PlayerStatistics.GetValueByName("XP").Subtract(100);
                player.PlayerStatistics.GetValueByName("Level").Add(1);
            }
        }
    }

    public class MetagameManager
    {
        List<MetagameSystem> systems;

        Player player;
        public MetagameManager(Player player)
        {
            Logger.Assert(player != null);
            this.player = player;

            // Both systems cache the player, so the UpdatePlayer calls here and in
            // ExecuteActionQueue subscribe only once per player.
            systems = new List<MetagameSystem>()
            {
                new XpRewardSystem(),
                new PlayerLevelingSystem(),
            };

            foreach (var system in systems)
            {
                system.UpdatePlayer(player);
            }
        }

        public void ExecuteActionQueue(Actions.MetagameAction[] actions)
        {
            // A system failure is logged and the actions still run.
            try
            {
                foreach (var system in systems)
                {
                    system.UpdatePlayer(player);
                }
            }
            catch (Exception exc)
            {
                Logger.LogError("Error in system " + exc);
            }

            foreach (var action in actions)
            {
                // An exception, including a failed time check, is logged and the loop goes on to
                // the next action. A non-empty error string instead stops all remaining actions.
                try
                {
                    Logger.LogInfo("Executing " + action.GetType().Name);
                    ValidateActionTime(action);
                    var err = action.Execute(player);
                    if (err != string.Empty)
                    {
                        Logger.LogError(action.GetType().Name + " Failed! - " + err);
                        break;
                    }
                }
                catch (Exception exc)
                {
                    Logger.LogException("(" + action.GetType().Name + ")", exc);
                }
            }
        }

        /// <summary>
        /// Under dev options, UseServerTime replaces the timestamp and wins when both switches are
        /// set, while UseClientTime accepts it as given. Otherwise the check rejects a zero
        /// timestamp or one not within ActionSendInterval + 30 seconds of TimeUtil.GetTime. With an
        /// interval of 10, a gap of 39 seconds passes and 40 throws.
        /// </summary>
        void ValidateActionTime(Actions.MetagameAction action)
        {
            // These is for self hosted metagame, so the client can "choose" a time (pretty insecure though)
            var dev = player.UserReadOnlyData.DevOptions.Value;

            if (dev != null && (dev.UseServerTime || dev.UseClientTime))
            {
                // Server time uses the servers' timestamps
                if (dev.UseServerTime)
                {
                    action.TimeStamp = TimeUtil.GetTime(); // <-- current server time
                    Logger.LogInfo("Using server time! " + action.TimeStamp);
                }
                else if (dev.UseClientTime) // Typically the client is the most untrustworthy
                {
                    Logger.LogInfo("Using client time without validation! " + action.TimeStamp);
                }
            }
            else
            {
                if (action.TimeStamp == 0)
                {
                    throw new Exception("Timestamp was zero! You probably forgot to call the Setup(data) method in your action. Check out the ExampleAction for reference.");
                }
                if (!TimeUtil.TimeIsApproximately(player, action.TimeStamp))
                {
                    throw new Exception(action.GetType().Name + " Failed! - Timestamp was too far off! Server time: " + TimeUtil.GetTime() + " client time: " + action.TimeStamp);
                }
            }
        }
    }
}
