/*
 * The toggle layer is built from the player's deck list, with one instantiated selector per deck
 * sharing this object's ToggleGroup. The highlight sprite is driven by the stored selected-deck
 * value through DisplayDeck, not by the click, so it follows the selection the metagame action
 * applies. Start reads ClientPlayerLoader.Player, so the player must already be loaded.
 */
using System;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using RalneVia;
using RalneVia.Utils;
using HeliumMetagame.Actions;
using HeliumMetagame.DataModels;
using UnityEngine;
using UnityEngine.UI;

/*
	Updates the visible state of each deck button and selects a deck when a toggle is pressed.
*/

namespace Assets.Scripts.Metagame.Selection
{
	public partial class DeckSelector : DJBehaviour
	{
		[SerializeField] private Sprite selectedSprite = null;

		[SerializeField] private Sprite unSelectedSprite = null;

		[SerializeField] private GameObject selectorPrefab = null;

		/// <summary>
		/// Cleanup actions collected in Start and run once in OnDestroy.
		/// </summary>
		private event Action onDestroy;
		
		private Player player;
		private MetagameSystem metagame;
		/// <summary>
		/// Only the previously highlighted image needs resetting, so it is kept here.
		/// </summary>
		private Image currentSelector;
		private Image[] selectors;
		
		private void Start()
		{
			player = ClientPlayerLoader.Player;
			metagame = Singletons.Get<MetagameSystem>();
			EntityDeck[] decks = player.UserReadOnlyData.Decks.Value.list;
			
			selectors = new Image[decks.Length];

			ToggleGroup group = GetComponent<ToggleGroup>();
			var items = new System.Collections.Generic.List<Toggle>();
			
			for (int i = 0; i < decks.Length; ++i)
			{
				GameObject selector = UnityEngine.Object.Instantiate(selectorPrefab, transform);
				selector.name = "Deck " + (i + 1) + " Toggle";

				// selectors[i] belongs to deck i, which DisplayDeck relies on when it indexes by
				// deck.
				Image image = selectors[i] = selector.GetComponent<Image>();
				image.sprite = unSelectedSprite;

				Toggle toggle = selector.GetComponent<Toggle>();
				items.Add(toggle);
				toggle.group = group;
				// Copies i for the closures below; a lambda capturing the for variable directly
				// would see its final value.
				int deckIdx = i;
				toggle.onValueChanged.AddListener(selected =>
				{
					// The group also switches the previous toggle off; only the switch to on
					// selects a deck.
					if (selected)
					{
						SelectDeck(deckIdx);
					}
				});
				

				//Add button placeholder
				selector.GetComponentInChildren<LocalizedTextSetter>().LocalPlaceholderMap[PlaceholderId.Dynamic] = () => deckIdx + 1;
			}
			
			DInt selectedDeck = player.UserReadOnlyData.SelectedDeck.Value;
			// Add returns a handle that the cleanup below uses to unsubscribe.
			var displayDeck = selectedDeck.OnChangedValue.Add(DisplayDeck, 0);

			onDestroy += () => selectedDeck.OnChangedValue.Remove(displayDeck);

			// Setting isOn also raises onValueChanged, so SelectDeck runs for the already selected
			// index.
			items[selectedDeck.Value].isOn = true;
			// Draws the current highlight at once instead of waiting for the value to change.
			DisplayDeck(selectedDeck.Value);
		}

		private void SelectDeck(int deckIdx)
		{
			var selectAction = new SelectDeckAction(deckIdx);
			metagame.ExecuteAction(selectAction);
		}

		private void DisplayDeck(int deckIdx)
		{
			if (currentSelector != null)
			{
				// Resets the old highlight before moving it, so only one image looks selected.
				currentSelector.sprite = unSelectedSprite;
			}

			currentSelector = selectors[deckIdx];
			currentSelector.sprite = selectedSprite;
		}

		private void OnDestroy()
		{
			// Runs the unsubscribe queued in Start.
			onDestroy.Fire();
		}
	}
}
