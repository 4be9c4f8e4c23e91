/*
 * Checks the home menu's crate flows and battle buttons against both the client's Player and the
 * stored account. The tests cover claiming the supply and planet crates, unlocking and opening
 * crate slots with their timers, gem prices and notifications, the tap-by-tap card reveal, and the
 * battle, training and push-permission prompts. State is set up by editing the stored read-only
 * data through RestartWith and ChangeData before the client starts again. After each opening,
 * AssertCratesOpened waits until the grants are both local and stored, and TapCardsOver and
 * TapThroughReveal click through the reveal until it closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.CrateReveal;
using Assets.Scripts.Metagame;
using Assets.Scripts.Metagame.Campaign.Selection;
using Assets.Scripts.Metagame.Lootboxes;
using Assets.Scripts.UI;
using HeliumMetagame.DataModels;
using HeliumMetagame.Util;
using NativePopUpPlugin;
using Newtonsoft.Json.Linq;
using PlayFab.Backend;
using RalneVia.SingletonSystem;
using Tests.Start;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Xunit;

namespace Tests.Screens
{
	public class HomeTests
	{
		static Singletons Singletons { get { return Singletons.ExternalMainInstance; } }

		static Player Player { get { return Singletons.Get<MetagameSystem>().Player; } }

		/// <summary>
		/// Found by path on each use, so a restart's new home menu is the one used.
		/// </summary>
		static Transform Menu { get { return GameObject.Find("MetagameCanvas/MenuParent/HomeMenu(Clone)").transform; } }

		static T At<T>(string path) where T : Component { return Menu.Find(path).GetComponent<T>(); }

		/// <summary>
		/// activeInHierarchy also counts a child of an inactive parent as hidden.
		/// </summary>
		static bool Shown(string path) { return Menu.Find(path).gameObject.activeInHierarchy; }

		static string Text(Transform t) { return t.GetComponent<TextMeshProUGUI>().text; }

		/// <summary>
		/// The ?. operator returns null instead of throwing when that popup is not open.
		/// </summary>
		static Transform Popup(string name) { return GameObject.Find("Canvas/Popups/Middle/" + name + "(Clone)")?.transform; }

		/// <summary>
		/// The dictionary indexer throws if the player has no balance in that currency code.
		/// </summary>
		static int Currency(string code) { return Player.UserVirtualCurrency.dict[code].Value; }

		static JObject Stored() { return Client.StoredAccount(); }

		static JToken StoredData(string key) { return JToken.Parse((string)Stored()["ReadOnlyData"][key]["Value"]); }


		static void RestartWith(string key, Action<JToken> change) { Client.RestartWith(account => ChangeData(account, key, change)); }

		/// <summary>
		/// A record's Value is a JSON string. It is parsed, changed in place through change and
		/// written back as compact JSON. The gem test calls this directly so it can combine the
		/// edit with other account changes in one restart.
		/// </summary>
		static void ChangeData(JToken account, string key, Action<JToken> change)
		{
			JToken record = account["ReadOnlyData"][key];
			JToken value = JToken.Parse((string)record["Value"]);
			change(value);
			record["Value"] = value.ToString(Newtonsoft.Json.Formatting.None);
		}

		/// <summary>
		/// Fills a slot with a crate of variant "1". The tests pass -1 for a crate that has not
		/// been started, or a time from TimeUtil.GetLocalUTCNow(). For example, now - 10 makes a
		/// slot whose unlock ended ten seconds ago (shown as Done), and now + 3600 leaves it an
		/// hour to go.
		/// </summary>
		static void FillSlot(JToken slots, int index, string crate, long unlockTime)
		{
			JToken slot = slots["Slots"]["list"][index];
			slot["CrateType"]["value"] = crate;
			slot["CrateVariant"]["value"] = "1";
			slot["UnlockTime"]["value"] = unlockTime;
		}

		/// <summary>
		/// The reveal's Display child; it is active exactly while the reveal is on screen.
		/// </summary>
		static GameObject RevealDisplay { get { return Client.Find<CrateRevealer>("MetagameCanvas/CrateReveal").transform.Find("Display").gameObject; } }

		/// <summary>The player taps the crate open and each card over, until the reveal fades out.</summary>
		static void TapThroughReveal()
		{
			GameObject display = RevealDisplay;
			Assert.True(Client.RunUntil(() =>
			{
				// The display is checked before each click, so no stray click lands on the menu
				// once the reveal has closed.
				if (!display.activeSelf) { return true; }
				Client.Click();
				return false;
			}, 1200), "the crate reveal never closed");
		}

		/// <summary>The crate opened: the opener's items were asked for, granted here and in the stored player, and no crate is left in either.</summary>
		static void AssertCratesOpened(int goldBefore)
		{
			// The gold must both rise above its earlier value and equal the stored balance, which
			// shows the backend recorded the grant too.
			Assert.True(Client.RunUntil(() => Currency("SO") > goldBefore && (int)Stored()["VirtualCurrency"]["SO"] == Currency("SO")), "the crate's gold never came");
			// Crate items have ids ending in "Crate"; none may remain, either here or in storage.
			Assert.DoesNotContain(Player.UserInventory.list, i => i.ItemId.EndsWith("Crate"));
			Assert.DoesNotContain(Stored()["Inventory"], i => ((string)i["ItemId"]).EndsWith("Crate"));
		}

		[Fact]
		public void U7_the_claimed_crate_is_opened_and_its_cards_revealed_tap_by_tap()
		{
			Client.NewDevice();
			Client.StartIntoMetagame();
			// Balances and per-item copies are captured before claiming, so the grant can be
			// computed afterwards.
			int gold = Currency("SO"), gems = Currency("PR");
			var copies = Player.UserInventory.list.ToDictionary(i => i.ItemId, i => i.RemainingUses.Value);

			Client.Tap(At<Button>("SupplyCrate/Button"));

			Assert.True(RevealDisplay.activeSelf);
			Assert.False(GameObject.Find("MetagameCanvas").transform.Find("TopBar").gameObject.activeSelf);
			AssertCratesOpened(gold);
			// Items whose copies changed are the granted cards. GetValueOrDefault gives 0 for
			// items that were not owned before, so new cards count as well.
			var granted = Player.UserInventory.list.Where(i => i.RemainingUses.Value != copies.GetValueOrDefault(i.ItemId)).ToList();
			Assert.NotEmpty(granted);
			foreach (var item in granted)
			{
				int stored = (int)Stored()["Inventory"].First(i => (string)i["ItemId"] == item.ItemId)["RemainingUses"];
				Assert.Equal(item.RemainingUses.Value, stored);
			}

			// A tap opens the crate: a card comes out for each currency and each card granted, the counter running down to none;
			// each further tap turns a card over.
			var cards = TapCardsOver(granted.Count + (Currency("PR") > gems ? 2 : 1));
			Assert.Equal("0", Text(RevealDisplay.transform.Find("RevealObjects/CardCounter/Count")));
			Assert.Contains("Gold", cards.Select(c => Text(c.Find("Visual/Front/Title"))));
			// The gold card shows the rise in SO: going from 500 to 560 would show "+60".
			Assert.Contains("+" + (Currency("SO") - gold), cards.Select(c => Text(c.Find("Visual/Front/Amount"))));

			TapThroughReveal();
			Assert.True(GameObject.Find("MetagameCanvas").transform.Find("TopBar").gameObject.activeSelf);
			// Once the reveal closes, no CrateCard is left under the display.
			Assert.Empty(RevealDisplay.GetComponentsInChildren<CrateCard>());
		}

		[Fact]
		public void U7_a_card_new_to_the_player_is_shown_as_new()
		{
			Client.NewDevice();
			Client.StartIntoMetagame();
			// Ten wins make the planet crate claimable, since its counter reads out of 10.
			RestartWith("PlanetCrateProgress", progress => progress["value"] = 10);
			var owned = Player.UserInventory.list.Select(i => i.ItemId).ToList();

			Client.Tap(At<Button>("PlanetCrate/Claim/Button"));

			// Gold, a common, a rare and an epic card, the healing station, which the player did not have; nor maybe the rare one.
			var cards = TapCardsOver(4);
			var localization = Singletons.Get<LocalizationManager>();
			// Maps each entity's display name to its ID, so card titles can be checked against the
			// owned ids; ToDictionary throws if two entities share a name.
			var names = Singletons.Get<EntityDB>().All.Values.Where(e => e.Localization != null)
				.ToDictionary(e => localization.GetLocalizedTextString(e.Localization.DisplayNameContent), e => e.ID);
			Assert.Contains("Healing Station", cards.Select(c => Text(c.Find("Visual/Front/Title"))));
			// The first card is gold and is skipped. Each later card's NewCard badge has scale
			// zero if the player already owned that entity and one if it is new.
			Assert.All(cards.Skip(1), c => Assert.Equal(owned.Contains(names[Text(c.Find("Visual/Front/Title"))]) ? Vector3.zero : Vector3.one,
				c.Find("Visual/Front/NewCard").localScale));
		}

		[Fact]
		public void U7_a_crate_left_in_the_inventory_is_opened_at_the_next_visit()
		{
			Client.NewDevice();
			Client.StartIntoMetagame();
			int gold = Currency("SO");
			// The crate is added straight into the stored inventory, so the next start finds it
			// there and reveals it on its own.
			Client.RestartWith(account => ((JArray)account["Inventory"]).Add(JObject.FromObject(new { ItemId = "GoldCrate", ItemInstanceId = "left-over", RemainingUses = 1,
				CustomData = new { Variant = "1" } })));

			Assert.True(RevealDisplay.activeSelf);
			AssertCratesOpened(gold);
			TapThroughReveal();
		}

		[Fact]
		public void U7_a_crate_bought_in_the_shop_is_revealed()
		{
			Client.NewDevice();
			Client.StartIntoMetagame();
			// 1000 PR is enough to buy the first crate.
			Client.RestartWith(account => account["VirtualCurrency"]["PR"] = 1000);
			int gold = Currency("SO");
			Client.Tap(GameObject.Find("MetagameCanvas/NavigationBar").GetComponentsInChildren<Button>()[0]);
			Transform crates = GameObject.Find("MetagameCanvas/MenuParent/ShopMenu(Clone)/Scroll/Content/Crates/Cards").transform;
			// The shop's crates load after it opens, so the test waits for all three.
			Assert.True(Client.RunUntil(() => crates.childCount == 3), "the shop's crates never showed");

			Client.Tap(crates.GetChild(0).GetComponent<Button>());
			Client.Tap(Popup("CratePurchaseModal").Find("Buy").GetComponent<Button>());

			// The smuggler's crate: 250 gold, and copies of a common, a rare and an epic card.
			Assert.True(RevealDisplay.activeSelf);
			AssertCratesOpened(gold);
			Assert.Equal(gold + 250, Currency("SO"));
			// The balance went from 1000 to 750, so the crate cost 250 PR.
			Assert.Equal(750, (int)Stored()["VirtualCurrency"]["PR"]);
			Assert.Equal(4, TapCardsOver(4).Length);
			TapThroughReveal();
		}

		/// <summary>The player taps the crate open until its cards are out, then each card over.</summary>
		static Transform[] TapCardsOver(int count)
		{
			GameObject display = RevealDisplay;
			// The test clicks each frame until exactly count cards exist, and then keeps clicking
			// until every card shows its front.
			Assert.True(Client.RunUntil(() => { Client.Click(); return display.GetComponentsInChildren<CrateCard>().Length == count; }, 300), "the cards never came out");
			Assert.True(Client.RunUntil(() => { Client.Click(); return display.GetComponentsInChildren<CrateCard>().All(c => c.transform.Find("Visual/Front").gameObject.activeSelf); }, 300),
				"the cards were never turned over");
			// The condition never holds, so this only lets the client run for the given limit
			// before the cards are read.
			Client.RunUntil(() => false, 60);
			// The cards are returned in hierarchy order; the tests treat the first one as the gold
			// card.
			return display.GetComponentsInChildren<CrateCard>().Select(c => c.transform).ToArray();
		}

		[Fact]
		public void U9_U16_the_supply_crate_is_claimed_when_ready_then_counts_down_and_says_it_is_not_ready()
		{
			Client.NewDevice();
			Client.StartIntoMetagame();
			Assert.True(Shown("SupplyCrate/Claim"));
			Assert.False(Shown("SupplyCrate/Timer"));

			Client.Tap(At<Button>("SupplyCrate/Button"));

			// The next claim is four hours away: 4 × 3600 = 14400 seconds, with 5 seconds of slack
			// for time already passed.
			long next = Player.UserReadOnlyData.NextSupplyCrateTimeSeconds.Value.Value;
			Assert.InRange(next - TimeUtil.GetTime(), 4 * 3600 - 5, 4 * 3600);
			// The backend runs the claim again on its own clock, which may have moved on by a second.
			Assert.True(Client.RunUntil(() => System.Math.Abs((long)StoredData("NextSupplyCrateTimeSeconds")["value"] - next) <= 5), "the claim never reached the stored player");
			Assert.True(Shown("SupplyCrate/Timer"));
			// Depending on when the text is read, it shows either "4h 0m 0s" or "3h 59m" with some
			// seconds.
			Assert.Matches(@"^(4h 0m 0s|3h 59m \d+s)$", Text(Menu.Find("SupplyCrate/Timer/Time")));
			// The scheduled notification's id is kept in PlayerPrefs under "SupplyCrateReady".
			string id = PlayerPrefs.GetString("SupplyCrateReady");
			Assert.Equal("Your free supply crate is ready!", NPBinding.NotificationService.Scheduled[id].AlertBody);

			// Before its time, a tap only says so.
			TapThroughReveal();
			Client.Tap(At<Button>("SupplyCrate/Button"));
			Assert.False(RevealDisplay.activeSelf);
			Assert.Equal("The supply crate isn't ready yet.", Client.Find<TextMeshProUGUI>("MetagameCanvas/Plate/Toast(Clone)").text);
			Assert.Equal(next, Player.UserReadOnlyData.NextSupplyCrateTimeSeconds.Value.Value);

			// At the next start the notifications are cleared and cancelled, and the crate's is scheduled again.
			Client.StartIntoMetagame();
			Assert.False(NPBinding.NotificationService.Scheduled.ContainsKey(id));
			Assert.True(NPBinding.NotificationService.Scheduled.ContainsKey(PlayerPrefs.GetString("SupplyCrateReady")));
		}

		[Fact]
		public void U9_the_planet_crate_is_claimed_once_the_planet_has_its_wins()
		{
			Client.NewDevice();
			Client.StartIntoMetagame();
			Assert.Equal("0/10 wins", Text(Menu.Find("PlanetCrate/Wins/Count")));
			Assert.False(Shown("PlanetCrate/Claim"));
			// With fewer than ten wins, the claim button is both hidden and not interactable.
			Assert.False(At<Button>("PlanetCrate/Claim/Button").interactable);

			// With 12 wins, the crate is claimable and the wins counter is hidden.
			RestartWith("PlanetCrateProgress", progress => progress["value"] = 12);
			Assert.True(Shown("PlanetCrate/Claim"));
			Assert.False(Shown("PlanetCrate/Wins"));
			int gold = Currency("SO");

			Client.Tap(At<Button>("PlanetCrate/Claim/Button"));

			// Claiming uses ten wins: 12 becomes 2, so the extra wins carry over.
			Assert.Equal(2, Player.UserReadOnlyData.PlanetCrateProgress.Value.Value);
			Assert.True(RevealDisplay.activeSelf);
			AssertCratesOpened(gold);
			Assert.Equal(2, (int)StoredData("PlanetCrateProgress")["value"]);
			Assert.Equal("2/10 wins", Text(Menu.Find("PlanetCrate/Wins/Count")));
			Assert.True(Shown("PlanetCrate/Wins"));
		}

		[Fact]
		public void U8_U16_a_crate_slot_unlocks_on_its_timer_and_opens_when_done()
		{
			Client.NewDevice();
			Client.StartIntoMetagame();
			Assert.Equal("Empty crate slot", Text(Menu.Find("CrateSlots/Slot1/Empty/Text")));
			// The fourth slot stays locked until level 3.
			Assert.Equal("Unlocks at level 3", Text(Menu.Find("CrateSlots/Slot4/Empty/Text")));
			RestartWith("CrateSlots", slots =>
			{
				// The first slot's crate has not been started; the second slot's unlock ended ten
				// seconds ago, so it shows Done.
				FillSlot(slots, 0, "SilverCrate", -1);
				FillSlot(slots, 1, "GoldCrate", TimeUtil.GetLocalUTCNow() - 10);
			});
			Assert.True(Shown("CrateSlots/Slot1/Filled/Idle"));
			Assert.Equal("1h", Text(Menu.Find("CrateSlots/Slot1/Filled/LockedIn")));
			Assert.True(Shown("CrateSlots/Slot2/Filled/Done"));

			// Start: the slot's modal offers to start the unlock, which then counts down and schedules its notification.
			Client.Tap(At<Button>("CrateSlots/Slot1/Filled/Idle/Start"));
			Transform modal = Popup("CrateUnlockModal");
			Assert.Equal("Silver Crate", Text(modal.Find("Title")));
			Assert.Equal("1h", Text(modal.Find("Confirm/Label")));
			Assert.Equal("Start unlocking", Text(modal.Find("Confirm/Extra/Text")));
			Assert.Equal("40-80 gold", Text(modal.Find("ContentsComplex/Gold")));
			Assert.Equal("<sprite=1> 4+ Common", Text(modal.Find("ContentsComplex/Common")));
			Assert.False(modal.Find("ContentsComplex/Epic").gameObject.activeSelf);
			Client.Tap(modal.Find("Confirm").GetComponent<Button>());

			// 3600 seconds remain, with 5 seconds of slack for time already passed.
			int unlock = Player.UserReadOnlyData.CrateSlots.Value.Slots.Get(0).UnlockTime.Value;
			Assert.InRange(unlock - TimeUtil.GetTime(), 3595, 3600);
			Assert.Equal(CrateSlotState.Running, At<CrateSlot>("CrateSlots/Slot1").State);
			Assert.True(Shown("CrateSlots/Slot1/Filled/Unlocking"));
			Assert.Matches(@"^(1h 0m 0s|0h 59m \d+s)$", Text(Menu.Find("CrateSlots/Slot1/Filled/Timer/Time")));
			// A Silver Crate with about an hour left costs 6 gems to open now.
			Assert.Equal("6", Text(Menu.Find("CrateSlots/Slot1/Filled/Unlocking/Gems/Cost")));
			// Each slot has its own PlayerPrefs key for its notification id, here
			// "CrateSlot1Ready".
			Assert.Equal("Your Silver Crate is ready to open!", NPBinding.NotificationService.Scheduled[PlayerPrefs.GetString("CrateSlot1Ready")].AlertBody);
			// The stored unlock time may differ by up to five seconds from the local one.
			Assert.True(Client.RunUntil(() => System.Math.Abs((int)StoredData("CrateSlots")["Slots"]["list"][0]["UnlockTime"]["value"] - unlock) <= 5), "the unlock never reached the stored player");

			// Open: the slot whose timer has ended gives its crate to the opener.
			int gold = Currency("SO");
			Client.Tap(At<Button>("CrateSlots/Slot2/Filled/Done/Open"));
			Assert.True(Shown("CrateSlots/Slot2/Empty"));
			Assert.True(RevealDisplay.activeSelf);
			AssertCratesOpened(gold);
			// Opening the slot clears its stored CrateType to null.
			Assert.Null((string)StoredData("CrateSlots")["Slots"]["list"][1]["CrateType"]["value"]);
			TapThroughReveal();
		}

		[Fact]
		public void U8_gems_open_a_running_slot_if_there_are_enough_and_a_second_start_first_finishes_the_running_one()
		{
			Client.NewDevice();
			Client.StartIntoMetagame();
			RestartWith("CrateSlots", slots =>
			{
				// The first slot is unlocking with an hour to go, and the second has not been
				// started.
				FillSlot(slots, 0, "SilverCrate", TimeUtil.GetLocalUTCNow() + 3600);
				FillSlot(slots, 1, "GoldCrate", -1);
			});
			int gems = Currency("PR"), gold = Currency("SO");

			// Another slot is unlocking: the modal says so and offers to finish it with gems first.
			Client.Tap(At<Button>("CrateSlots/Slot2/Filled/Idle/Start"));
			Transform modal = Popup("CrateUnlockModal");
			Assert.True(modal.Find("AnotherUnlock").gameObject.activeSelf);
			Assert.Equal("Open now for 6 gems", Text(modal.Find("Confirm/Label")));
			Client.Tap(modal.Find("Confirm").GetComponent<Button>());

			Assert.Equal(gems - 6, Currency("PR"));
			Assert.True(Shown("CrateSlots/Slot1/Empty"));
			Assert.Equal(CrateSlotState.Running, At<CrateSlot>("CrateSlots/Slot2").State);
			AssertCratesOpened(gold);
			Assert.Equal(Currency("PR"), (int)Stored()["VirtualCurrency"]["PR"]);
			TapThroughReveal();

			// Gems: the running slot opens at once for its price, and its notification is cancelled.
			string notification = PlayerPrefs.GetString("CrateSlot2Ready");
			Assert.True(NPBinding.NotificationService.Scheduled.ContainsKey(notification));
			gold = Currency("SO");
			gems = Currency("PR");
			// The Gems button shows the same popup object again, so the modal found earlier is
			// reused. Its price for the Gold Crate's running unlock is 24 gems.
			Client.Tap(At<Button>("CrateSlots/Slot2/Filled/Unlocking/Gems"));
			Assert.Equal("Open now for 24 gems", Text(modal.Find("Confirm/Label")));
			Client.Tap(modal.Find("Confirm").GetComponent<Button>());

			Assert.Equal(gems - 24, Currency("PR"));
			Assert.True(Shown("CrateSlots/Slot2/Empty"));
			// Paying to open the slot also cancels its notification.
			Assert.False(NPBinding.NotificationService.Scheduled.ContainsKey(notification));
			AssertCratesOpened(gold);
			Assert.Equal(Currency("PR"), (int)Stored()["VirtualCurrency"]["PR"]);
			TapThroughReveal();

			// Without the gems, the gem modal says so and the slot goes on unlocking.
			Client.RestartWith(account =>
			{
				account["VirtualCurrency"]["PR"] = 5;
				ChangeData(account, "CrateSlots", slots => FillSlot(slots, 0, "SilverCrate", TimeUtil.GetLocalUTCNow() + 3600));
			});
			Client.Tap(At<Button>("CrateSlots/Slot1/Filled/Unlocking/Gems"));
			Client.Tap(Popup("CrateUnlockModal").Find("Confirm").GetComponent<Button>());
			// Single asserts that exactly one information modal, saying there are not enough gems,
			// is open.
			Assert.Equal("Not enough gems", Text(GameObject.FindObjectsOfType<InformationModalUI>().Single().transform.Find("Title")));
			// Nothing was spent: the gems stay at 5, the slot keeps running and no reveal opens.
			Assert.Equal(5, Currency("PR"));
			Assert.Equal(CrateSlotState.Running, At<CrateSlot>("CrateSlots/Slot1").State);
			Assert.False(RevealDisplay.activeSelf);
		}

		[Fact]
		public void U14_a_tap_on_battle_starts_matchmaking_for_the_menus_mode()
		{
			Client.NewDevice();
			Client.StartIntoMetagame();
			// CampaignLevel 2 completes the two tutorials (the "0/2" counter), so Battle starts
			// matchmaking.
			RestartWith("CampaignLevel", level => level["value"] = 2);
			var battle = At<Button>("Battle");

			Client.Tap(battle);

			// Once matchmaking starts, Battle is no longer interactable.
			Assert.False(battle.interactable);
			Assert.Equal("Looking for an opponent", Client.Find<TextMeshProUGUI>("Canvas/LoadingScreen/Description").text);
		}

		[Fact]
		public void U14_U15_until_the_tutorials_are_done_their_progress_shows_and_the_battle_is_the_next_tutorial()
		{
			Client.NewDevice();
			Client.StartIntoMetagame();
			// A new account is at level 0: the tutorial progress reads 0/2 and Training is hidden.
			Assert.True(Shown("CampaignProgress/Tutorial"));
			Assert.Equal("0/2", Text(Menu.Find("CampaignProgress/Tutorial/Ratio")));
			Assert.False(Shown("Training"));

			Client.Tap(At<Button>("Battle"));

			Assert.Equal("Preparing your training", Client.Find<TextMeshProUGUI>("Canvas/LoadingScreen/Description").text);
			// While tutorials remain, Battle selects the Tutorial1 campaign.
			Assert.Equal("Tutorial1", Singletons.Get<CampaignData>().OnCampaignSelected.SavedValue.name);
		}

		[Fact]
		public void U15_training_asks_first_then_plays_the_last_tutorial()
		{
			Client.NewDevice();
			Client.StartIntoMetagame();
			// At level 3, the tutorial progress is hidden and Training is offered.
			RestartWith("CampaignLevel", level => level["value"] = 3);
			Assert.False(Shown("CampaignProgress/Tutorial"));
			var training = At<Button>("Training");

			Client.Tap(training);
			var modal = GameObject.FindObjectsOfType<InformationModalUI>().Single().transform;
			Assert.Equal("Training", Text(modal.Find("Title")));
			Assert.Equal("Not now", Text(modal.Find("Button2/Label")));
			// "Not now" selects no campaign and leaves Training interactable.
			Client.Tap(modal.Find("Button2").GetComponent<Button>());
			Assert.True(training.interactable);
			Assert.False(Singletons.Get<CampaignData>().OnCampaignSelected.Fired);

			// The same modal Transform is used again after it closes, so the test waits for the
			// close before tapping Training a second time.
			Assert.True(Client.RunUntil(() => !modal.gameObject.activeSelf), "the modal never closed");
			Client.Tap(training);
			Assert.Equal("Train", Text(modal.Find("Button1/Label")));
			Client.Tap(modal.Find("Button1").GetComponent<Button>());

			// "Train" selects the Training campaign and starts loading it.
			Assert.Equal("Training", Singletons.Get<CampaignData>().OnCampaignSelected.SavedValue.name);
			Assert.False(training.interactable);
			Assert.Equal("Preparing your training", Client.Find<TextMeshProUGUI>("Canvas/LoadingScreen/Description").text);
		}

		[Fact]
		public void U16_the_first_launch_asks_for_push_and_an_accepted_answer_registers_at_the_next_login()
		{
			Client.NewDevice();
			// The list of shown alerts lasts across tests, so only the count added by this start
			// is checked.
			int shown = NativeAlerts.Shown.Count;
			Client.StartIntoMetagame();
			NativeAlert alert = NativeAlerts.Shown.Last();
			Assert.Equal(shown + 1, NativeAlerts.Shown.Count);
			Assert.Equal("Get a notification when your crates are ready?", alert.Message);
			Assert.Equal(new[] { "Yes", "No thanks" }, alert.Buttons);

			// Answering yes registers the token at the next start, which shows no further alert.
			alert.Press(0);
			Client.StartIntoMetagame();

			Assert.Equal(shown + 1, NativeAlerts.Shown.Count);
			// The token is "fcm-" followed by the device's unique identifier.
			Assert.Equal("fcm-" + SystemInfo.deviceUniqueIdentifier, (string)Stored()["PushToken"]);

			// Declined, no token is registered.
			Client.NewDevice();
			Client.StartIntoMetagame();
			NativeAlerts.Shown.Last().Press(1);
			Client.StartIntoMetagame();
			Assert.Equal(JTokenType.Null, Stored()["PushToken"].Type);
		}
	}
}
