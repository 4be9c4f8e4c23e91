/*
 * Fetches a secure packet from a cloud script function and keeps it so that matchmaking requests
 * can be stamped with it. Start registers this singleton and hooks two triggers for Login: the
 * player login event, and the completion of one configured loading process. Login asks
 * VersionedCloudScript to run "getSecurePacket", stores the result in Ticket and fires OnReady.
 * StampTicket copies the stored packet onto a request, and does nothing but log an error until
 * OnReady has fired and Ticket is set.
 */
using RalneVia;
using RalneVia.SingletonSystem;
using RalneVia.Utils;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Assets.Scripts.Loading;
using Assets.Scripts.Metagame.Authentication;
using Assets.Scripts.UI;
using Assets.Scripts.Utilities;

namespace Assets.Scripts.PlayFab
{
	public class MatchmakingLogin : DJBehaviour, Singleton
	{
		/// <summary>
		/// Fired from the success callback of Login; StampTicket checks it before touching any
		/// request.
		/// </summary>
		public OneTimeEvent OnReady = new OneTimeEvent();
		/// <summary>
		/// Holds the most recently received packet; each successful Login replaces it.
		/// </summary>
		public ClientRequest Ticket
		{
			get;
			private set;
		}

		/// <summary>
		/// The loading process whose completion triggers a fresh packet fetch; Start compares each
		/// completed process against it.
		/// </summary>
		[SerializeField]
		private LoadingProcessData updatePacketOnProcessComplete;

		private void Start()
		{
			// Subscribing Login to the player login event means every login, not just the first,
			// fetches a new packet.
			Singletons.Depend<PlayerLogin>(login =>
			                               {
				                               login.OnLogin.Event += l =>
				                                                      {
					                                                      Login();
				                                                      };
			                               });


			Singletons.Register<MatchmakingLogin>(this);
			Singletons.Depend<LoadingScreen>(s =>
				                                 {
					                                 s.OnProcessComplete += process =>
					                                                        {
						                                                        // Only the configured process triggers a refresh;
						                                                        // any other completed process is ignored.
						                                                        if ((DJScriptableObject)process == (DJScriptableObject)updatePacketOnProcessComplete)
						                                                        {
							                                                        LogInfo("Finished "+updatePacketOnProcessComplete+", so updating matchmaking secure packet.");
							                                                        Login();
						                                                        }
					                                                        };
				                                 });
		}

		private void Login()
		{
			Singletons.Get<VersionedCloudScript>()
			          .ExecuteCloudScript<ClientRequest>(new ExecuteCloudScriptRequest
			                                             {
				                                             FunctionName = "getSecurePacket"
			                                             },
			                                             result =>
			                                             {
				                                             // Ticket is assigned before OnReady fires, so
				                                             // anything reacting to OnReady can already read the
				                                             // new packet.
				                                             Ticket = (ClientRequest)result.FunctionResult;
				                                             LogInfo("Got secure packet for matchmaking.");
				                                             OnReady.Fire();
			                                             },
			                                             error =>
			                                             {
			                                             }
				                                             );
		}

		public void StampTicket(ClientRequest request)
		{
			// On either failed check the request is left as it was and only an error is logged.
			if (!OnReady.Fired)
			{
				LogError("Not logged in to matchmaking yet!");
				return;
			}

			if (Ticket == null)
			{
				LogError("Ticket not recieved yet!");
				return;
			}

			// Overwrites whatever packet values the request already carried with the stored ones.
			request.SecurePacketHash = Ticket.SecurePacketHash;
			request.SecurePacket = Ticket.SecurePacket;
			request.SecurePacketSalt = Ticket.SecurePacketSalt;
		}
	}
}
