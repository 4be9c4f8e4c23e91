/*
 * Marks a selection card as being in the client's deck by tinting its image and invoking
 * whenInDeck or whenOutOfDeck. It recomputes on enable, on deck changes from PlayerEntityDecks and
 * whenever the entry's player data is set. EntitySelection also calls IsInDeck to hide cards that
 * are already in the deck.
 */
using System.Linq;
using Assets.Scripts.Metagame;
using Assets.Scripts.Utilities;
using RalneVia;
using HeliumMetagame.DataModels;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries
{
	public class EntityInDeckMarker : DJBehaviour
	{
		//Set in editor
		[SerializeField] private EntitySelectionEntry entry;
		[SerializeField] private Color inDeckColor;
		[SerializeField] private Color normalColor;
		[SerializeField] private Image image;
		public EmptyEvent whenInDeck;
		public EmptyEvent whenOutOfDeck;

		//Cached for DI
		private PlayerEntityDecks decks;
		//bool that determines whether or not this entity card is in the deck
		public bool InDeck { get; private set; }

		protected override void Awake()
		{
			base.Awake();

			// cache for DI
			base.Singletons.Depend<PlayerEntityDecks>(entityDecks =>
													{
														decks = entityDecks;
														decks.OnClientDeckChanged += UpdateDisplay;
													});

			this.entry.OnPlayerDataSet.Event += this.PlayerSet;
		}

		private void PlayerSet(EntityItem entityItem)
		{
			// Uses Unity's == null on destroyed objects, so it returns early only for a null item
			// on a destroyed component.
			if (entityItem == null && this == null) { return; }
			this.UpdateDisplay();
		}

		private void OnDestroy()
		{
			this.decks.OnClientDeckChanged -= this.UpdateDisplay;
		}

		private void OnEnable()
		{
			this.UpdateDisplay();
		}

		private void UpdateDisplay()
		{
			// Inactive markers skip the refresh; OnEnable catches up when they are shown again.
			if (!this.isActiveAndEnabled)
			{
				return;
			}
			SetVisualInDeck(IsInDeck());
		}

		private void SetVisualInDeck(bool inDeck)
		{
			if (inDeck)
			{
				this.InDeck = true;
				this.image.color = this.inDeckColor;
				this.whenInDeck.Invoke();
				return;
			}
			this.InDeck = false;
			// Outside the deck, an entity the player does not own still gets inDeckColor, while
			// owned entities and empty slots get normalColor.
			this.image.color = this.entry.Data == null || this.entry.Data.PlayerData != null ? this.normalColor : this.inDeckColor;
			this.whenOutOfDeck.Invoke();
		}

		public bool IsInDeck()
		{
			if (this.entry == null || this.entry.Data == null)
			{
				return false;
			}
			// Automatically included entities never report as being in the deck.
			if (this.entry.Data.Definition.IncludedAutomatically)
			{
				return false;
			}
			// Matches the entity's ID against the keys of the client deck.
			if (this.decks.ClientDeck.Any(item => item.Key == this.entry.Data.ID))
			{
				return true;
			}
			return false;
		}
	}
}
