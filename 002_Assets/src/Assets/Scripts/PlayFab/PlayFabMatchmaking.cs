using System;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.MatchManagement.GameModes;
using Assets.Scripts.Loading;
using Assets.Scripts.NetworkComms;
using Assets.Scripts.UI;
using RalneVia;
using RalneVia.SingletonSystem;
using RalneVia.Utils;
using UnityEngine;

namespace Assets.Scripts.PlayFab
{
	/// <summary>
	/// Asks for a game server with the matchmaking ticket, keeps it for a reconnection and connects the client to it.
	/// </summary>
	public class PlayFabMatchmaking : DJBehaviour, Singleton
	{
		private const string PreviousServerKey = "previous-server-connection";
		private const string DoReconnectKey = "do-reconnect";

		[SerializeField] private LoadingProcessData matchmakingProcess;
		[SerializeField] private LoadingTaskId matchmakingTask;
		[SerializeField] private CancelConnectButton cancelButtonPrefab;

		public event Action OnStartMatchmaking;

		public static float TotalStartTime { get; private set; }

		// Kept in the prefs so a game left by a crash can be rejoined at the next start.
		public static bool DoReconnect
		{
			get { return PlayerPrefs.GetInt(DoReconnectKey) > 0; }
			set { PlayerPrefs.SetInt(DoReconnectKey, value ? 1 : 0); }
		}

		public static ServerConnectionData GetPreviousServer()
		{
			ServerConnectionData server = ServerConnectionData.CreateFromEncodedString(PlayerPrefs.GetString(PreviousServerKey));
			return server == null || server.IsOutOfDate ? null : server;
		}

		protected override void Awake()
		{
			base.Awake();
			Singletons.Register(this);
		}

		private void OnDestroy()
		{
			if (!App.Closing)
			{
				Singletons.Remove<PlayFabMatchmaking>();
			}
		}

		public void StartMatchmaking(GameMode mode, ContentId loadingMessage, bool showCancel, ServerConnectionData previousServer, bool instantLoading)
		{
			TotalStartTime = Time.time;
			OnStartMatchmaking.Fire();

			LoadingScreen loadingScreen = Singletons.Get<LoadingScreen>();
			loadingScreen.StartLoadingScreen(matchmakingProcess, instantLoading ? null : (Action)(() => RequestMatch(mode, previousServer)));
			loadingScreen.ReplaceContentIdForTask(matchmakingTask, loadingMessage);
			LoadingScreen.StartTimer(matchmakingTask);

			if (showCancel && mode.SupportsCanceling && cancelButtonPrefab)
			{
				Instantiate(cancelButtonPrefab);
			}

			if (instantLoading)
			{
				RequestMatch(mode, previousServer);
			}
		}

		private void RequestMatch(GameMode mode, ServerConnectionData previousServer)
		{
			if (previousServer != null)
			{
				LogInfo("Rejoining the previous server %:%", previousServer.IpAddress, previousServer.Port);
				Connect(previousServer);
				return;
			}

			Singletons.Depend<MatchmakingLogin>(login => login.OnReady.Event += () =>
			{
				var ticket = new ClientRequest();
				login.StampTicket(ticket);

				// The matchmaker answers with the game server at the configured address (or the developer IP override).
				string address = PlayerPrefs.GetInt(IpField.UseIpOverrideKey) > 0 ? PlayerPrefs.GetString(IpField.IpKey)
					: Singletons.Get<PlayFabDataSourceSetter>().ClientDataSource.MatchmakingAddress;
				string[] hostPort = address.Split(':');
				int port = hostPort.Length > 1 ? int.Parse(hostPort[1]) : NetworkingManager.Instance.networkPort;

				var server = new ServerConnectionData(hostPort[0], port, ticket, mode.name, DateTime.Now.Subtract(DateTime.MinValue).TotalSeconds) { forceUseIP = true };
				PlayerPrefs.SetString(PreviousServerKey, server.EncodeToString());
				LogInfo("Matched on % for %", address, mode.name);
				Connect(server);
			});
		}

		private void Connect(ServerConnectionData server)
		{
			NetworkingManager manager = NetworkingManager.Instance;
			manager.networkAddress = server.ServerHost;
			manager.networkPort = server.Port;
			manager.ConnectClient();
		}
	}
}
