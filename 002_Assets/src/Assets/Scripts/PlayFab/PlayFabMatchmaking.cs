using System;
using System.Collections;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.MatchManagement.GameModes;
using Assets.Scripts.Loading;
using Assets.Scripts.NetworkComms;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.Utilities;
using global::PlayFab;
using global::PlayFab.ClientModels;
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
		[SerializeField] private SceneField battleLoadingScene;
		[SerializeField] private PopupID informationModalId;

		public event Action OnStartMatchmaking;

		public static float TotalStartTime { get; private set; }

		private ClientPreConnectionManager preConnection;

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
				Instantiate(cancelButtonPrefab, loadingScreen.transform);
			}

			if (instantLoading)
			{
				RequestMatch(mode, previousServer);
			}
		}

		// The battle's loading scene comes first (its network manager connects), then the server: the previous one when rejoining,
		// else the one PlayFab's matchmaker answers a request stamped with the secure packet of the matchmaking log-in.
		private void RequestMatch(GameMode mode, ServerConnectionData previousServer)
		{
			preConnection = null;
			// The client's battle plays the mode it is matched for.
			Singletons.Depend<GameModeSync>(sync => sync.SetGameMode(mode));
			DJSceneManager.LoadScene(battleLoadingScene);
			StartCoroutine(FindServer(mode, previousServer));
		}

		private IEnumerator FindServer(GameMode mode, ServerConnectionData previousServer)
		{
			while (preConnection == null)
			{
				yield return null;
				preConnection = FindObjectOfType<ClientPreConnectionManager>();
			}
			yield return null;

			if (previousServer != null)
			{
				LogInfo("Rejoining the previous server %:%", previousServer.IpAddress, previousServer.Port);
				Connect(previousServer);
				yield break;
			}

			Singletons.Depend<MatchmakingLogin>(login => login.OnReady.Event += () =>
			{
				var ticket = new ClientRequest();
				login.StampTicket(ticket);
				double now = DateTime.Now.Subtract(DateTime.MinValue).TotalSeconds;

				// A developer's IP override skips the matchmaker.
				if (PlayerPrefs.GetInt(IpField.UseIpOverrideKey) > 0)
				{
					string[] hostPort = PlayerPrefs.GetString(IpField.IpKey).Split(':');
					int port = hostPort.Length > 1 ? int.Parse(hostPort[1]) : NetworkingManager.Instance.networkPort;
					Matched(new ServerConnectionData(hostPort[0], port, ticket, mode.name, now) { forceUseIP = true });
					return;
				}

				var request = new MatchmakeRequest
				{
					BuildVersion = Application.version,
					GameMode = mode.Id,
					SecurePacket = ticket.SecurePacket,
					SecurePacketHash = ticket.SecurePacketHash,
					SecurePacketSalt = ticket.SecurePacketSalt,
				};
				PlayFabClientAPI.Matchmake(request, result =>
				{
					LogInfo("Matchmaker ticket % for lobby %", result.Ticket, result.LobbyID);
					// No region was picked for the request, so the server is reached by the address the matchmaker gave.
					Matched(new ServerConnectionData(result.ServerHostname, result.ServerPort.Value, ticket, mode.name, now, null, string.Empty));
				}, error =>
				{
					LogWarning("Matchmaking failed: %", error.GenerateErrorReport());
					Singletons.Get<PopupManager>().QueuePopup(informationModalId, popup => popup.GetComponent<InformationModalConfigurer>()
						.Configure(InformationModalConfigurer.InformationModalType.FAILED_TO_MATCHMAKE));
					ClientConnectionManager.CancelBattleLoadMetagame();
				});
			});
		}

		private void Matched(ServerConnectionData server)
		{
			PlayerPrefs.SetString(PreviousServerKey, server.EncodeToString());
			LogInfo("Matched on %:% for %", server.ServerHost, server.Port, server.GameMode);
			Connect(server);
		}

		private void Connect(ServerConnectionData server)
		{
			NetworkingManager manager = NetworkingManager.Instance;
			manager.networkAddress = server.ServerHost;
			manager.networkPort = server.Port;
			preConnection.Connect();
		}
	}
}
