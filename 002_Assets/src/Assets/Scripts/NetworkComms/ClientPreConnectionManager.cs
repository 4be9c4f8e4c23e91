using System.Collections;
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.Maps;
using Assets.Scripts.Developer;
using Assets.Scripts.Loading;
using Assets.Scripts.PlayFab;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.Utilities;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.NetworkComms
{
	/// <summary>
	/// Reduce the risk of bad loads by succesfully connection.
	/// </summary>
	public class ClientPreConnectionManager : DJBehaviour
	{
		[SerializeField] private LoadingProcessData returnToMetagameProcessData = null;

		public static LoadingProcessData ReturnToMetagameProcessData { get; private set; }
		public static float ConnectStart { get; private set; }

		private float timeoutTime;
		[SerializeField] private float totalTimeout = 15;
		[SerializeField] private SceneField battleScene;
		
		public void Connect()
		{
			ConnectStart = Time.time;
			// The deadline is absolute. For example, connecting at t=100 with totalTimeout 15
			// means retries stop after t=115.
			timeoutTime = ConnectStart + totalTimeout;
			Debug.Log("connecting with " + NetworkingManager.Instance.GetHashCode());
			NetworkingManager.Instance.ConnectClient();
			// Leaves one empty slot at index 0 for the controller id 0 used in Join.
			ClientScene.localPlayers.Clear();
			ClientScene.localPlayers.Add(null);
		}

		private IEnumerator TryReconnect()
		{
			// Waits one frame before acting on the disconnect.
			yield return null;

			// Past the deadline, a can't-connect modal is queued and the client returns to the
			// metagame. Otherwise the client starts again.
			if (Time.time > timeoutTime)
			{
				// If we try and connect to the game server after the match is done,
				// this will trigger, causing us to end up on the connect timeout
				// modal instead of the disconnect modal. Oh well.
				LogError("Maximum timeout for connection has been exceeded! Giving up.");
				// Queued once PopupManager exists.
				Singletons.Depend<PopupManager>(manager =>
					manager.QueuePopup(manager.InformationModalId,
						popup => popup.GetComponent<InformationModalConfigurer>().Configure(
							InformationModalConfigurer.InformationModalType.CANT_CONNECT_TO_GAMESERVER)));
				ClientConnectionManager.CancelBattleLoadMetagame();
			}
			else
			{
				NetworkingManager.Instance.StartClient();
			}
		}

		private void OnClientErrorDisconnect()
		{
			LogWarning("Disconnected while trying to establish initial connection! Trying again...");
			StartCoroutine(TryReconnect());
		}

		// Once connected, the battle scene loads beside this one (before the server's objects arrive), and the player joins the battle
		// with the secure packet of the matchmaking log-in, the map and the deck picked for it
		private void Join()
		{
			SceneManager.LoadScene(battleScene, LoadSceneMode.Additive);
			ClientRequest ticket = Singletons.Get<MatchmakingLogin>().Ticket;
			// Sends an empty map name when no map is selected.
			string map = MapSelection.SelectedMapId != null ? MapSelection.SelectedMapId.name : "";
			ClientScene.AddPlayer(NetworkingManager.Instance.client.connection, 0, new PlayFabDataMessage(ticket, map, AiSelect.SelectedAiDeck));
		}

		private void Start()
		{
			// Static so CancelBattleLoadMetagame can reach it. It is null until this Start runs.
			ReturnToMetagameProcessData = returnToMetagameProcessData;
			NetworkingManager.Instance.OnClientErrorDisconnectEvent += OnClientErrorDisconnect;
			NetworkingManager.Instance.OnClientConnectedEvent.Event += Join;
		}

		private void OnDestroy()
		{
			// Handlers are not removed while the app is closing.
			if (!App.Closing)
			{
				NetworkingManager.Instance.OnClientErrorDisconnectEvent -= OnClientErrorDisconnect;
				NetworkingManager.Instance.OnClientConnectedEvent.Event -= Join;
			}
		}
	}
}
