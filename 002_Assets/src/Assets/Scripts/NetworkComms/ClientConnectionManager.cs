/*
 * Watches the client connection from battle load to match end. It completes the matchmaking
 * loading task once all players are spawned. During a live match it shows a connection-issue icon
 * while pings stop arriving, and on an error disconnect it shuts clients down and loads the
 * metagame. Awake registers the singleton, Start hooks NetworkingManager and PlayerSpawner events,
 * and OnDestroy unhooks them unless the app is closing.
 */
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Loading;
using Assets.Scripts.SceneElements;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.Utilities;
using RalneVia;
using RalneVia.SingletonSystem;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;


namespace Assets.Scripts.NetworkComms
{
	/// <summary>
	/// Ensures clients boot into the battle correctly, reducing room for error. 
	/// </summary>
	public class ClientConnectionManager : DJBehaviour, Singleton
	{
		/// <summary>
		/// Seconds without a ping before the connection-issue icon appears.
		/// </summary>
		[SerializeField] private float showErrorIconAfterTime;
		[SerializeField] private SceneElementReference connectionIssueReference = null;
		
		/// <summary>
		/// Loading task completed once all players are spawned.
		/// </summary>
		[SerializeField] private LoadingTaskId matchmakingTaskId = null;
		
		[SingletonRef]
		private GameLifeCycle lifeCycle = null;
		[SingletonRef] 
		private LoadingScreen loadingScreen = null;
		
		private Image connectionIssueImage = null;

		//Event
		public System.Action MaxTimeoutExceeded;
		
		protected override void Awake()
		{
			base.Awake();

			Singletons.Register<ClientConnectionManager>(this);
		}

		private void Start()
		{
			NetworkingManager.Instance.OnClientErrorDisconnectEvent += OnClientErrorDisconnect;

			// The spawner event is attached in the callback that receives the spawner. OnDestroy
			// detaches it through TryGet.
			Singletons.Depend<PlayerSpawner>(spawner =>
			{
				spawner.OnAllPlayersSpawned.Event += OnOpponentReady;
			});

			connectionIssueImage = SceneElements.SceneElements.Get(connectionIssueReference).GetComponent<Image>();
			// Records the seconds from ClientPreConnectionManager.Connect to this Start as the
			// ServerConnect loading time.
			Singletons.TryGet<BIManager>().RecordLoadingTime("ServerConnect", Time.time - ClientPreConnectionManager.ConnectStart);
		}

		private void OnDestroy()
		{
			if (!App.Closing)
			{
				ClientConnectionManager instance = Singletons.Get<ClientConnectionManager>();
				// Only unregisters if the registered instance is this one, so destroying a second
				// copy leaves the live one registered.
				if (instance == this)
				{
					Singletons.Remove<ClientConnectionManager>();
				}

				var spawner = Singletons.TryGet<PlayerSpawner>();
				if (spawner)
				{
					spawner.OnAllPlayersSpawned.Event -= OnOpponentReady;
				}

				if (NetworkingManager.Instance)
				{
					NetworkingManager.Instance.OnClientErrorDisconnectEvent -= OnClientErrorDisconnect;
				}
			}
		}

		private void OnOpponentReady()
		{
			loadingScreen.CompleteTask(matchmakingTaskId);
		}

		//Static function to facilitate calling this method with UI button.
		public static void CancelBattleLoadMetagame()
		{
			// Static, so it reaches the loading screen through the external main Singletons
			// instance.
			Singletons singletons = Singletons.ExternalMainInstance;
			// Ends the current loading screen before starting the return-to-metagame one.
			Singletons.ExternalMainInstance.Get<LoadingScreen>().ForceFinish();
			singletons.Get<LoadingScreen>().StartLoadingScreen(ClientPreConnectionManager.ReturnToMetagameProcessData);
			
			CancelConnectButton cancelButton = singletons.TryGet<CancelConnectButton>();
			if (cancelButton)
			{
				Destroy(cancelButton.gameObject);
			}

			// Clients are shut down before the return event fires and the loading scene loads.
			NetworkClient.ShutdownAll();
			ApplicationLifeCycle.RaiseOnReturnToMetagame();

			DJSceneManager.LoadScene("MainLoading");
		}

		private void Update() 
		{
			if (NetworkClient.active && connectionIssueImage != null && lifeCycle != null)
			{
				// Either entrance event counts as the match having begun.
				bool readyForMatch = (lifeCycle.OnReadyForMatchEntrance.Fired || lifeCycle.OnReadyForMatchEntranceQuick.Fired);
				bool matchEnded = lifeCycle.OnMatchEnd.Fired;
				// With showErrorIconAfterTime 3, a last ping at 10 s and the time now 13.5 s, 3.5
				// > 3 and the icon shows if the match has started and not ended.
				bool showErrors = (Time.time - Pinger.LastReceivedTime) > showErrorIconAfterTime;
				
				connectionIssueImage.enabled = readyForMatch && !matchEnded && showErrors;
			}
		}

		private void OnClientErrorDisconnect()
		{
			LogError("Disconnected during gameplay! Returning to metagame");
			// Any error disconnect seen by this component sends the player back to the metagame,
			// with no reconnect.
			CancelBattleLoadMetagame();
		}
	}
}
