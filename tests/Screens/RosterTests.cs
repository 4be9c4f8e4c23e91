/*
 * Exercises the roster menu of the started metagame: the collection's sections and sorting, deck
 * slots and drag and drop, the upgrade window, and the XP an upgrade awards. Helpers find the
 * roster clone and its cards by hierarchy path, drive drags by calling a card's DragHandler
 * directly with one PointerEventData, and read the stored account as JSON. Changes are checked
 * twice: at once on the client's player object, then after waiting up to a bound of 600 on the
 * stored account. Some tests first restart with an edited stored account to set up gold or XP.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Scripts.Metagame;
using Assets.Scripts.Metagame.Experience;
using Assets.Scripts.UI.DragDrop;
using Assets.Scripts.UI.Metagame.EntitySelectionMenu;
using Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries;
using Assets.Scripts.UI.Metagame.Menus;
using Newtonsoft.Json.Linq;
using PlayFab.Backend;
using RalneVia.SingletonSystem;
using Tests.Start;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests.Screens
{
	public class RosterTests
	{
		static Singletons Singletons { get { return Singletons.ExternalMainInstance; } }

		static string Text(Component c, string path) { return c.transform.Find(path).GetComponent<TextMeshProUGUI>().text; }

		/// <summary>
		/// The clone is looked up again on each call, so callers get null until the roster has been
		/// opened.
		/// </summary>
		static GameObject Roster() { return GameObject.Find("MetagameCanvas/MenuParent/RosterMenu(Clone)"); }

		/// <summary>Taps the roster's button in the navigation bar and waits for the collection to be laid out.</summary>
		static void OpenRoster()
		{
			Client.Tap(GameObject.Find("MetagameCanvas/NavigationBar").GetComponentsInChildren<MenuButton>()[1].GetComponentInChildren<Button>());
			Assert.True(Client.RunUntil(() => Roster() != null && Roster().GetComponentsInChildren<EntitySelectionEntry>().Length > 4), "the roster never opened");
		}

		/// <summary>The collection's card of an entity, or the deck slot at a position.</summary>
		static EntitySelectionEntry Card(string id) { return Roster().transform.Find("Collection").GetComponentsInChildren<EntitySelectionEntry>(true).Single(e => e.Data.ID == id); }
		/// <summary>
		/// Unlike Card, inactive entries are skipped here; position 0 is the first slot in
		/// hierarchy order.
		/// </summary>
		static EntitySelectionEntry Slot(int position) { return Roster().transform.Find("Deck/Slots").GetComponentsInChildren<EntitySelectionEntry>()[position]; }

		/// <summary>
		/// IDs come out in the order the entries sit under the section, which follows the current
		/// sort.
		/// </summary>
		static string[] Section(string name) { return Roster().transform.Find("Collection/Content/Selection/" + name).GetComponentsInChildren<EntitySelectionEntry>().Select(e => e.Data.ID).ToArray(); }

		/// <summary>
		/// Empty slots have no Data and come out as null, so a deck of three cards in four slots
		/// reads as three IDs and a null.
		/// </summary>
		static string[] Slots() { return Roster().transform.Find("Deck/Slots").GetComponentsInChildren<EntitySelectionEntry>().Select(e => e.Data?.ID).ToArray(); }

		/// <summary>The player drags a card onto another: pointer down, a first move upwards, then the drag to the other card and the release there.</summary>
		static void Drag(EntitySelectionEntry card, EntitySelectionEntry onto)
		{
			var handler = card.GetComponent<DragHandler>();
			var data = new PointerEventData(EventSystem.current) { position = card.transform.position, pointerDrag = card.gameObject };
			handler.OnPointerDown(data);
			// The first move goes 10 upwards, and a vertical start picks the card up; the deck
			// test shows that a sideways start scrolls the collection instead.
			data.position += new Vector2(0, 10);
			handler.OnBeginDrag(data);
			// The drop point keeps the same 10-unit upward offset from the target card that the
			// start had from the dragged one.
			data.position = (Vector2)onto.transform.position + new Vector2(0, 10);
			handler.OnDrag(data);
			handler.OnEndDrag(data);
			var view = Roster().transform.Find("DragView").gameObject;
			// The drag view hides once the drop is handled, so later assertions see the new slots.
			Assert.True(Client.RunUntil(() => !view.activeSelf, 120), "the drag view never let the card go");
		}


		/// <summary>
		/// Single throws unless the stored inventory holds exactly one item with that ID.
		/// </summary>
		static JObject Item(JObject account, string id) { return (JObject)account["Inventory"].Single(i => (string)i["ItemId"] == id); }

		/// <summary>
		/// Inactive popups are included and matched on their identifier's name, so callers also
		/// check activeSelf to know whether one is open.
		/// </summary>
		static GameObject Popup(string name) { return GameObject.Find("Canvas/Popups").GetComponentsInChildren<Assets.Scripts.UI.Popup.PopupRegistration>(true).FirstOrDefault(p => p.Identifier.name == name)?.gameObject; }


		static string[] StoredDeck(int deck)
		{
			// The stored decks are a JSON string inside the account's JSON, hence the second
			// parse; each deck keeps its entities under list, each one's ID under value.
			var data = JObject.Parse((string)Client.StoredAccount()["ReadOnlyData"]["Decks"]["Value"]);
			return data["list"][deck]["Entities"]["list"].Select(s => (string)s["value"]).ToArray();
		}

		[Fact]
		public void U3_the_roster_shows_the_found_and_not_found_cards_sorted_by_cost_name_or_rarity_with_their_views_and_quick_stats()
		{
			Client.NewDevice();
			Client.StartIntoMetagame();
			OpenRoster();
			var roster = Roster();

			// The deck's cards (basic turret, machine gun, miner) are left out of the collection; the ship is hidden from it.
			Assert.Equal(new[] { "laser-turret-building" }, Section("Found"));
			Assert.Equal(new[] { "shield-building", "healing-building", "portal-building" }, Section("NotFound"));
			Assert.Empty(Section("Locked"));
			Assert.False(roster.transform.Find("Collection/Content/Selection/LockedDivider").gameObject.activeSelf);
			// Four of seven are found: the three deck cards plus the laser, with shield, healing
			// and portal still missing.
			Assert.Equal("Units found: 4/7", Text(roster.transform, "UnitsFound"));

			var laser = Card("laser-turret-building");
			Assert.Equal("Level 1", Text(laser, "Level"));
			Assert.Equal("4", Text(laser, "Energy/Cost"));
			Assert.Equal("2/2", Text(laser, "Count/Text"));
			Assert.False(laser.transform.Find("Locked").gameObject.activeSelf);
			var portal = Card("portal-building");
			Assert.True(portal.transform.Find("Locked").gameObject.activeSelf);
			Assert.False(portal.transform.Find("Count").gameObject.activeSelf);
			// Cards not found are tinted grey, while found ones stay white.
			Assert.Equal(Color.grey, portal.Card.color);
			Assert.Equal(Color.white, laser.Card.color);

			// The sort button cycles cost, name and rarity.
			var sort = roster.transform.Find("SortButton").GetComponent<Button>();
			Assert.Equal("Sort: Cost", Text(sort, "Label"));
			Client.Tap(sort);
			Assert.Equal("Sort: Name", Text(sort, "Label"));
			// By name the unfound cards run alphabetically; by rarity they return to the same
			// order as by cost.
			Assert.Equal(new[] { "healing-building", "portal-building", "shield-building" }, Section("NotFound"));
			Client.Tap(sort);
			Assert.Equal("Sort: Rarity", Text(sort, "Label"));
			Assert.Equal(new[] { "shield-building", "healing-building", "portal-building" }, Section("NotFound"));

			// A long press shows the card's quick stats until it is released.
			var tooltip = GameObject.Find("Canvas/Tooltip/Bubble/QuickStatsTooltip");
			var data = new PointerEventData(EventSystem.current) { position = laser.transform.position };
			// Every pointer-down handler on the card receives the press, and no release follows
			// until the Tap below, which makes it a long press.
			foreach (var h in laser.GetComponents<IPointerDownHandler>()) { h.OnPointerDown(data); }
			Assert.True(Client.RunUntil(() => tooltip.activeSelf, 60), "no quick stats on a long press");
			Assert.Equal("26", Text(tooltip.transform, "Stat1"));
			Assert.Equal("390", Text(tooltip.transform, "Stat2"));
			// The card's button is off while the quick stats show; the Tap releases the press and
			// the button is on again afterwards.
			Assert.False(laser.GetComponent<Button>().interactable);
			Client.Tap(laser);
			Assert.True(Client.RunUntil(() => !tooltip.activeSelf, 60), "the quick stats stayed after the release");
			Assert.True(laser.GetComponent<Button>().interactable);

			// Scrolled to its end, the collection's label names the cards still to be found.
			roster.transform.Find("Collection").GetComponent<ScrollRect>().horizontalNormalizedPosition = 1f;
			// One frame lets the collection's label follow the new scroll position.
			Engine.Frame();
			Assert.Equal("To be found", Text(roster.transform, "CollectionLabel"));
		}
	
		[Fact]
		public void U4_the_deck_toggles_choose_the_deck_and_drags_add_replace_move_and_swap_its_cards_until_the_stored_player_has_them()
		{
			Client.NewDevice();
			Client.StartIntoMetagame();
			OpenRoster();
			var player = Singletons.Get<MetagameSystem>().Player;
			var decks = Singletons.Get<PlayerEntityDecks>();

			Client.Tap(Roster().transform.Find("DeckSelector/Deck 2 Toggle").GetComponent<Toggle>());
			// The second toggle stores selected deck 1, so the index counts from zero.
			Assert.Equal(1, player.UserReadOnlyData.SelectedDeck.Value.Value);
			Assert.Equal(new[] { "basic-turret-building", "laser-turret-building", null, null }, Slots());
			// Ordering by ID keeps the check independent of the sort. Deck 2 holds basic turret
			// and laser, so machine gun and miner are the found cards left outside it.
			Assert.Equal(new[] { "machine-gun-turret-building", "miner-building" }, Section("Found").OrderBy(id => id));
			Client.Tap(Roster().transform.Find("DeckSelector/Deck 1 Toggle").GetComponent<Toggle>());
			Assert.Equal(0, player.UserReadOnlyData.SelectedDeck.Value.Value);
			Assert.Equal(new[] { "basic-turret-building", "machine-gun-turret-building", "miner-building", null }, Slots());

			// Each card lands on the slot it is dropped on, where the menu's rows place them.
			Drag(Card("laser-turret-building"), Slot(1));
			// The laser dropped on slot 1 replaces the machine gun, which returns to Found.
			Assert.Equal(new[] { "basic-turret-building", "laser-turret-building", "miner-building", null }, Slots());
			Assert.Equal(new[] { "machine-gun-turret-building" }, Section("Found"));
			Drag(Slot(0), Slot(3));
			// A slot dragged onto an empty slot moves its card and leaves its own slot empty.
			Assert.Equal(new[] { null, "laser-turret-building", "miner-building", "basic-turret-building" }, Slots());
			Drag(Slot(1), Slot(2));
			// Between two filled slots, the cards swap.
			Assert.Equal(new[] { null, "miner-building", "laser-turret-building", "basic-turret-building" }, Slots());
			Drag(Card("machine-gun-turret-building"), Slot(0));
			Assert.Equal(new[] { "machine-gun-turret-building", "miner-building", "laser-turret-building", "basic-turret-building" }, Slots());
			Assert.Empty(Section("Found"));
			// The client's deck already holds the laser before anything is stored.
			Assert.Contains("laser-turret-building", decks.ClientDeck.Keys);

			// A card not found yet is not taken by the deck: it goes back to the collection.
			Drag(Card("shield-building"), Slot(0));
			Assert.Equal("machine-gun-turret-building", Slots()[0]);

			// A sideways drag on a collection card scrolls the collection instead.
			var shield = Card("shield-building");
			var handler = shield.GetComponent<DragHandler>();
			var data = new PointerEventData(EventSystem.current) { position = shield.transform.position, pointerDrag = shield.gameObject };
			handler.OnPointerDown(data);
			// This time the first move goes 10 sideways, so the handler scrolls: a drag delta of
			// -100 moves the content's x by exactly -100, and the drag view stays hidden.
			data.position += new Vector2(10, 0);
			handler.OnBeginDrag(data);
			data.delta = new Vector2(-100, 0);
			handler.OnDrag(data);
			handler.OnEndDrag(data);
			Assert.Equal(-100, Roster().transform.Find("Collection/Content").GetComponent<RectTransform>().anchoredPosition.x);
			Assert.False(Roster().transform.Find("DragView").gameObject.activeSelf);

			// The whole sequence is compared, so all four slots must reach the stored deck 0 in
			// the same order.
			Assert.True(Client.RunUntil(() => StoredDeck(0).SequenceEqual(Slots()), 600), "the deck never reached the stored player");
			Assert.Equal(0, (int)JObject.Parse((string)Client.StoredAccount()["ReadOnlyData"]["SelectedDeck"]["Value"])["value"]);

			// A choice whose sending fails is sent again with the next.
			PlayFabBackend.Offline = true;
			Client.Tap(Roster().transform.Find("DeckSelector/Deck 2 Toggle").GetComponent<Toggle>());
			bool sent = false;
			// The test waits for the queue's callback while the backend is offline, then goes back
			// online and waits for the stored selected deck to read 1.
			Singletons.Get<MetagameSystem>().SendQueueASAP(() => sent = true);
			Assert.True(Client.RunUntil(() => sent, 600), "the choice was never sent");
			PlayFabBackend.Offline = false;
			Assert.True(Client.RunUntil(() => (int)JObject.Parse((string)Client.StoredAccount()["ReadOnlyData"]["SelectedDeck"]["Value"])["value"] == 1, 600),
				"the choice never reached the stored player");
		}
	
		/// <summary>
		/// Popup returns null when no upgrade window exists, and then reading its transform throws.
		/// </summary>
		static Transform Window() { return Popup("UpgradeWindow").transform; }

		static void OpenWindow(EntitySelectionEntry card)
		{
			Client.Tap(card.GetComponent<Button>());
			Assert.True(Client.RunUntil(() => Popup("UpgradeWindow") != null && Popup("UpgradeWindow").activeSelf, 60), "the upgrade window never opened");
			// Once the window is active, the texts are read only after one further frame.
			Engine.Frame();
		}

		[Fact]
		public void U5_the_upgrade_window_shows_the_card_and_its_upgrade_button_spends_gold_and_copies_for_a_level_until_the_stored_player_has_it()
		{
			Client.NewDevice();
			Client.StartIntoMetagame();
			OpenRoster();
			var player = Singletons.Get<MetagameSystem>().Player;
			var laser = player.UserInventory.list.Single(i => i.ItemId == "laser-turret-building");
			Assert.Equal("2/2", Text(Card("laser-turret-building"), "Count/Text"));

			OpenWindow(Card("laser-turret-building"));
			Assert.Equal("Laser Turret", Text(Window(), "Title"));
			Assert.Equal("Level 1", Text(Window(), "Level"));
			Assert.Equal("Rare", Text(Window(), "Rarity"));
			Assert.Equal("A long beam that pierces through.", Text(Window(), "Description"));
			// Each stat bar joins name, value and upgrade text with spaces; energy has no upgrade
			// gain, so its line ends in a space.
			Assert.Equal(new[] { "Damage 26 +3", "Health 390 +39", "Energy 4 " },
				Window().Find("Stats").Cast<Transform>().Select(bar => Text(bar, "Name") + " " + Text(bar, "Value") + " " + Text(bar, "Upgrade")));
			Assert.Equal("Upgrade time: 0h 1m 0s", Text(Window(), "WaitTime"));
			Assert.Equal("+4 XP", Text(Window(), "Xp/Text"));
			Assert.Equal("26 gold", Text(Window(), "Upgrade/Button/Cost"));

			Client.Tap(Window().Find("Upgrade/Button").GetComponent<Button>());
			Assert.True(Client.RunUntil(() => laser.CustomData.Level.Value == 2, 10), "the card was never upgraded");
			// Reaching 474 after paying 26 gold means the new player held 500, and the laser's
			// remaining uses drop from 2 to 1.
			Assert.Equal(474, player.SoftCurrency.Value);
			Assert.Equal(1, laser.RemainingUses.Value);
			Assert.Equal("Level 2", Text(Card("laser-turret-building"), "Level"));
			// The next level's cost, 65 gold, shows at once in the still-open window.
			Assert.Equal("65 gold", Text(Window(), "Upgrade/Button/Cost"));
			Assert.True(Client.RunUntil(() => Popup("UpgradeInfo") != null && Popup("UpgradeInfo").activeSelf, 10), "no upgrade info");
			Assert.Equal("Laser Turret upgraded!", Text(Popup("UpgradeInfo").transform, "Title"));

			Assert.True(Client.RunUntil(() => (string)Item(Client.StoredAccount(), "laser-turret-building")["CustomData"]["Level"] == "2", 600), "the upgrade never reached the stored player");
			Assert.Equal(1, (int)Item(Client.StoredAccount(), "laser-turret-building")["RemainingUses"]);
			// The stored SO currency must equal the client's gold after the upgrade.
			Assert.Equal(474, (int)Client.StoredAccount()["VirtualCurrency"]["SO"]);
		}

		[Fact]
		public void U5_short_of_copies_the_window_tells_how_many_are_missing_and_short_of_gold_it_offers_gems_for_it()
		{
			Client.NewDevice();
			Client.StartIntoMetagame();
			// The restart sets 20 gold in the stored SO currency: enough for the miner, but 6
			// short of the laser's 26.
			Client.RestartWith(account => account["VirtualCurrency"]["SO"] = 20);
			OpenRoster();
			var player = Singletons.Get<MetagameSystem>().Player;
			var laser = player.UserInventory.list.Single(i => i.ItemId == "laser-turret-building");

			// The miner's upgrade costs 20 gold, which the player has, and 2 copies, which they lack.
			OpenWindow(Slot(2));
			var upgrade = Window().Find("Upgrade/Button").GetComponent<Button>();
			Assert.False(upgrade.interactable);
			// Tapping the button while it is off changes nothing; the miner stays at level 1
			// below.
			Client.Tap(upgrade);
			// The NotEnoughCards button explains the lack of copies in a text tooltip.
			Client.Tap(Window().Find("Upgrade/NotEnoughCards").GetComponent<Button>());
			var tooltip = GameObject.Find("Canvas/Tooltip/Bubble/TextTooltip");
			Assert.True(Client.RunUntil(() => tooltip.activeSelf, 60), "no tooltip");
			Engine.Frame();
			Assert.Equal("You need 2 more cards", Text(tooltip.transform, "Text"));
			Assert.Equal(1, player.UserInventory.list.Single(i => i.ItemId == "miner-building").CustomData.Level.Value);
			Client.Tap(Window().Find("Close").GetComponent<Button>());
			Assert.True(Client.RunUntil(() => !Popup("UpgradeWindow").activeSelf, 60), "the upgrade window never closed");

			// The laser's costs 26 gold: the funds checker offers the 6 missing for a gem, then the upgrade goes on.
			OpenWindow(Card("laser-turret-building"));
			Client.Tap(Window().Find("Upgrade/Button").GetComponent<Button>());
			Assert.True(Client.RunUntil(() => Popup("InformationModal") != null && Popup("InformationModal").activeSelf, 60), "no gold modal");
			Engine.Frame();
			var modal = Popup("InformationModal");
			Assert.Equal("Not enough gold", Text(modal.transform, "Title"));
			Assert.Equal("1<sprite=0>", Text(modal.transform, "Button1/Label"));
			Assert.Equal(1, laser.CustomData.Level.Value);
			Client.Tap(modal.transform.Find("Button1").GetComponent<Button>());
			Assert.True(Client.RunUntil(() => laser.CustomData.Level.Value == 2, 10), "the card was never upgraded");
			// The 6 missing gold were bought for one gem, so gold ends at 20 + 6 - 26 = 0 and gems
			// at 49.
			Assert.Equal(new[] { 0, 49 }, new[] { player.SoftCurrency.Value, player.PremiumCurrency.Value });

			// Now short of both copies and gold, the funds checker refuses without asking and the window does not point at the copies.
			Assert.False(Window().Find("Upgrade/NotEnoughCards").gameObject.activeSelf);
			Assert.False(Window().Find("Upgrade/Button").GetComponent<Button>().interactable);
		}

		[Fact]
		public void U6_an_upgrade_sends_its_xp_to_the_top_bar_and_a_full_bar_shows_the_level_up_until_a_tap()
		{
			Client.NewDevice();
			Client.StartIntoMetagame();
			// Restarting with 18 XP fills the level 1 bar to 0.9, that is 18 of 20.
			Client.RestartWith(account => account["Statistics"]["XP"]["Value"] = 18);
			OpenRoster();
			var bar = Client.Find<Image>("MetagameCanvas/TopBar/XpBar");
			Assert.Equal(0.9f, bar.fillAmount, 3);

			OpenWindow(Card("laser-turret-building"));
			Client.Tap(Window().Find("Upgrade/Button").GetComponent<Button>());
			Assert.True(Client.RunUntil(() => Popup("UpgradeInfo") != null && Popup("UpgradeInfo").activeSelf, 10), "no upgrade info");
			Client.Tap(Popup("UpgradeInfo").transform.Find("Close").GetComponent<Button>());
			Client.Tap(Window().Find("Close").GetComponent<Button>());

			// Once the popups are gone, the XP (4 for the card, 10 for the ship that levels up with the player) flies to the bar.
			var levelUp = GameObject.Find("MetagameCanvas/LevelUp").transform.Find("Ui").gameObject;
			Assert.True(Client.RunUntil(() => GameObject.FindObjectsOfType<ExperienceNumericPopUp>().Any(n => n.GetComponent<TextMeshProUGUI>().text == "+4 XP"), 120), "no XP number");
			Assert.True(Client.RunUntil(() => bar.fillAmount == 1f, 120), "the XP bar never filled");
			Assert.True(Client.RunUntil(() => levelUp.activeSelf, 120), "no level-up");
			Assert.Equal("Level 2", Text(GameObject.Find("MetagameCanvas/TopBar").transform, "Level"));
			// At level 2 the ship's health reads 2,000, with a gain of 300.
			Assert.Equal("Ship health 2,000", Text(levelUp.transform, "Stats/Health"));
			Assert.Equal("+300", Text(levelUp.transform, "Stats/Gain"));

			// Past the level-up's animation a tap hides it; the bar shows the XP within the new level.
			Client.RunUntil(() => false, 60);
			// 18 + 4 + 10 = 32 XP; taking away level 1's 20 leaves 12 of level 2's 30.
			Assert.Equal("12/30", Text(GameObject.Find("MetagameCanvas/TopBar").transform, "Xp"));
			Client.Click();
			Assert.True(Client.RunUntil(() => !levelUp.activeSelf, 120), "the level-up stayed");
			Assert.True(Client.RunUntil(() => (int)Client.StoredAccount()["Statistics"]["Level"]["Value"] == 2, 600), "the level never reached the stored player");
			// The stored XP is the running total, 32, not the 12 within the level.
			Assert.Equal(32, (int)Client.StoredAccount()["Statistics"]["XP"]["Value"]);
		}
	}
}
