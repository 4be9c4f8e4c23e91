/*
 * On clients, counts how often each card entity is dropped during a match, skipping blacklisted
 * IDs. When the match ends, it stores the counts in the player's PlayFab user data under one key.
 * The stored history keeps a list of per-match entries with ages. Each update ages the older
 * entries, drops the oldest and appends the current match as age 1.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Assets.Scripts.Developer.Info;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Utilities.Extensions;
using RalneVia;
using RalneVia.Utils;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;
using UnityEngine.Networking;
using Assets.Scripts.PlayFab;

namespace Assets.Scripts.Utilities
{
	public class CardPopularityTracker : DJBehaviour
	{
        private const string CARD_HISTORY_KEY = "CardHistory";

		[SerializeField]
		private EntityId[] blacklist;

		/// <summary>
		/// Per-match tally keyed by entity name; the same list object is stored in the history that
		/// gets serialized.
		/// </summary>
		private List<CardEntryHistory> cardUsageCount = new List<CardEntryHistory>();

		/// <summary>
		/// Upper bound on how many matches the stored history keeps.
		/// </summary>
		[Range(1, 25), SerializeField]
		private int maxMatchEntries = 10;

		[SingletonRef]
		private GameLifeCycle game;

		[ComponentRef]
		private EntitySpawner spawner;

		private void Start()
		{
			// Subscribing only on clients must match the same check in OnDestroy, so that
			// unsubscription mirrors subscription.
			if (!NetworkClient.active)
			{
				return;
			}

            game.OnMatchEnd.Event += UpdateHistory;
			spawner.OnEntityDropped += RegisterPlacement;
		}

		private void OnDestroy()
		{
			if (!NetworkClient.active)
			{
				return;
			}

            game.OnMatchEnd.Event -= UpdateHistory;
			spawner.OnEntityDropped -= RegisterPlacement;
		}

        /// <summary>
        /// Reads the existing history first, so that the update merges with the stored data instead
        /// of replacing it.
        /// </summary>
        private void UpdateHistory(TeamID team)
        {
            var request = new GetUserDataRequest
            {
                Keys = new List<string> { CARD_HISTORY_KEY }
            };

            PlayFabClientAPI.GetUserData(request, results =>
            {
                if (results.Data.ContainsKey(CARD_HISTORY_KEY))
                {
                    var value = results.Data[CARD_HISTORY_KEY].Value;
                    var history = JsonWrapper.DeserializeObject<MatchesCardHistory>(value);

                    // OrderByDescending buffers the list before iterating, so removing items
                    // inside the loop does not disturb the enumeration. With a max of 10 and ages
                    // 1 to 10, age 10 is removed and ages 1 to 9 become 2 to 10; adding the new
                    // match then restores the count to 10.
                    foreach (var item in history.matches.OrderByDescending(x => x.age))
                    {
                        if (item.age >= maxMatchEntries)
                        {
                            history.matches.Remove(item);
                            continue;
                        }

                        item.age++;
                    }

                    history.matches.Add(new MatchCardHistory
                    {
                        age = 1,
                        entries = cardUsageCount
                    });

                    WriteResults(JsonWrapper.SerializeObject(history));
                }
                else
                {
                    var history = new MatchesCardHistory
                    {
                        matches = new List<MatchCardHistory>
                        {
                            new MatchCardHistory
                            {
                                age = 1,
                                entries = cardUsageCount
                            }
                        }
                    };

                    WriteResults(JsonWrapper.SerializeObject(history));
                }
            }, error =>
            {

             });
        }

        /// <summary>
        /// Writes the serialized history back as public user data under the same key; the request
        /// passes no callbacks.
        /// </summary>
        private void WriteResults(string data)
        {
            // Push to PlayFab
            var updateUserDataRequest = new UpdateUserDataRequest()
            {
                Permission = UserDataPermission.Public,
                Data = new Dictionary<string, string>
                {
                    {CARD_HISTORY_KEY, data }
                }
            };
            PlayFabClientAPI.UpdateUserData(updateUserDataRequest, null, null);
        }

		/// <summary>
		/// Increments the count for an existing name or adds a new entry starting at 1.
		/// </summary>
		private void RegisterPlacement(GameObject card)
		{
			var id = card.GetComponent<EntityReference>().UnityID;

			// Blacklisted entities are ignored entirely and never reach the tally.
			if (blacklist.Contains(id)) return;

			bool exists = false;

			foreach(var entry in cardUsageCount)
			{
				if(entry.name == id.name)
				{
					exists = true;
					entry.count++;
					
					break;
				}
			}

			if (!exists)
			{
				cardUsageCount.Add(new CardEntryHistory
				{
					count = 1,
					name = id.name
				});
			}
		}
    }

    public class MatchesCardHistory
    {
        public List<MatchCardHistory> matches;
    }

    public class MatchCardHistory
    {
        public int age;
        public List<CardEntryHistory> entries;
    }

    public class CardEntryHistory
    {
        public string name;
        public int count; 
    }
}
