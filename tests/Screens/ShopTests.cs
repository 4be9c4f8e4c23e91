/*
 * Exercises the metagame shop through the test Client. Each test starts a new device, can rewrite
 * the stored account's gold and gems and restart, then opens the shop tab and taps cards in its
 * Gold, Crates, Gems and Deals sections. Purchases are checked three ways: in-memory funds and
 * inventory, the account the backend stores, and the labels shown. Popup waits for a popup that is
 * active and accepting raycasts, and Texts flattens its labels into one string, so modal checks
 * pin both content and order.
 */
using System.IO;
using System.Linq;
using Assets.Scripts.Metagame;
using Assets.Scripts.UI.Metagame.Menus;
using Assets.Scripts.UI.Popup;
using Newtonsoft.Json.Linq;
using PlayFab.Backend;
using RalneVia.SingletonSystem;
using Tests.Start;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Screens
{
	public class ShopTests
	{
		/// <summary>
		/// Shadows the type name so the tests write Singletons.Get against the main instance.
		/// </summary>
		static Singletons Singletons { get { return Singletons.ExternalMainInstance; } }

		/// <summary>
		/// Path prefix under which each section keeps its cards at Section/Cards; Card and OpenShop
		/// append to it.
		/// </summary>
		const string Shop = "MetagameCanvas/MenuParent/ShopMenu(Clone)/Scroll/Content/";


		static void OpenShop()
		{
			var buttons = GameObject.Find("MetagameCanvas/NavigationBar").GetComponentsInChildren<MenuButton>();
			Client.Tap(buttons[0].GetComponentInChildren<Button>());
			// Waits until the gem section holds three cards before any card is read.
			Assert.True(Client.RunUntil(() => GameObject.Find(Shop + "Gems/Cards").transform.childCount == 3), "the gem packs never showed");
		}

		static string Text(GameObject go, string path) { return go.transform.Find(path).GetComponent<TextMeshProUGUI>().text; }

		/// <summary>
		/// Currency keys as StartWithFunds writes them: SO holds gold and PR holds gems.
		/// </summary>
		static int Gold { get { return Singletons.Get<MetagameSystem>().Player.UserVirtualCurrency.dict["SO"].Value; } }
		static int Gems { get { return Singletons.Get<MetagameSystem>().Player.UserVirtualCurrency.dict["PR"].Value; } }

		static GameObject Card(string section, int index) { return GameObject.Find(Shop + section + "/Cards").transform.GetChild(index).gameObject; }

		static void TapCard(string section, int index) { Client.Tap(Card(section, index).GetComponent<Button>()); }

		static void TapButton(GameObject popup, string name) { Client.Tap(popup.transform.Find(name).GetComponent<Button>()); }

		/// <summary>The shown popup whose name starts so, once it is in place.</summary>
		static GameObject Popup(string name)
		{
			GameObject found = null;
			// Polls up to 120; the assignment inside the lambda keeps the match, and requiring
			// blocksRaycasts skips a popup that is shown but not yet taking input.
			Assert.True(Client.RunUntil(() => (found = GameObject.FindObjectsOfType<PopupRegistration>().Select(p => p.gameObject)
				.FirstOrDefault(p => p.name.StartsWith(name) && p.activeInHierarchy && p.GetComponent<CanvasGroup>().blocksRaycasts)) != null, 120), name + " never showed");
			return found;
		}

		/// <summary>
		/// Empty labels are dropped and the rest joined in hierarchy order, so one assertion fixes
		/// both the texts and their order.
		/// </summary>
		static string Texts(GameObject popup) { return string.Join(" | ", popup.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text).Where(t => t != "")); }

		/// <summary>Starts on a player whose stored account holds these funds.</summary>
		static void StartWithFunds(int gold, int gems)
		{
			Client.NewDevice();
			Client.StartIntoMetagame();
			// The first start creates the stored account; RestartWith then edits it and starts the
			// client again on the edited funds.
			Client.RestartWith(account =>
			{
				account["VirtualCurrency"]["SO"] = gold;
				account["VirtualCurrency"]["PR"] = gems;
			});
		}

		[Fact]
		public void U10_a_gold_pack_bought_with_gems_adds_its_gold_and_takes_the_gems()
		{
			Client.NewDevice();
			Client.StartIntoMetagame();
			OpenShop();
			Assert.Equal(new[] { "Pouch of gold", "50 gems", "500 gold" }, new[] { "Header", "Cost", "Amount" }.Select(t => Text(Card("Gold", 0), t)));
			Assert.Equal(new[] { "Smuggler's Crate", "250 gems", "70 cards" }, new[] { "Header", "Cost", "Amount" }.Select(t => Text(Card("Crates", 0), t)));
			// Funds before the purchase, so the checks hold whatever a new player starts with.
			int gold = Gold, gems = Gems;

			TapCard("Gold", 0);
			var modal = Popup("GoldPurchaseModal");
			Assert.Equal("50 <sprite=1> | 500 gold", Texts(modal));
			TapButton(modal, "Buy");

			Assert.True(Client.RunUntil(() => Gold == gold + 500), "the gold never came");
			Assert.Equal(gems - 50, Gems);
			// The stored account must match the in-memory player, not just the display.
			Assert.Equal(gold + 500, (int)Client.StoredAccount()["VirtualCurrency"]["SO"]);
			Assert.Equal(gems - 50, (int)Client.StoredAccount()["VirtualCurrency"]["PR"]);
			Assert.Equal("You got 500 gold!", GameObject.Find("MetagameCanvas/Plate").GetComponentInChildren<TextMeshProUGUI>().text);
			// N0 formats with group separators in the current culture.
			Assert.Equal((gold + 500).ToString("N0"), Client.Find<TextMeshProUGUI>("MetagameCanvas/TopBar/Gold").text);
		}

		[Fact]
		public void U10_a_daily_deal_bought_with_gold_grants_its_cards_and_is_marked_bought()
		{
			Client.NewDevice();
			Client.StartIntoMetagame();
			OpenShop();
			Assert.StartsWith("New deals in ", Text(GameObject.Find(Shop + "Deals"), "Countdown"));
			Assert.Equal(new[] { "Basic Turret", "100 gold", "x10" }, new[] { "Available/Header", "Available/Cost", "Available/Card/Quantity" }.Select(t => Text(Card("Deals", 0), t)));
			// Deals past the first three wait for the player's level.
			Assert.Equal("Unlocks at level 5", Text(Card("Deals", 3), "Locked/Level"));
			Assert.False(Card("Deals", 3).GetComponent<Button>().interactable);
			var player = Singletons.Get<MetagameSystem>().Player;
			// Single requires exactly one inventory entry for the basic turret; its RemainingUses
			// count is the copies held.
			int gold = Gold, copies = player.UserInventory.list.Single(e => e.ItemId == "basic-turret-building").RemainingUses.Value;

			TapCard("Deals", 0);
			var modal = Popup("DealModal");
			Assert.Equal(new[] { "Daily deal: Basic Turret", "10 <color=#CCCCCC>Common</color> cards", "100 gold" }, new[] { "Title", "Cards", "Buy/Label" }.Select(t => Text(modal, t)));
			TapButton(modal, "Buy");

			Assert.True(Client.RunUntil(() => Gold == gold - 100), "the gold was never spent");
			Assert.Equal(copies + 10, player.UserInventory.list.Single(e => e.ItemId == "basic-turret-building").RemainingUses.Value);
			Assert.Equal(gold - 100, (int)Client.StoredAccount()["VirtualCurrency"]["SO"]);
			Assert.Equal(copies + 10, (int)Client.StoredAccount()["Inventory"].Single(e => (string)e["ItemId"] == "basic-turret-building")["RemainingUses"]);
			// The first deal's availability flag is cleared once it is bought.
			Assert.False(player.UserReadOnlyData.DailyDealHistory.Value.Availability.list[0].value);
			Assert.True(Card("Deals", 0).transform.Find("Purchased").gameObject.activeSelf);
			Assert.False(Card("Deals", 0).GetComponent<Button>().interactable);
			// The modal is allowed up to 300 to leave.
			Assert.True(Client.RunUntil(() => !modal.activeInHierarchy, 300), "the deal modal stayed");
		}

		[Fact]
		public void U10_gem_packs_are_not_sold_for_real_money_a_crate_asks_first_and_too_few_gems_buy_nothing()
		{
			Client.NewDevice();
			Client.StartIntoMetagame();
			OpenShop();
			int gold = Gold, gems = Gems;
			// Unity IAP gives the gem packs their store prices.
			Assert.True(Client.RunUntil(() => Text(Card("Gems", 0), "Cost") == "$0.00", 10), "the store's price never showed");

			TapCard("Gems", 0);
			var modal = Popup("InformationModal");
			Assert.Equal("OK | Purchases unavailable | Purchases with real money are disabled in this version.", Texts(modal));
			// Button1 dismisses the information modal before the crate is tapped.
			TapButton(modal, "Button1");

			// A crate's confirmation lists what it holds; buying it goes on to the crate opener of the battle menu.
			TapCard("Crates", 0);
			modal = Popup("CratePurchaseModal");
			Assert.Equal("250 <sprite=1> | Buy: Smuggler's Crate | 70 cards | 250 gold | 60 common | 5 rare | 5 epic", Texts(modal));
			TapButton(modal, "Close");

			// The second gold pack costs more gems than a new player holds, so the purchase is
			// refused.
			TapCard("Gold", 1);
			TapButton(Popup("GoldPurchaseModal"), "Buy");
			Assert.Equal("Get gems | Not enough gems | Get more gems in the shop.", Texts(Popup("InformationModal")));
			// Neither currency moved, in memory or in the stored account.
			Assert.Equal(new[] { gold, gems }, new[] { Gold, Gems });
			Assert.Equal(gems, (int)Client.StoredAccount()["VirtualCurrency"]["PR"]);
		}

		[Fact]
		public void U11_gold_short_for_a_deal_is_bought_with_gems_at_the_conversion_rate()
		{
			// Fifty of each: the first deal costs 100 gold, so 50 are short.
			StartWithFunds(50, 50);
			OpenShop();
			TapCard("Deals", 0);
			TapButton(Popup("DealModal"), "Buy");

			// 50 gold missing, at 10 gold a gem.
			var modal = Popup("InformationModal");
			Assert.Equal("5<sprite=0> | Not enough gold | Buy the missing gold with gems?", Texts(modal));
			TapButton(modal, "Button1");

			// 50 held plus 50 bought gives 100 gold, and 5 gems spent leave 45; the in-memory
			// player shows this without a wait.
			Assert.Equal(new[] { 100, 45 }, new[] { Gold, Gems });
			// The stored account catches up later, so it is polled for up to 600.
			Assert.True(Client.RunUntil(() => (int)Client.StoredAccount()["VirtualCurrency"]["SO"] == 100, 600), "the conversion never reached the stored player");
			Assert.Equal(45, (int)Client.StoredAccount()["VirtualCurrency"]["PR"]);
		}

		[Fact]
		public void U11_too_few_gems_for_the_gold_send_the_player_to_the_shops_gem_packs()
		{
			// No gems, so the conversion offered next cannot be paid.
			StartWithFunds(50, 0);
			OpenShop();
			var scroll = GameObject.Find("MetagameCanvas/MenuParent/ShopMenu(Clone)/Scroll").GetComponent<ScrollRect>();
			TapCard("Deals", 0);
			TapButton(Popup("DealModal"), "Buy");
			// Accepting the conversion leads to a second information modal, looked up again below.
			TapButton(Popup("InformationModal"), "Button1");

			var modal = Popup("InformationModal");
			Assert.Equal("Get gems | Not enough gems | Get more gems in the shop.", Texts(modal));
			// This Button1 sends the player to the gem packs; funds stay unchanged and the shop
			// stays the current menu.
			TapButton(modal, "Button1");

			Assert.Equal(new[] { 50, 0 }, new[] { Gold, Gems });
			Assert.Equal("ShopMenu", Singletons.Get<MenuLoader>().CurrentMenu.Key.name);
			// The gem section starts three sections in: the scroll moves there.
			Assert.True(Client.RunUntil(() => scroll.horizontalNormalizedPosition > 0.9f, 120), "the shop never scrolled to the gems");
		}
	}
}
