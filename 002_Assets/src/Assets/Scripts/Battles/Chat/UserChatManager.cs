/*
 * Lets a player send emotes to the other team during a battle, with a cooldown. On a client, Start
 * waits for the local player, picks the two chat panels, colours them by team and camera flip, and
 * loads the default emotes onto the chat buttons. AttemptSpawnChat shows the emote on a local
 * panel at once and sends a command. The server, keeping its own cooldown, forwards it as an RPC
 * on each opposing player's object. That RPC draws something only on the client that owns the
 * object, because only a local player's instance ever holds emotes. The Call and Invoke methods
 * write and read these network messages.
 */
using System.Collections.Generic;
using Assets.Scripts.Battles.CameraComponents.Flipping;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.NetworkComms;
using Assets.Scripts.PlayFab;
using Assets.Scripts.SceneElements;
using RalneVia;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Chat
{
    public partial class UserChatManager : DJNetworkBehaviour, RalneVia.SingletonSystem.Singleton
    {
        /// <summary>
        /// Cached by the first AttemptSpawnChat from the local player's Team component; 'set'
        /// records that the cache is filled, so later calls skip the lookups.
        /// </summary>
        private TeamID teamId;
        private GameObject localPlayerObject;

        [SerializeField]
        private float chatCooldown = 3;

        private List<Emote> emotes;

        [SerializeField]
        private SceneElementReference teamOneChatReference;
        [SerializeField]
        private SceneElementReference teamTwoChatReference;
        private ChatUI leftChatUI;
        private ChatUI rightChatUI;
        private ChatButtonUpdater buttonUpdater;
        
        /// <summary>
        /// Time after which another emote may go out. It starts at zero so the first attempt
        /// passes, and it moves forward by chatCooldown whenever an emote is shown here or
        /// forwarded by the server.
        /// </summary>
        private float timeCanChat;
        private bool set;
        
        //Awake is called when the script instance is being loaded.
        protected override void Awake()
        {
            base.Awake();
            timeCanChat = 0;
            if (NetworkClient.active)
            {
                // Registered only on clients, so a dedicated server has no UserChatManager
                // singleton; OnDestroy removes it again.
                Singletons.Register(this);
            }
        }

        //Start is called just before any of the Update methods is called the first time.
        void Start()
        {
            if (NetworkClient.active)
            {
                // The player's object may reach this client after its user: the skins and emotes wait for it.
                Singletons.Depend<LocalPlayer>(player =>
                {
                    leftChatUI = SceneElements.SceneElements.Get(teamOneChatReference).GetComponent<ChatUI>();
                    rightChatUI = SceneElements.SceneElements.Get(teamTwoChatReference).GetComponent<ChatUI>();
                    SetChatUISkins();

                    // SetEmotes ignores the list unless this instance belongs to the local player,
                    // so on other players' objects emotes stays null.
                    EmoteDefinition defaultEmotes = Resources.Load<EmoteDefinition>("Data/ChatOptions/DefaultEmotes");
                    Assert(defaultEmotes != null,
                        "Couldn't load chat options from resources at %",
                        "Data/ChatOptions/DefaultEmotes");
                    
                    SetEmotes(defaultEmotes);
                });
            }
        }

        private void SetChatUISkins()
        {
            localPlayerObject = Singletons.Get<LocalPlayer>().gameObject;
            bool playerIsTeamOne =
                localPlayerObject.GetComponent<Team>().TeamIdentifier == TeamID.TeamOne;
            // A team-one player without flip gets false, so the left panel is Blue and the right
            // Red. Being on the other team or flipping the camera swaps the colours, and doing
            // both swaps them back.
            bool modifier = playerIsTeamOne == CameraFlipSetting.Flip;
            leftChatUI.UpdateSkin(modifier ? "Red" : "Blue");
            rightChatUI.UpdateSkin(modifier ? "Blue" : "Red");
        }

        private void OnDestroy()
        {
            // Skipped while App.Closing is set, and when nothing is registered, as on a server
            // where Awake never registers.
            if (Singletons.IsRegistered<UserChatManager>() && !App.Closing)
            {
                Singletons.Remove<UserChatManager>();
            }
        }

        public void AttemptSpawnChat(int index)
        {
            if (NetworkClient.active)
            {
                // The team is read once and reused, so a team change after the first emote is not
                // seen here.
                if (!set)
                {
                    localPlayerObject = Singletons.Get<LocalPlayer>().gameObject;
                    teamId = localPlayerObject.GetComponent<Team>().TeamIdentifier;
                    set = true;
                }

                // With chatCooldown 3, an emote shown at t=10 blocks further ones until just after
                // t=13. An out-of-range index shows nothing and leaves the cooldown unchanged, but
                // the command below is still sent.
                if (Time.time > timeCanChat)
                {
                    // Shown locally first, so the sender sees it without waiting for the server,
                    // which never sends it back to the sender's team.
                    ClientSpawnChat(index, (int) teamId);

                    // Without a live connection the emote stays local.
                    if (NetworkingManager.Instance.client.isConnected)
                    {
                        CallCmdAttemptSpawnChat(index, (int) teamId);
                    }
                }
            }
        }

        // This is a command - code that is executed on the server when called from a client.
        [Command]
        public void CmdAttemptSpawnChat(int index, int team)
        {
            // The server keeps its own timeCanChat on this object, so commands arriving on it
            // within chatCooldown seconds are dropped without any reply.
            if (Time.time > timeCanChat)
            {
                // The team found on this object overrides the value the client sent; the client's
                // value is used only when no Team component is present.
                Team senderTeam = GetComponent<Team>();
                if (senderTeam != null)
                {
                    team = (int) senderTeam.TeamIdentifier;
                }

                PlayFabPlayers playfabPlayers = Singletons.Get<PlayFabPlayers>();
                foreach (PlayFabPlayers.PlayerEntry entry in playfabPlayers.Players)
                {
                    GameObject player = entry.UserObject;
                    TeamID otherTeamId = player.GetComponent<Team>().TeamIdentifier;
                    // Players on the sender's team, the sender included, are skipped; each
                    // remaining player's object gets its own RPC.
                    if ((int) otherTeamId != team)
                    {
                        UserChatManager userChatManger = player.GetComponent<UserChatManager>();
                        if (userChatManger)
                        {
                            userChatManger.CallRpcSpawnChatForClients(index, team);
                        }
                    }
                }

                timeCanChat = Time.time + chatCooldown;
            }
        }

        //Everyone but the local player gets to see them
        [ClientRpc]
        public void RpcSpawnChatForClients(int index, int team)
        {
            ClientSpawnChat(index, team);
        }

        private void ClientSpawnChat(int index, int team)
        {
            // Covers emotes not loaded yet, or never loaded on instances that are not the local
            // player's, and any index outside the list; nothing is shown and the cooldown stays as
            // it was.
            if (emotes == null || index < 0 || index >= emotes.Count)
            {
                return;
            }

            Emote emote = emotes[index];
            // Team 1 goes on the left panel unless the camera is flipped. With Flip true, team 1
            // lands on the right and any other value on the left.
            bool givenTeamIsTeamOne = team == 1;
            if (CameraFlipSetting.Flip)
            {
                givenTeamIsTeamOne = !givenTeamIsTeamOne;
            }
            ChatUI shownChatUI = givenTeamIsTeamOne ? leftChatUI : rightChatUI;
            shownChatUI.ShowEmote(emote);
            timeCanChat = Time.time + chatCooldown;
        }

        public void SetEmotes(EmoteDefinition emotesList)
        {
            if (isLocalPlayer)
            {
                // Looked up once and kept for later calls.
                if (buttonUpdater == null)
                {
                    buttonUpdater = Singletons.Get<ChatButtonUpdater>();
                }
                emotes = emotesList.Emotes;
                // Button i is filled from emote i: a sprite for animated emotes, otherwise a text
                // content ID.
                for (int i = 0; i < emotes.Count; i++)
                {
                    if (emotes[i].IsAnimated)
                    {
                        buttonUpdater.UpdateButtonImage(emotes[i].EmoteSprite, i);
                    }
                    else
                    {
                        buttonUpdater.UpdateButtonText(emotes[i].EmoteTextContentId, i);
                    }
                }
                
            }
        }

        /// <summary>
        /// Reads index, then team, in the order CallCmdAttemptSpawnChat writes them. The values
        /// travel as packed unsigned ints and are cast back to int, so a negative int comes back
        /// unchanged.
        /// </summary>
        protected static void InvokeCmdCmdAttemptSpawnChat(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdAttemptSpawnChat called on client.");
                return;
            }
            ((UserChatManager)obj).CmdAttemptSpawnChat((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
        }

        /// <summary>
        /// On a host the command runs directly and no message is built. Otherwise the message holds
        /// two short header values, the command's ID, this object's network ID, then index and
        /// team, and is sent on channel 0.
        /// </summary>
        public void CallCmdAttemptSpawnChat(int index, int team)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdAttemptSpawnChat called on server.");
                return;
            }

            if (isServer)
            {
                CmdAttemptSpawnChat(index, team);
                return;
            }

            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmdAttemptSpawnChat);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32((uint)index);
            networkWriter.WritePackedUInt32((uint)team);
            SendCommandInternal(networkWriter, 0, "CmdAttemptSpawnChat");
        }

        protected static void InvokeRpcRpcSpawnChatForClients(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcSpawnChatForClients called on server.");
                return;
            }
            ((UserChatManager)obj).RpcSpawnChatForClients((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
        }

        /// <summary>
        /// Uses the same layout as the command message but with the RPC's ID; the RPC runs on every
        /// client that has this object.
        /// </summary>
        public void CallRpcSpawnChatForClients(int index, int team)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcSpawnChatForClients called on client.");
                return;
            }

            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcSpawnChatForClients);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32((uint)index);
            networkWriter.WritePackedUInt32((uint)team);
            SendRPCInternal(networkWriter, 0, "RpcSpawnChatForClients");
        }

        /// <summary>
        /// These IDs tie each message to its handler. The static constructor registers the Invoke
        /// methods under them and the Call methods write them, so both ends must use the same
        /// value.
        /// </summary>
        private static int kCmdCmdAttemptSpawnChat = 2003715280;
        private static int kRpcRpcSpawnChatForClients = -794609838;

        static UserChatManager()
        {
            NetworkBehaviour.RegisterCommandDelegate(typeof(UserChatManager), kCmdCmdAttemptSpawnChat, InvokeCmdCmdAttemptSpawnChat);
            kRpcRpcSpawnChatForClients = -794609838;
            NetworkBehaviour.RegisterRpcDelegate(typeof(UserChatManager), kRpcRpcSpawnChatForClients, InvokeRpcRpcSpawnChatForClients);
            NetworkCRC.RegisterBehaviour("UserChatManager", 0);
        }

        /// <summary>
        /// No state of its own is synchronised; only what the base class writes is reported.
        /// </summary>
        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            bool wrote = false;
            bool baseWrote = base.OnSerialize(writer, forceAll);
            return wrote || baseWrote;
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            base.OnDeserialize(reader, initialState);
        }
    }
}
