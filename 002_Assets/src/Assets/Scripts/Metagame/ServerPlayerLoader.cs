/*
 * Runs the getPlayerData cloud script server-side for a player id. The resulting Player goes to
 * the attached PlayerLoader before the caller's onLoaded runs, so callers get a player already
 * loaded. Errors pass straight to onError.
 */
using System;
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Loading;
using Assets.Scripts.UI;
using RalneVia;
using HeliumMetagame.DataModels;
using UnityEngine;
using UnityEngine.Networking;
using Assets.Scripts.Metagame.Selection;
using RalneVia.SingletonSystem;
using Assets.Scripts.PlayFab;
using PlayFab;
using PlayFab.ServerModels;

namespace Assets.Scripts.Metagame
{
	// The battle server's PlayerLoader: the record of a player who joins, read from PlayFab by the player's id
	public class ServerPlayerLoader : DJBehaviour, Singleton
	{
		[ComponentRef] PlayerLoader loader;

		protected override void Awake()
		{
			base.Awake();
			Singletons.Register(this);
		}

		private void OnDestroy()
		{
			// Skips removal during app shutdown.
			if (!App.Closing)
			{
				Singletons.Remove<ServerPlayerLoader>();
			}
		}

		public void LoadPlayer(string playFabId, Action<Player> onLoaded, Action<PlayFabError> onError)
		{
			var request = new ExecuteCloudScriptServerRequest
			{
				PlayFabId = playFabId,
				FunctionName = "getPlayerData",
				FunctionParameter = new { isNewlyCreated = false },
			};
			PlayFabServerAPI.ExecuteCloudScript<Player>(request, result =>
			{
				// The cloud script result is cast directly to Player.
				var player = (Player)result.FunctionResult;
				loader.LoadPlayer(player);
				LogInfo("Loaded player %", playFabId);
				onLoaded(player);
			}, onError);
		}
	}
}
