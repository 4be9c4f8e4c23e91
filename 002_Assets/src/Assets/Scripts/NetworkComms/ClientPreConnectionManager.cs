using System.Collections;
using Assets.Scripts.Battles;
using Assets.Scripts.Loading;
using Assets.Scripts.UI.Popup;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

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
		
		public void Connect()
		{
			ConnectStart = Time.time;
			timeoutTime = ConnectStart + totalTimeout;
			Debug.Log("connecting with " + NetworkingManager.Instance.GetHashCode());
			NetworkingManager.Instance.ConnectClient();
			ClientScene.localPlayers.Clear();
			ClientScene.localPlayers.Add(null);
		}

		private IEnumerator TryReconnect()
		{
			yield return null;

			if (Time.time > timeoutTime)
			{
				// If we try and connect to the game server after the match is done,
				// this will trigger, causing us to end up on the connect timeout
				// modal instead of the disconnect modal. Oh well.
				LogError("Maximum timeout for connection has been exceeded! Giving up.");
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

		private void Start()
		{
			ReturnToMetagameProcessData = returnToMetagameProcessData;
			NetworkingManager.Instance.OnClientErrorDisconnectEvent += OnClientErrorDisconnect;
		}

		private void OnDestroy()
		{
			if (!App.Closing)
			{
				NetworkingManager.Instance.OnClientErrorDisconnectEvent -= OnClientErrorDisconnect;
			}
		}
	}
}
