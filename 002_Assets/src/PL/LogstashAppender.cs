/*
 * Sends each log4net event as one JSON datagram over UDP, combining the event's message, level,
 * source object and game time with fixed server details such as lobby, server ID, title ID,
 * version and port. The host comes from the logs_endpoint command-line argument. The base message
 * also collects the PlayFab IDs of validated players and counts server recycles; on each recycle
 * the player list is cleared and a new validation handler is attached. Failures in building or
 * sending a message are written to the Unity console instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using Assets.Plugins;
using Assets.Scripts.Developer;
using Assets.Scripts.PlayFab;
using RalneVia.SingletonSystem;
using log4net.Appender;
using log4net.Core;
using log4net.Util;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace PL
{
    public class LogstashAppender : IAppender
    {
        private readonly UdpClient client;
        /// <summary>
        /// A struct, so each DoAppend copy can set per-event fields without changing it, though its
        /// Players list is one shared reference.
        /// </summary>
        private LogMessage baseMessage;

        public LogstashAppender(PlayFabServerSettings settings)
        {
            try
            {
                var host = CommandLineArgs.Get("logs_endpoint", false);
                client = new UdpClient(host, 22244);
            }
            catch (Exception e)
            {
                // If this fails, client stays null, and each later send throws inside DoAppend's
                // try and is only logged.
                UnityEngine.Debug.Log("Unable to connect to UDP log sink: "+e);
            }

            baseMessage = new LogMessage
            {
                Application = "GameServer",
                LobbyID = settings.LobbyId.ToString(),
                ID = settings.ServerID,
                Environment = PlayFabDataSourceSetter.GetTitleIDNow(),
                Version = Application.version,
                GameMode = settings.GameMode,
                HostName = settings.Hostname,
                Port = settings.Port.ToString(),
            };

            ServerLifeCycle.OnRecycle += () =>
            {
                baseMessage.Recycles++;
                baseMessage.Players = null; // Clear because they've been disconnected
                SubscribeToPlayers(); // Resubscribe because a new listener was made
            };

            SubscribeToPlayers();
        }

        private void SubscribeToPlayers()
        {
            Singletons.ExternalMainInstance.Depend<PlayFabPlayerAuthentication>(auth =>
            {
                auth.OnPlayerValidated += entry =>
                {
                    // The list is created on the first validated player, both at the start and
                    // after a recycle resets it to null.
                    if (baseMessage.Players == null)
                    {
                        baseMessage.Players = new List<string>();
                    }

                    baseMessage.Players.Add(entry.PlayFabId);
                };
            });
        }

        public void Close()
        {
        }

        public void DoAppend(LoggingEvent evt)
        {
            string completeMessage;
            try
            {
                string sourceContext;
                // Prefers the name of an attached GameObject and falls back to a plain string
                // property when the property holds no GameObject.
                var gameObject = evt.Properties["gameObject"] as GameObject;
                if (gameObject != null)
                {
                    sourceContext = gameObject.name;
                }
                else
                {
                    sourceContext = evt.Properties["gameObjectName"] as string;
                }

                var message = baseMessage;
                message.Message = evt.RenderedMessage;
                message.Level = evt.Level.ToString();
                message.SourceContext = sourceContext;
                message.GameTime = Time.time;

                completeMessage = JsonUtility.ToJson(message);
            }
            catch (Exception e)
            {
                // This error text is then sent in place of the message, so a composition failure
                // still reaches the sink.
                completeMessage = "Message composition failure! " + e;
                UnityEngine.Debug.Log(completeMessage);
            }

            try
            {
                // ASCII encoding turns any non-ASCII character in the JSON into a question mark.
                var bytes = System.Text.Encoding.ASCII.GetBytes(completeMessage);
                client.Send(bytes, bytes.Length);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log("Unable to send to UDP log sink: " + e);
            }
        }

        private void OnDestroy()
        {
            client.Close();
        }

        public string Name { get; set; }

        [Serializable]
        private struct LogMessage
        {
            public string Application;
            public string LobbyID;
            public string ID;
            public string Environment;
            public string Version;
            public string GameMode;
            public string HostName;
            public string Port;

            public List<string> Players;
            public int Recycles;

            public string Message;
            public string Level;
            public string SourceContext;
            public float GameTime;
        }
    }
}
