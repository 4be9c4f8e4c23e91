/*
 * Drives the client's developer tools as a player or developer would: the developer menu's cheats
 * and options, the function-key shortcuts, option values read from resource files, and the
 * automatic-build start. Each test makes a new device and starts into the metagame, passing
 * --development to get a development build. RestartWith edits the backend's stored read-only data
 * and starts the client again on it. The tests then compare the in-memory Player with the stored
 * account, read back through Stored and StoredData, and use Client.RunUntil to wait for queued
 * changes to reach the backend.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.Battles.Maps;
using Assets.Scripts.Developer;
using Assets.Scripts.Metagame;
using Assets.Scripts.Metagame.DeveloperCheats;
using Assets.Scripts.PlayFab;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Metagame.Menus;
using Assets.Scripts.Utilities;
using HeliumMetagame.DataModels;
using Newtonsoft.Json.Linq;
using PlayFab;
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
	public class DevTests
	{
		/// <summary>
		/// Resolved on each use, so after a restart it is the new client's Player and not the one a
		/// test held before.
		/// </summary>
		static Player Player { get { return Singletons.ExternalMainInstance.Get<MetagameSystem>().Player; } }

		/// <summary>
		/// Looked up by name each time, so the canvas a restart creates is the one found.
		/// </summary>
		static Transform Canvas { get { return GameObject.Find("MetagameCanvas").transform; } }

		/// <summary>
		/// Transform.Find returns null when no child has that name; the release-build tests assert
		/// that null.
		/// </summary>
		static Transform Menu { get { return Canvas.Find("DeveloperMenu"); } }

		static Transform Menus { get { return Canvas.Find("MenuParent"); } }

		/// <summary>
		/// The index counts MenuButton components under the navigation bar in hierarchy order; the
		/// shop tests use index 0.
		/// </summary>
		static Button Tab(int index) { return Canvas.Find("NavigationBar").GetComponentsInChildren<MenuButton>()[index].GetComponentInChildren<Button>(); }

		static string LoadingText { get { return Client.Find<TextMeshProUGUI>("Canvas/LoadingScreen/Description").text; } }

		/// <summary>
		/// Index 0 is the first account in the stored accounts file; after a player reset, the new
		/// account is at index 1.
		/// </summary>
		static JObject Stored(int account = 0) { return Client.StoredAccount(account); }

		/// <summary>Changes the stored player's read-only data, as the backend keeps it, then starts the client again on it.</summary>
		static void RestartWith(Action<Func<string, JToken>> change, params string[] args)
		{
			Client.RestartWith(account =>
			{
				JToken data = account["ReadOnlyData"];
				var values = new Dictionary<string, JToken>();
				// Each key's Value is a JSON string inside the JSON. The getter parses a key once
				// into values and hands out that same token on later calls, so edits made through
				// it accumulate. For example, data("CampaignLevel")["value"] = 2 parses the stored
				// string and sets value to 2. The loop below then writes it back as compact JSON,
				// and keys that were never asked for are left untouched.
				change(key => values.TryGetValue(key, out var v) ? v : values[key] = JToken.Parse((string)data[key]["Value"]));
				foreach (var pair in values) { data[pair.Key]["Value"] = pair.Value.ToString(Newtonsoft.Json.Formatting.None); }
			}, args);
		}

		/// <summary>
		/// Parses the stored JSON string of the read-only key into a token that can be indexed.
		/// </summary>
		static JToken StoredData(string key) { return JToken.Parse((string)Stored()["ReadOnlyData"][key]["Value"]); }

		/// <summary>A key held for a frame, then let go.</summary>
		static void Press(KeyCode key)
		{
			// The key is down for one whole frame and up for the next, so the following Press of
			// the same key starts from a released key.
			Input.SetKey(key, true);
			Engine.Frame();
			Input.SetKey(key, false);
			Engine.Frame();
		}

		/// <summary>The player types in a field and leaves it.</summary>
		static void Type(Transform field, string text)
		{
			var input = field.GetComponent<TMP_InputField>();
			// Setting the text and then deactivating the field ends the edit as leaving it would;
			// D2 checks the applied values right after.
			input.text = text;
			input.DeactivateInputField();
		}

		/// <summary>Runs with a developer's own option values (Data/DeveloperOptions/Values), as a developer's project holds them.</summary>
		internal static void WithOptionValues(Action run, params (string name, bool value)[] values)
		{
			// The device gets its own Resources folder, which is added to Resources.Folders only
			// while run executes and removed even if run throws. Each option becomes
			// Values/<name>.json holding {"Value": true} or {"Value": false}; for example,
			// ("AutomaticBuild", true) writes AutomaticBuild.json with true.
			string folder = Path.Combine(Client.Device, "Resources");
			string dir = Path.Combine(folder, "Data", "DeveloperOptions", "Values");
			Directory.CreateDirectory(dir);
			foreach (var (name, value) in values)
			{
				File.WriteAllText(Path.Combine(dir, name + ".json"), "{\"Value\": " + (value ? "true" : "false") + "}");
			}
			Resources.Folders.Add(folder);
			try { run(); }
			finally { Resources.Folders.Remove(folder); }
		}

		/// <summary>Logs while the call and the frames after it run, until the condition holds on them.</summary>
		static List<string> Logs(Action call, Func<List<string>, bool> until)
		{
			var logs = new List<string>();
			// Keeps only the message text. The handler is hooked before call runs, so the call's
			// first messages are caught too.
			Application.LogCallback log = (message, stack, type) => logs.Add(message);
			Application.logMessageReceived += log;
			try
			{
				call();
				// The returned list also holds whatever was logged after the condition first held,
				// until RunUntil returned.
				Assert.True(Client.RunUntil(() => until(logs), 900), "the logs never showed the call's end");
			}
			finally { Application.logMessageReceived -= log; }
			return logs;
		}

		[Fact]
		public void D2_a_dev_account_sets_its_gold_a_statistic_and_its_campaign_from_the_developer_menu()
		{
			Client.NewDevice();
			Client.StartIntoMetagame();
			// IsDev in DevOptions makes this a dev account, and CampaignLevel 2 gives
			// ResetCampaign something to bring back to 0.
			RestartWith(data => { data("DevOptions")["IsDev"] = true; data("CampaignLevel")["value"] = 2; });
			Button opener = Canvas.Find("TopBar/Developer").GetComponent<Button>();
			Assert.True(opener.gameObject.activeInHierarchy);

			Client.Tap(opener);
			Assert.True(Menu.gameObject.activeSelf);
			Assert.True(Menu.Find("Cheats").gameObject.activeSelf);
			// A dev account in a non-development build has no Options child at all, not just a
			// hidden one.
			Assert.Null(Menu.Find("Options"));
			// A new account starts at 500, the SO balance that D2's other test also expects.
			Assert.Equal("500", Menu.Find("Cheats/Gold/Field").GetComponent<TMP_InputField>().text);
			Type(Menu.Find("Cheats/Gold/Field"), "1500");
			Type(Menu.Find("Cheats/SkillRating/Field"), "250");
			Client.Tap(Menu.Find("Cheats/ResetCampaign").GetComponent<Button>());

			Assert.Equal(1500, Player.SoftCurrency.Value);
			// The top bar formats gold with a thousands separator: 1500 shows as "1,500".
			Assert.Equal("1,500", Client.Find<TextMeshProUGUI>("MetagameCanvas/TopBar/Gold").text);
			Assert.Equal(250, Player.PlayerStatistics.list.Single(s => s.StatisticName == "Skill Rating").Value.Value);
			Assert.Equal(0, Player.UserReadOnlyData.CampaignLevel.Value.Value);
			// The local values change at once. The stored account is polled until the gold
			// arrives, and the statistic and campaign are then read from the same stored account.
			Assert.True(Client.RunUntil(() => (int)Stored()["VirtualCurrency"]["SO"] == 1500, 600), "the gold never reached the stored player");
			Assert.Equal(250, (int)Stored()["Statistics"]["Skill Rating"]["Value"]);
			Assert.Equal(0, (int)StoredData("CampaignLevel")["value"]);

			Client.Tap(Menu.Find("Close").GetComponent<Button>());
			Assert.False(Menu.gameObject.activeSelf);
		}

		[Fact]
		public void D2_a_normal_account_is_shown_no_dev_changes_and_a_dev_change_asked_for_is_refused_by_the_rules()
		{
			Client.NewDevice();
			Client.StartIntoMetagame();
			// With no IsDev flag and no --development, the developer button is inactive.
			Assert.False(Canvas.Find("TopBar/Developer").gameObject.activeSelf);

			// A development build opens the menu for every player; a normal account's is without the dev changes.
			RestartWith(data => data("CampaignLevel")["value"] = 2, "--development");
			Client.Tap(Canvas.Find("TopBar/Developer").GetComponent<Button>());
			Assert.False(Menu.Find("Cheats").gameObject.activeSelf);
			Assert.True(Menu.Find("Options").gameObject.activeSelf);

			// Asked for all the same, each change is refused here and by the server's rules.
			var gold = Menu.Find("Cheats/Gold/Field");
			// The cheat components are called directly because their panel is hidden;
			// gold.parent.parent is the Cheats panel, from Cheats/Gold/Field.
			gold.GetComponent<ModifyPlayerCurrency>().SetCurrency("9999");
			gold.parent.parent.Find("Wins/Field").GetComponent<ModifyPlayerStatistics>().SetStatistics("40");
			gold.parent.parent.Find("ResetCampaign").GetComponent<ResetCampaign>().DoReset();
			bool sent = false;
			// The callback sets the flag once the queue has been sent, so the backend has answered
			// every queued change before the checks below.
			Singletons.ExternalMainInstance.Get<MetagameSystem>().SendQueueASAP(() => sent = true);
			Assert.True(Client.RunUntil(() => sent, 600), "the changes were never sent");
			// Nothing changed: gold stays 500 both here and in storage, Wins stays 0 and the
			// campaign stays at 2.
			Assert.Equal(500, Player.SoftCurrency.Value);
			Assert.Equal(500, (int)Stored()["VirtualCurrency"]["SO"]);
			Assert.Equal(0, (int)Stored()["Statistics"]["Wins"]["Value"]);
			Assert.Equal(2, Player.UserReadOnlyData.CampaignLevel.Value.Value);
			Assert.Equal(2, (int)StoredData("CampaignLevel")["value"]);
		}

		[Fact]
		public void D5_in_a_development_build_the_shop_keys_clear_reload_and_print_the_gem_shop_and_a_test_notification_is_scheduled()
		{
			Client.NewDevice();
			Client.StartIntoMetagame("--development");
			// Only a development start schedules this notification; the release test below asserts
			// its absence.
			Assert.Contains(NPBinding.NotificationService.Scheduled.Values, n => n.AlertBody == "Test Local Notification");
			Client.Tap(Tab(0));
			Transform cards = Menus.Find("ShopMenu(Clone)/Scroll/Content/Gems/Cards");
			// The packs come from the store after the menu opens, so their count is awaited before
			// it is recorded.
			Assert.True(Client.RunUntil(() => cards.childCount > 0), "the gem shop never showed its packs");
			int packs = cards.childCount;

			Press(KeyCode.F6);
			// F6 empties the shop's cards within the press itself.
			Assert.Equal(0, cards.childCount);
			Press(KeyCode.F7);
			Assert.True(Client.RunUntil(() => cards.childCount == packs), "the gem shop's store was never shown again");
			// l is a List<string>, so Contains here looks for an entry that equals "In
			// PrintMetaData" exactly, not a substring.
			List<string> logs = Logs(() => Press(KeyCode.F8), l => l.Contains("In PrintMetaData"));
			// SkipWhile drops everything logged before that entry, so the "$0.00" price must come
			// from the print that F8 triggered.
			Assert.Contains("$0.00", logs.SkipWhile(m => m != "In PrintMetaData"));
		}

		[Fact]
		public void D5_in_a_release_build_the_test_keys_do_nothing_and_no_test_notification_is_scheduled()
		{
			Client.NewDevice();
			Client.StartIntoMetagame();
			Assert.DoesNotContain(NPBinding.NotificationService.Scheduled.Values, n => n.AlertBody == "Test Local Notification");
			Client.Tap(Tab(0));
			Transform cards = Menus.Find("ShopMenu(Clone)/Scroll/Content/Gems/Cards");
			Assert.True(Client.RunUntil(() => cards.childCount > 0), "the gem shop never showed its packs");

			Press(KeyCode.F6);
			Press(KeyCode.F2);
			// In a release build neither F6 nor F2 does anything: the cards stay and the developer
			// menu stays closed.
			Assert.NotEqual(0, cards.childCount);
			Assert.False(Menu.gameObject.activeSelf);
		}

		[Fact]
		public void D3_a_development_build_reads_a_developers_option_values_and_a_release_build_keeps_the_defaults()
		{
			Client.NewDevice();
			// Both starts run inside one WithOptionValues call, so the same option files are
			// present for the development start and the release start.
			WithOptionValues(() =>
			{
				Client.StartIntoMetagame("--development");
				Assert.Equal("HELIUM", PlayFabSettings.TitleId);
				Assert.True(Canvas.Find("TopBar/ProductionTitle").gameObject.activeSelf);
				Client.Tap(Menus.Find("HomeMenu(Clone)/Battle").GetComponent<Button>());
				// With ForceTutorials false, a new account's battle goes to matchmaking instead of
				// training.
				Assert.Equal("Looking for an opponent", LoadingText);

				// The second start, on the same device without --development, keeps the defaults,
				// so the same tap leads to training.
				Client.StartIntoMetagame();
				Assert.Null(Canvas.Find("TopBar/ProductionTitle"));
				Assert.Null(Canvas.Find("Developer"));
				Client.Tap(Menus.Find("HomeMenu(Clone)/Battle").GetComponent<Button>());
				Assert.Equal("Preparing your training", LoadingText);
			}, ("ForceTutorials", false), ("UseProdInDebug", true));
		}

		[Fact]
		public void D3_D5_the_developer_menu_opened_with_its_key_switches_the_tutorials_off_the_title_and_the_game_servers_address()
		{
			Client.NewDevice();
			Client.StartIntoMetagame("--development");
			// F2 toggles the menu, opening it here and closing it again below.
			Press(KeyCode.F2);
			Assert.True(Menu.gameObject.activeSelf);
			Transform options = Menu.Find("Options");

			Toggle forceTutorials = options.Find("ForceTutorials").GetComponent<Toggle>();
			// ForceTutorials starts on in a development build; tapping it off makes the later
			// battle go to matchmaking.
			Assert.True(forceTutorials.isOn);
			Client.Tap(forceTutorials);

			var radios = options.Find("Title").GetComponentsInChildren<DevButtonReference>();
			Assert.Equal(new[] { "Debug", "Prod" }, radios.Select(r => r.Text.text));
			// Black text marks the selected radio: Debug before the tap, Prod after it.
			Assert.Equal(Color.black, radios[0].Text.color);
			Client.Tap(radios[1].GetComponent<Button>());
			Assert.Equal("HELIUM", PlayFabSettings.TitleId);
			Assert.Equal(Color.black, radios[1].Text.color);
			Assert.NotEqual(Color.black, radios[0].Text.color);

			Type(options.Find("Ip/Field"), "127.0.0.1:7999");
			// Turning on Use stores the typed address in PlayerPrefs under IpField.IpKey.
			Client.Tap(options.Find("Ip/Use").GetComponent<Toggle>());
			Assert.Equal("127.0.0.1:7999", PlayerPrefs.GetString(IpField.IpKey));
			Press(KeyCode.F2);
			Assert.False(Menu.gameObject.activeSelf);

			Client.Tap(Menus.Find("HomeMenu(Clone)/Battle").GetComponent<Button>());
			Assert.Equal("Looking for an opponent", LoadingText);
			// Matchmaking runs asynchronously, so the test waits until a server has been recorded.
			// The recorded server is the typed address split into its IP and port 7999.
			Assert.True(Client.RunUntil(() => PlayFabMatchmaking.GetPreviousServer() != null, 600), "no game server was asked for");
			Assert.Equal("127.0.0.1", PlayFabMatchmaking.GetPreviousServer().IpAddress);
			Assert.Equal(7999, PlayFabMatchmaking.GetPreviousServer().Port);
		}

		[Fact]
		public void D3_the_ai_deck_and_the_map_picked_in_the_developer_menu_are_kept_for_the_next_battle()
		{
			Client.NewDevice();
			Client.StartIntoMetagame("--development");
			Client.Tap(Canvas.Find("TopBar/Developer").GetComponent<Button>());
			Transform options = Menu.Find("Options");

			// The AI decks arrive asynchronously; the three entries include "None".
			Assert.True(Client.RunUntil(() => options.Find("AiDecks/List").childCount == 3), "the AI decks never came");
			var decks = options.Find("AiDecks/List").GetComponentsInChildren<SelectableButton>();
			Assert.Equal(new[] { "None", "basic-turret-b, machine-gun-turret-b, miner-b", "laser-turret-b, shield-b, basic-turret-b, miner-b" },
				decks.Select(d => d.Text.text));
			Client.Tap(decks[2].Button);
			// The third entry (list index 2) gives SelectedAiDeck 1, because "None" at index 0 is
			// not a deck.
			Assert.Equal(1, AiSelect.SelectedAiDeck);
			// The selected entry turns green and the others stay white.
			Assert.Equal(Color.green, decks[2].GetComponent<Image>().color);
			Assert.Equal(Color.white, decks[0].GetComponent<Image>().color);

			var map = options.Find("Maps/List").GetComponentInChildren<MapSelectionEntry>();
			Assert.Equal("Map1", map.GetComponentInChildren<Text>().text);
			// No map is selected until one is tapped; after the tap, SelectedMapId is an object
			// whose name is "Map1".
			Assert.Null(MapSelection.SelectedMapId);
			Client.Tap(map.GetComponent<Button>());
			Assert.Equal("Map1", MapSelection.SelectedMapId.name);
			Assert.Equal(Color.green, map.GetComponent<Image>().color);
		}

		[Fact]
		public void D3_a_new_player_from_the_developer_menu_quits_and_the_next_start_logs_in_to_a_new_account()
		{
			Client.NewDevice();
			Client.StartIntoMetagame("--development");
			// The first account's id is kept so the account after the reset can be told apart from
			// it.
			string first = (string)Stored()["PlayFabId"];
			Client.Tap(Canvas.Find("TopBar/Developer").GetComponent<Button>());

			Client.Tap(Menu.Find("Options/ResetPlayer").GetComponent<Button>());
			// Resetting the player only requests a quit; the new account is made at the next
			// start.
			Assert.True(Engine.QuitRequested);

			Client.StartIntoMetagame("--development");
			// The next start adds a second account to the accounts file and logs in to it, at
			// index 1.
			Assert.Equal(2, JObject.Parse(File.ReadAllText(PlayFabBackend.AccountsPath))["Accounts"].Count());
			Assert.NotEqual(first, Player.AccountInfo.PlayFabId);
			Assert.Equal((string)Stored(1)["PlayFabId"], Player.AccountInfo.PlayFabId);
		}

		[Fact]
		public void D3_an_automatic_build_goes_into_a_battle_by_itself_and_a_release_build_does_not()
		{
			Client.NewDevice();
			WithOptionValues(() =>
			{
				Client.StartIntoMetagame();
				Engine.Frame();
				// A release build ignores AutomaticBuild: after a frame, Battle is still
				// interactable.
				Assert.True(Menus.Find("HomeMenu(Clone)/Battle").GetComponent<Button>().interactable);

				Client.StartIntoMetagame("--development");
				// A development build with AutomaticBuild joins a training battle by itself, and
				// Battle becomes non-interactable as it does after a tap.
				Assert.True(Client.RunUntil(() => LoadingText == "Preparing your training", 2), "the automatic build never joined a battle");
				Assert.False(Menus.Find("HomeMenu(Clone)/Battle").GetComponent<Button>().interactable);
			}, ("AutomaticBuild", true));
		}
	}
}
