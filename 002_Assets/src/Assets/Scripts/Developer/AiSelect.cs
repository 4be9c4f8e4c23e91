/*
 * In debug builds, lists AI decks fetched from PlayFab title data as selectable buttons, plus a
 * None entry, and stores the chosen deck index in the static SelectedAiDeck for other code to
 * read. Awake resets the selection to -1, spawns the None button, and then asynchronously adds one
 * button per deck, in the order the decks appear in the AIDecks array. Clicking a button records
 * its index and marks only that button as selected.
 */
using Assets.Scripts.PlayFab;
using Assets.Scripts.Utilities;
using RalneVia;
using RalneVia.Utils;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Developer
{
    public partial class AiSelect : DJBehaviour
    {
        /// <summary>
        /// -1 means no deck is chosen; otherwise it is an index into the AIDecks array. Being
        /// static, it persists across instances until the next Awake.
        /// </summary>
        public static int SelectedAiDeck = -1;

        [SerializeField]
        private RectTransform deckSelectParent;

        [SerializeField]
        private GameObject selectEntryPrefab;

        List<SelectableButton> aiButtons = new List<SelectableButton>();
        List<DeckButton> deckButtons = new List<DeckButton>();

        private struct DeckButton
        {
            public AiDeckDefinition Deck;
            public string Text;

            public SelectableButton Button;

            public DeckButton(AiDeckDefinition deck, string text, SelectableButton button)
            {
                Deck = deck;
                Text = text;

                Button = button;
            }
        }

        void OnClickDeck(SelectableButton selected, int id)
        {
            if (id == -1)
                SelectedAiDeck = -1;
            else
                SelectedAiDeck = id;

            // Selects the clicked button and deselects every other entry in the list.
            foreach (var deck in deckButtons)
                deck.Button.Select(deck.Button == selected);
        }

        protected override void Awake()
        {
            SelectedAiDeck = -1;
            if (Debug.isDebugBuild)
            {
                SpawnDeckEntry(null, -1);
                var request = new GetTitleDataRequest() { Keys = new List<string>() { "AIDecks" }, };
                PlayFabClientAPI.GetTitleData(request, (result) =>
                {
                    // Index i is the deck's position in the fetched array and becomes its button
                    // id.
                    var decks = JsonWrapper.DeserializeObject<AiDeckDefinition[]>(result.Data["AIDecks"]);
                    for (int i = 0; i < decks.Length; i++)
                    {
                        AiDeckDefinition deck = decks[i];
                        SpawnDeckEntry(deck, i);
                    }
                }, (error) =>
                {
                    LogError("Error getting AI decks: %", error);
                });
            }
        }

        private void SpawnDeckEntry(AiDeckDefinition deck, int id)
        {
            GameObject deckSelect = Instantiate(selectEntryPrefab, deckSelectParent, false);
            SelectableButton select = deckSelect.GetComponent<SelectableButton>();
            // The label joins the deck's towers with commas and shortens the -building and -spell
            // suffixes to -b and -s.
            string text = deck == null ? "None" : deck.Towers.StringSeparate(", ").Replace("-building", "-b").Replace("-spell", "-s");
            select.Text.text = text;
            deckButtons.Add(new DeckButton(deck, text, select));
            // The lambda captures select and id for each entry, so every button reports its own
            // index.
            select.Button.onClick.AddListener(() => OnClickDeck(select, id));
        }
    }
}
