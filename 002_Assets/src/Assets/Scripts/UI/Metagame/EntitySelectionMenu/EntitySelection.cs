/*
 * Builds a scrollable roster of entity cards from the entity database and keeps them grouped and
 * ordered. Start creates one card for each entity that is enabled and not hidden from the roster,
 * using the deployer, and files it under found, not-found or locked content. It then sorts the
 * cards and hides any that are already in the deck. Sort files each card again by the player's
 * current level, orders the cards by the selected sort type and rebuilds the layout. It runs on
 * every sort-button press and on re-enable after setup, and deck changes reach ExcludeInDeckCards
 * through a subscription made in Awake.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Metagame;
using Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries;
using Assets.Scripts.Utilities;
using RalneVia;
using RalneVia.Utils;
using HeliumMetagame.Util;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Metagame.EntitySelectionMenu {
	public partial class EntitySelection : DJBehaviour {
		//Set in editor
		[SerializeField] private EmptyEvent onLoaded;
		[SerializeField] private Stat costStat;
		[SerializeField] private Transform foundContent;
		[SerializeField] private Transform notFoundContent;
		[SerializeField] private Transform lockedContent;
		[SerializeField] private GameObject notFoundContentDivider;
		[SerializeField] private Transform lockedContentDivider;
		[SerializeField] private Stat minimumShipReqStat;
		[SerializeField] private LocalizedTextSetter sortButtonText;
		[SerializeField] private SortTypeEntry[] sortTypeEntries;
		[ComponentRef] private EntityCardDeployer deployer;
		[SingletonRef] private EntityDB entityDb;
		[SingletonRef] private LocalizationManager localization;
		[SerializeField] private LocalizedTextSetter unitsFoundText;
		[SerializeField] private bool excludeInDeckCards;

		public Action<EntitySelectionEntry> OnTap;

		/// <summary>
		/// Keyed by each entity's UnityID; Sort looks every entity back up in the database by the
		/// key's name.
		/// </summary>
		private readonly Dictionary<EntityId, EntitySelectionEntry> cards = new Dictionary<EntityId, EntitySelectionEntry>();
		[SerializeField] private PlaceholderId foundUnitsPlaceholder;
		[SerializeField] private PlaceholderId totalUnitsPlaceholder;
		/// <summary>
		/// Index into sortTypeEntries; Start sets it to -1 so that the first SortingButtonPressed
		/// lands on 0.
		/// </summary>
		private int curSorting;
		private bool initialized;

		/// <summary>
		/// Counts entities that have player data and remaining uses above zero; totalEntities
		/// counts every entity not hidden from the roster, including disabled ones that get no
		/// card.
		/// </summary>
		private int entitiesFound;
		private int totalEntities;

		// cache for DI
		private PlayerEntityDecks decks;


		public void SortingButtonPressed() {
			// Cycles through the sort types; with three entries, index 2 wraps back to 0.
			this.curSorting = (this.curSorting + 1) % this.sortTypeEntries.Length;
			SortTypeEntry newSorting = this.sortTypeEntries[this.curSorting];
			this.sortButtonText.ContentId = newSorting.SortButtonContent;

			this.Sort();
		}

		private void OnEnable() { //If we open the SortSelector, then open it again, we need to resort
			// OnEnable runs before Start on first activation, while no cards exist yet, so the
			// first sort is left to Start.
			if(this.initialized) {
				this.Sort();
			}
		}

		private void Sort() { //Essentially just sorting a collection of tuple pairs and applying them to a canvas for display
			SortTypeEntry sortEntry = this.sortTypeEntries[this.curSorting];

			// Each card is filed again first, because the player's level or ownership may have
			// changed since the card was placed.
			foreach(KeyValuePair<EntityId, EntitySelectionEntry> item in this.cards) {
				Entity entity = this.entityDb.All[item.Key.name];
				Transform newParent = this.GetCategoryTransformForEntity(entity);
				if(newParent != item.Value.transform.parent) {
					item.Value.transform.SetParent(newParent);
				}
			}
			// sort the cards
			EntityId[] sortedItems = this.cards.Keys.ToArray();
			switch(sortEntry.SortType) {
				case SortType.Cost:
					// Compares cost at the player's item level, or at level 1 when the entity is
					// not owned. The difference is rounded, so costs of 3.4 and 3.0 give
					// RoundToInt(0.4) = 0 and count as equal.
					Array.Sort(sortedItems, (c1, c2) => {
						Entity e1 = this.entityDb.All[c1.name];
						Entity e2 = this.entityDb.All[c2.name];

						int e1LvlValue = e1.PlayerData == null ? 1 : e1.PlayerData.CustomData.Level.value;
						int e2LvlValue = e2.PlayerData == null ? 1 : e2.PlayerData.CustomData.Level.value;

						float e1Cost = e1.GlobalStats.Get(this.costStat).ByLevel(e1LvlValue);
						float e2Cost = e2.GlobalStats.Get(this.costStat).ByLevel(e2LvlValue);

						return Mathf.RoundToInt(e1Cost - e2Cost);
					});
					break;
				case SortType.Name:
					Array.Sort(sortedItems, (c1, c2) => {
						// Compares localized display names one character at a time by UTF-16 code
						// value. When one name is a prefix of the other, the longer one sorts
						// first, so "Aces" comes before "Ace".
						for(int i = 0;; i++) {
							ContentId ic1 = this.entityDb.All[c1.name].Localization.DisplayNameContent;
							ContentId ic2 = this.entityDb.All[c2.name].Localization.DisplayNameContent;

							string s_a = this.localization.GetLocalizedTextString(ic1, null, string.Empty);
							string s_b = this.localization.GetLocalizedTextString(ic2, null, string.Empty);

							if(i >= s_a.Length && i >= s_b.Length) {
								return 0;
							}
							if(i >= s_a.Length) {
								return 1;
							}
							if(i >= s_b.Length) {
								return -1;
							}

							char ch_a = s_a[i];
							char ch_b = s_b[i];

							int delta = ch_a - ch_b;

							if(delta == 0) {
								continue;
							}

							return delta;
						}
					});
					break;
				case SortType.Rarity:
					Array.Sort(sortedItems, (c1, c2) => {
						Entity e1 = this.entityDb.All[c1.name];
						Entity e2 = this.entityDb.All[c2.name];

						// Orders by ascending rarity value.
						return e1.Definition.Rarity - e2.Definition.Rarity;
					});
					break;
				default:
					throw new ArgumentOutOfRangeException("Unreachable");
			}
			// pass the sorted data back into the UI
			// note: we simply resort the transforms' sibling indices
			foreach(EntityId id in sortedItems) {
				this.cards[id].transform.SetAsLastSibling();
			}

			// A divider is shown only when its section holds at least one card.
			this.notFoundContentDivider.SetActive(this.notFoundContent.childCount > 0);
			this.lockedContentDivider.gameObject.SetActive(this.lockedContent.childCount > 0);

			// Rebuilds the parent's layout at once, so card positions reflect the new order in
			// this frame.
			LayoutRebuilder.ForceRebuildLayoutImmediate(base.transform.parent.GetComponent<RectTransform>());
		}

		public void ExcludeInDeckCards() {
			if(!excludeInDeckCards) {
				return;
			}

			// Activating the card first lets a previously hidden card's marker run OnEnable and
			// refresh its visuals; the card is then hidden when its entity is in the client deck.
			foreach(KeyValuePair<EntityId, EntitySelectionEntry> cardEntry in this.cards) {
				GameObject cardObject = cardEntry.Value.gameObject;

				cardObject.SetActive(true);
				EntityInDeckMarker cardComponent = cardObject.GetComponent<EntityInDeckMarker>();
				cardObject.SetActive(!cardComponent.IsInDeck());
			}
		}

		/// <returns>The category transform to put the entity in</returns>
		private Transform GetCategoryTransformForEntity(Entity item) {
			// Defaults to locked. The player's ship level must reach the entity's minimum-level
			// stat, read at level 1, for the card to go to found or not-found. Example: at player
			// level 4 a minimum of 5 stays locked; at level 5 an entity with no player data goes
			// to not-found.
			Transform transform = this.lockedContent;

			// Get our current ship level
			int currentLevel = StatGetter.GetValueByName(ClientPlayerLoader.Player.PlayerStatistics, "Level").Value;
			
			float minLevelForUnit = item.GlobalStats.ByLevel(this.minimumShipReqStat, 1);

			if(currentLevel >= minLevelForUnit) {
				if(item.PlayerData == null) {
					transform = this.notFoundContent;
				}
				else {
					transform = this.foundContent;
				}
			}

			return transform;
		}

		private void TryCreate(Entity item) {
			// Entities hidden from the roster are not counted in either total.
			if(item.Definition.HiddenFromRoster) {
				return;
			}

			// Counted before the enabled check, so disabled entities add to the total without
			// getting a card.
			this.totalEntities++;
			try {
				if(!item.Definition.Enabled) {
					return;
				}

				if(item.PlayerData != null && item.PlayerData.RemainingUses.Value > 0) {
					this.entitiesFound++;
				}

				Transform transform = this.GetCategoryTransformForEntity(item);

				EntitySelectionEntry entry = this.deployer.Deploy(item, transform);

				// Tapping the card passes this entry to the OnTap listeners.
				entry.OnUse += () => this.OnTap.Fire(entry);

				// A second entity with the same UnityID fails the assert and makes Add throw. The
				// catch logs the entity ID and rethrows, which ends Start's loop.
				this.Assert(!this.cards.ContainsKey(item.UnityID), "There is already a card for '%'", item.ID);
				this.cards.Add(item.UnityID, entry);
			}
			catch(Exception) {
				this.LogError("Error loading %", item.ID);
				throw;
			}
		}

		protected override void Awake() {
			base.Awake();

			// cache for DI
			this.Singletons.Depend<PlayerEntityDecks>(entityDecks => {
																	decks = entityDecks;
																	decks.OnClientDeckChanged += ExcludeInDeckCards;
																	});
		}

		private void OnDestroy() {
			// Unsubscribes only if the dependency callback has assigned decks.
			if(decks) {
				decks.OnClientDeckChanged -= ExcludeInDeckCards;
			}
		}

		private void Start() {
			foreach(KeyValuePair<string, Entity> item in this.entityDb.All) {
				this.TryCreate(item.Value);
			}

			// Set before the first sort, so that later OnEnable calls sort again.
			this.initialized = true;

			// The placeholders read the counters through lambdas, so the text shows their values
			// at each localization update.
			this.unitsFoundText.LocalPlaceholderMap[this.foundUnitsPlaceholder] = () => this.entitiesFound;
			this.unitsFoundText.LocalPlaceholderMap[this.totalUnitsPlaceholder] = () => this.totalEntities;
			this.unitsFoundText.OnUpdateLocalization();

			// -1 makes the next call move to index 0, apply that entry's button label and run the
			// first Sort.
			this.curSorting = -1;
			this.SortingButtonPressed();

			this.ExcludeInDeckCards();

			LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)this.transform);
			// Scrolls the roster back to its start.
			this.GetComponentInParent<ScrollRect>().horizontalNormalizedPosition = 0f;

			this.onLoaded.Invoke();
		}
	}
}
