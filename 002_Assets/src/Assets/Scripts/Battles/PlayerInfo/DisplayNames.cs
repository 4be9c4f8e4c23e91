using RalneVia;
using RalneVia.Utils;
using UnityEngine.Networking;
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.PlayFab;
using UnityEngine;

namespace Assets.Scripts.Battles.PlayerInfo
{
    public struct PlayerDisplay
    {
        public string Name;
        public string Country;

        public PlayerDisplay(string name, string country)
        {
            Name = name;
            Country = country;
        }
    }

    /// <summary>
    /// Store one user's display data, for use by other classes.
    /// Persists across games because it's in the Battles.prefab file. Gotta be
    /// careful to manage it we don't get stuck reading old data when things de-sync.
    /// </summary>
    public class DisplayNames : DJNetworkBehaviour
    {
        /// <summary>
        /// Our display name.
        /// </summary>
        public PlayerDisplay Mine { get; private set; }

        /// <summary>
        /// The opponent's display name.
        /// </summary>
        public PlayerDisplay Opponent { get; private set; }

        /// <summary>
        /// Listeners to our name being set.
        /// </summary>
        public OneTimeEvent<PlayerDisplay> OnDisplayNameSet = new OneTimeEvent<PlayerDisplay>();
        public OneTimeEvent<PlayerDisplay> OnOpponentDisplayNameSet = new OneTimeEvent<PlayerDisplay>();

        [SerializeField] private ContentId playerNameWhenEmpty;

        /// <summary>
        /// Gets name of passed supposedly opposing team.
        /// USE THIS FUNCTION BEFORE MATCH STARTS! Uses LocalPlayer
        /// which will be destroyed by the winner as match is ending!
        /// </summary>
        public string DisplayNameOf(TeamID id)
        {
            //Find our team.
            TeamID myTeam = Singletons.Get<LocalPlayer>().GetComponent<Team>().TeamIdentifier;
            // Any id other than ours maps to the opponent. LocalPlayer must still exist when this
            // is called.
            return id == myTeam ? Mine.Name : Opponent.Name;
        }

        /// <summary>
        /// Calls the passed action when the display name of id has been set.
        /// When this has been called, it means that the teams have NOT been randomized, so
        /// we can't reference the local player.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="onSet">Passes in PlayerDisplay</param>
        public void EventOf(TeamID id, System.Action<PlayerDisplay> onSet)
        {
            // Waits until the local team is known before choosing which event to listen to.
            Singletons.Get<LocalPlayer>().GetComponent<Team>().OnTeamSet.Event += myTeam =>
            {
                OneTimeEvent<PlayerDisplay> e = id == myTeam ? OnDisplayNameSet : OnOpponentDisplayNameSet;
                e.Event += onSet;
            };
        }

        /// <summary>
        /// Checks to make sure a name is good!
        /// </summary>
        private string CheckName(string n)
        {
            // Null or empty names become the localized placeholder. Only pure clients substitute;
            // the host keeps the raw names.
            return n.IsNullOrEmpty()
                ? Singletons.Get<LocalizationManager>().GetLocalizedTextString(playerNameWhenEmpty)
                : n;
        }

        /// <summary>
        /// Set our name and country, Fires OnDisplayNameSet.
        /// Client sets only their own display name.
        /// </summary>
        public void SetNames(string myName, string myCountry, string opponentName, string opponentCountry)
        {
            //Send to clients.
            if (NetworkServer.active)
            {
                // The host sends the raw names and applies them itself below.
                RpcSetNames(myName, myCountry, opponentName, opponentCountry);
            }
            //Local client set
            else if (NetworkClient.active)
            {
                myName = CheckName(myName);
                opponentName = CheckName(opponentName);
            }

            // Mine is set and announced before Opponent.
            Mine = new PlayerDisplay(myName, myCountry);
            OnDisplayNameSet.Fire(Mine);
            Opponent = new PlayerDisplay(opponentName, opponentCountry);
            OnOpponentDisplayNameSet.Fire(Opponent);
        }

        /// <summary>
        /// Rpc to set name, so nameless players aren't visible on clients that join late.
        /// </summary>
        [ClientRpc]
        private void RpcSetNames(string myName, string myCountry, string opponentName, string opponentCountry)
        {
            SetNames(myName, myCountry, opponentName, opponentCountry);
        }

        /// <summary>
        /// Host-only. Resync us on playerReconnect
        /// </summary>
        private void OnReconnect(GameObject player)
        {
            if (player == gameObject)
            {
                // Resends the names the host already stored, so a reconnecting client gets the
                // same display data.
                RpcSetNames(Mine.Name, Mine.Country, Opponent.Name, Opponent.Country);
            }
        }

        /// <summary>
        /// Host-only. Once both players are in, name them to this player: its own display name and its opponent's.
        /// </summary>
        private void Start()
        {
            if (NetworkServer.active)
            {
                Singletons.Get<PlayerSpawner>().OnAllPlayersSpawned.Event += () =>
                {
                    var me = GetComponent<PlayerID>().PlayerEntry;
                    // The opponent is the first player entry that isn't this player's. Countries
                    // are always sent empty.
                    var opponent = Singletons.Get<PlayFabPlayers>().GetPlayer(p => p != me);
                    SetNames(NameOf(me), string.Empty, NameOf(opponent), string.Empty);
                };
            }
        }

        private static string NameOf(PlayFabPlayers.PlayerEntry entry)
        {
            // Any missing link gives an empty string, which clients then replace with the
            // placeholder.
            return entry == null || entry.Player == null || entry.Player.AccountInfo == null || entry.Player.AccountInfo.TitleInfo == null
                ? string.Empty : entry.Player.AccountInfo.TitleInfo.DisplayName;
        }

        private void OnEnable()
        {
            if (NetworkServer.active)
            {
                // Server-only subscription, paired with the unsubscribe in OnDisable.
                Singletons.Get<PlayerSpawner>().OnPlayerReconnected += OnReconnect;
            }
        }

        private void OnDisable()
        {
            if (NetworkServer.active)
            {
                Singletons.Get<PlayerSpawner>().OnPlayerReconnected -= OnReconnect;
            }
        }
    }
}
