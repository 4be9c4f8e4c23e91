using System.Linq;
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.CameraComponents;
using Assets.Scripts.Battles.CameraComponents.Flipping;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Bootstrapping;
using Assets.Scripts.Battles.Entities.Bootstrapping.Data;
using Assets.Scripts.Battles.Maps;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Players.PlayerInput;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Battles.Towers;
using Assets.Scripts.Metagame.Authentication;
using Assets.Scripts.Metagame.Campaign.Selection;
using Assets.Scripts.PlayFab;
using Assets.Scripts.Tutorial;
using Assets.Scripts.UI.Hotbar;
using Assets.Scripts.UI.Popup;
using GameAnalyticsSDK;
using Newtonsoft.Json.Linq;
using RalneVia.SingletonSystem;
using Tests.Network;
using Tests.Start;
using TMPro;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Xunit;

namespace Tests.Battle
{
	// The match from the player's battle button to the end screen, between this client and a battle server of this machine.
	public class BattleTests
	{
		static Singletons Singletons { get { return Singletons.ExternalMainInstance; } }

		static GameObject Hud(string path) { return GameObject.Find(Battle.Hud + path); }

		static string Text(string path) { return Hud(path).GetComponent<TMP_Text>().text; }

		/// <summary>
		/// References without an Entity are skipped. Both teams' entities are returned.
		/// </summary>
		static GameObject[] Entities(string id) { return Object.FindObjectsOfType<EntityReference>().Where(e => e.Entity != null && e.Entity.ID == id).Select(e => e.gameObject).ToArray(); }

		/// <summary>The player's own entities of this kind (the AI opponent builds its own beside them).</summary>
		static GameObject[] Mine(string id) { return Entities(id).Where(e => e.GetComponent<Team>().Mine).ToArray(); }

		static GameObject[] Ships { get { return Entities("ship-building"); } }

		/// <summary>The warnings shown in the world, where a card could not be placed.</summary>
		static string[] Warnings { get { return Object.FindObjectsOfType<TextMeshPro>().Where(t => t.transform.parent != null && t.transform.parent.name.StartsWith("WorldMessage")).Select(t => t.text).ToArray(); } }

		/// <summary>The gold shown on the bottom bar, as a whole number out of the maximum.</summary>
		static void AssertGoldShown()
		{
			// Shown as "whole/10", where 10 is MaxGold. Gold grows between frames, so the whole
			// part may be one off the float. For 5.6, a shown 4, 5 or 6 all pass.
			string[] shown = Text("BottomBar/Energy/Gold").Split('/');
			Assert.Equal("10", shown[1]);
			Assert.InRange(int.Parse(shown[0]), (int)Battle.Gold - 1, (int)Battle.Gold + 1);
		}

		/// <summary>The levels shown on a team's cards of the end screen.</summary>
		static string[] CardLevels(string team)
		{
			// Sorted as strings, so only the levels count and not the cards' order ("Level 1"
			// comes before "Level 2").
			return Hud("EndScreen/Panel/" + team).GetComponentsInChildren<TMP_Text>().Where(t => t.name == "Level").Select(t => t.text).OrderBy(l => l).ToArray();
		}

		/// <summary>
		/// Sorted by name, so the asserts do not depend on the hand's order.
		/// </summary>
		static string[] Hand { get { return Singletons.Get<HotbarManager>().EntryMap.Keys.Select(k => k.name).OrderBy(n => n).ToArray(); } }

		[Fact]
		public void B1_B2_B7_B28_B30_N10_a_training_match_opens_on_its_map_and_starts_once_both_ships_are_placed_reporting_its_analytics()
		{
			Client.NewDevice();
			GameAnalytics.Events.Clear();
			Analytics.customEvents.Clear();
			using (var server = new Server("Training"))
			{
				Client.StartIntoMetagame();
				// A left-handed player, who plays from the left of the screen, as chosen in the settings popup.
				Client.Tap(GameObject.Find("MetagameCanvas/TopBar/Settings").GetComponent<Button>());
				Assert.True(Client.RunUntil(() => Object.FindObjectsOfType<PopupRegistration>().Any(p => p.name.StartsWith("SettingsPopup"))));
				Client.Tap(Object.FindObjectsOfType<PopupRegistration>().First(p => p.name.StartsWith("SettingsPopup")).transform.Find("Handedness/Choice").GetComponent<Button>());
				server.Matchmaker();
				Client.Tap(GameObject.Find("MetagameCanvas/MenuParent/HomeMenu(Clone)/Battle").GetComponent<Button>());
				Assert.Equal("Preparing your training", Client.Find<TextMeshProUGUI>("Canvas/LoadingScreen/Description").text);
				Battle.Entered(server);

				// The client's root only, without the mode's server-side map choice; the map chosen by the server, the camera raised to it.
				Assert.True(GameObject.Find("ClientServerStartup/ClientRoot").activeSelf);
				Assert.False(GameObject.Find("ClientServerStartup/ServerRoot").activeSelf);
				Assert.Null(Object.FindObjectOfType<RandomMapSelector>());
				Assert.Equal("Map1(Clone)", Singletons.Get<MapData>().name);
				Assert.Equal(4f, Singletons.Get<CameraManager>().transform.position.y);
				// The player is team two, whose side (the map's right) the flip shows on the left.
				Assert.Equal(TeamID.TeamTwo, Singletons.Get<LocalPlayer>().GetComponent<Team>().TeamIdentifier);
				Assert.True(CameraFlipSetting.Flip);
				// Ship is at x = 15, on the map's right, yet the flip shows it left of the middle:
				// below 540 on the stub's default 1080-wide screen.
				Assert.True(Camera.main.WorldToScreenPoint(Battle.Ship).x < Screen.width / 2f);

				// The ship card alone, placed on the player's side; the AI's ship; then the countdown and the match.
				Assert.Equal(new[] { "ship-building" }, Hand);
				// No emotes in the training.
				Assert.False(Hud("BottomBar/ChatButton").activeSelf);
				Assert.True(Hud("ShipPlacement/PlaceShip").activeInHierarchy);
				Battle.Drag(Battle.Card("ship-building"), Battle.Ship);
				// OnShipsPlaced fires before the countdown, so OnMatchStart is still false right
				// after it.
				Assert.True(Server.RunUntil(() => Battle.Game.OnShipsPlaced.Fired, 15), server.Log);
				Assert.False(Battle.Game.OnMatchStart.Fired);
				Assert.True(Server.RunUntil(() => Battle.Game.OnMatchStart.Fired, 5));
				GameObject[] ships = Ships;
				Assert.Equal(2, ships.Length);
				GameObject mine = ships.Single(s => s.GetComponent<Team>().Mine);
				Assert.Equal(TeamID.TeamTwo, mine.GetComponent<Team>().TeamIdentifier);
				// The ship lands within 2 world units of where it was dropped, not exactly there.
				Assert.True(Vector2.Distance(Battle.Ship, mine.transform.position) < 2, mine.transform.position.ToString());
				Assert.Equal(Ownership.Theirs, ships.Single(s => s != mine).GetComponent<Team>().OnOwnershipSet.SavedValue);
				// The AI's ship, team one, is on the map's left, at negative x.
				Assert.True(ships.Single(s => s != mine).transform.position.x < 0);
				// The entrance ends after the match's start, with the bottom bar in and the ship placement's prompt gone.
				Assert.True(Server.RunUntil(() => Battle.Game.OnMatchEntranceEnd.Fired, 5));
				Assert.False(Hud("ShipPlacement/PlaceShip").activeInHierarchy);

				// N10: a release build's events reach the analytics stand-ins: the login's and the battle's on the client, the server's BI.
				string[] events = GameAnalytics.Events.Select(e => (string)e[1]).ToArray();
				Assert.Contains("Login:Success", events);
				Assert.Contains("Tutorial:BattleStart:Training", events);
				Assert.Contains(Analytics.customEvents, e => e.Key == "Tutorial:BattleStart:Training");
				Assert.True(server.Logs("Analytics: Towers Selected {session id: test-lobby, 1: basic-turret-building"), server.Log);
				Assert.Contains("Analytics: Tower Placed {session id: test-lobby, player: " + Singletons.Get<PlayerLogin>().PlayfabID + ", name: ship-building", server.Log);
			}
		}

		[Fact]
		public void B10_B23_B26_a_placed_card_is_carried_by_the_builder_robot_then_built_with_its_levels_stats_and_badge_and_one_still_building_can_be_cancelled()
		{
			Client.NewDevice();
			using (var server = new Server("Training"))
			{
				// The player's basic turret upgraded to level 2.
				Battle.Train(server, account => ((JObject)account["Inventory"].Single(i => (string)i["ItemId"] == "basic-turret-building"))["CustomData"]["Level"] = "2");
				Battle.Start(server);
				Assert.True(Server.RunUntil(() => Battle.Game.OnMatchEntranceEnd.Fired, 5));

				// Queued while the robot flies it from the ship, then placed on its node and built in the build time.
				Battle.Drag(Battle.Card("basic-turret-building"), new Vector2(9, 2));
				Assert.True(Server.RunUntil(() => Mine("basic-turret-building").Length == 1, 3), server.Log);
				GameObject turret = Mine("basic-turret-building")[0];
				BuildTimer timer = turret.GetComponent<BuildTimer>();
				// The layer tells the two phases apart: QueuedBuilding while the robot carries the
				// turret, Building once it is placed.
				Assert.Equal(LayerMask.NameToLayer("QueuedBuilding"), turret.layer);
				Assert.False(timer.FinishedPlacing);
				Assert.NotNull(GameObject.Find("BuilderRobot(Clone)"));
				Assert.True(Server.RunUntil(() => timer.FinishedPlacing, 3));
				Assert.Equal(LayerMask.NameToLayer("Building"), turret.layer);
				Assert.False(timer.FinishedBuilding);
				// Time.time is game time and moves one fixed step per frame whatever the wall
				// clock does. That lets the build time of about 3 s be checked to within half a
				// second either way.
				float placed = Time.time;
				Assert.True(Server.RunUntil(() => timer.OnBuiltClient.Fired, 5));
				Assert.InRange(Time.time - placed, 2.5f, 3.5f);
				// The stats synced to the client: the turret's at its level from the title data (health 330 at level 2), the player's and the game's.
				Assert.Equal(330f, turret.GetComponent<StatLoader>().GetValue(Resources.Load<Stat>("Data/Stats/Health")));
				Assert.Equal(10f, Singletons.Get<LocalPlayer>().GetComponent<StatLoader>().GetValue(Resources.Load<Stat>("Data/Stats/MaxGold")));
				Assert.Equal(180f, GameObject.Find("RoundTimer").GetComponent<StatLoader>().GetValue(Resources.Load<Stat>("Data/Stats/GameLength")));
				// B23: the turret's level on the badge of its health bar.
				Transform bar = turret.GetComponent<Bootstrapper>().TryGet(Resources.Load<BootstrapId>("Data/Battle/Bootstrap/HealthBar")).transform;
				// The badge may be filled after the build, so it is waited for. The message shows
				// what it held.
				Assert.True(Server.RunUntil(() => bar.Find("Level/Text").GetComponent<TMP_Text>().text == "2", 1), bar.Find("Level/Text").GetComponent<TMP_Text>().text);

				// The cancel button of a building still being built: the building salvaged, half its cost back (in whole gold).
				Assert.True(Server.RunUntil(() => Battle.Gold >= 3, 8));
				Battle.Drag(Battle.Card("miner-building"), new Vector2(13, 5));
				Assert.True(Server.RunUntil(() => Mine("miner-building").Length == 1, 3), server.Log);
				CancelButton cancel = null;
				Assert.True(Server.RunUntil(() => (cancel = Object.FindObjectOfType<CancelButton>()) != null, 3));
				float gold = Battle.Gold;
				Client.Tap(cancel);
				Assert.True(Server.RunUntil(() => Mine("miner-building").Length == 0, 3), server.Log);
				// The miner costs 3. Half is 1.5, which is 1 in whole gold. The upper bound of 1.5
				// leaves room for gold earned while the cancel goes through.
				Assert.InRange(Battle.Gold - gold, 1f, 1.5f);
			}
		}
	
		[Fact]
		public void B3_B4_B5_B6_M5_U13_a_match_won_on_stars_when_the_time_runs_out_ends_on_its_end_screen_rewards_the_stored_player_and_keeps_the_cards_placed()
		{
			Client.NewDevice();
			using (var server = new Server("Multiplayer", "--development"))
			{
				// A rated player named Ada, whose basic turret is at level 2, against an AI opponent, in a development build.
				Battle.AgainstAi(server, account =>
				{
					account["DisplayName"] = "Ada";
					// From 1200, the win's +16 gives the stored 1216 checked below.
					account["Statistics"]["Skill Rating"] = JObject.FromObject(new { Value = 1200, Version = 0 });
					((JObject)account["Inventory"].Single(i => (string)i["ItemId"] == "basic-turret-building"))["CustomData"]["Level"] = "2";
				}, "--development");
				Battle.Start(server);

				// B5: the player's side (team two, on the right) named with its flag and rated.
				Assert.Equal("<sprite name=\"US\"> Ada", Text("TopBar/TeamTwo/Name"));
				Assert.Equal("1200", Text("TopBar/TeamTwo/Rank"));
				// B6: the chat button's first emote opens in the bubble on the player's side only.
				Client.Tap(Hud("BottomBar/ChatButton").GetComponent<Button>());
				Client.Tap(Hud("ChatOptions/Option0").GetComponent<Button>());
				// Team one's bubble is the opponent's, since the player is team two.
				Transform theirs = Hud("TeamOneChat/Container").transform, mine = Hud("TeamTwoChat/Container").transform;
				Assert.True(Server.RunUntil(() => mine.localScale.x > 0.5f, 3), server.Log);
				// A scale of zero means the opponent's bubble never opened.
				Assert.Equal(Vector3.zero, theirs.localScale);

				// B3: a star for the player (the development build's cheat), then the time run out: the leader wins at the end of the round.
				Assert.Equal("2:5", Text("TopBar/Timer").Substring(0, 3));
				// U13: the player places a basic turret, which the match's card history keeps.
				Assert.True(Server.RunUntil(() => Battle.Game.OnMatchEntranceEnd.Fired, 5));
				Battle.Drag(Battle.Card("basic-turret-building"), new Vector2(9, 2));
				Assert.True(Server.RunUntil(() => Mine("basic-turret-building").Length == 1, 3), server.Log);
				// F10 gives the player a star and F11 runs the time out. Both work only because
				// server and client were started with --development.
				Battle.Press(KeyCode.F10);
				Assert.True(Server.RunUntil(() => Text("TopBar/Stars/TeamTwo") == "1", 5), server.Log);
				Battle.Press(KeyCode.F11);
				Assert.True(Server.RunUntil(() => Battle.Game.OnMatchEnd.Fired, 5), server.Log);
				Assert.Equal(TeamID.TeamTwo, Battle.Game.OnMatchEnd.SavedValue);
				Assert.Equal("0:00", Text("TopBar/Timer"));
				// N10: the server's BI of the game's end.
				Assert.True(server.Logs("Analytics: Game Over {session id: test-lobby, player: " + Singletons.Get<PlayerLogin>().PlayfabID), server.Log);

				// B4: the ending in slow motion with the outcome, then the end screen: the outcome on the player's panel, each deck's
				// cards but the ship, at their levels, the rating won and the crate.
				Assert.True(Server.RunUntil(() => Text("Outcome/Text") == "Victory!", 10), server.Log);
				// Slow motion is a timeScale below 1, which also shrinks each frame's
				// Time.deltaTime.
				Assert.True(Time.timeScale < 1);
				// C5: the ending's request turns the UI blocker on (the scene element, through the activator).
				Assert.True(Hud("UiBlocking/UiBlocker").activeSelf);
				Assert.True(Server.RunUntil(() => Hud("EndScreen/Panel").activeSelf, 10), server.Log);
				// The bottom bar gone with its chat button.
				float hotbarY = ((RectTransform)Hud("BottomBar/Hotbar").transform).anchoredPosition.y;
				// The bar has moved down past -100, and the chat button has moved with it to the
				// same height.
				Assert.True(hotbarY < -100, hotbarY.ToString());
				Assert.Equal(hotbarY, ((RectTransform)Hud("BottomBar/ChatButton").transform).anchoredPosition.y);
				Assert.Equal("Victory!", Text("EndScreen/Panel/Team2/Outcome"));
				// The score: the player's stars first.
				Assert.Equal("1 - 0", Text("EndScreen/Panel/Score"));
				// The player's three cards beside the ship, sorted as strings; the basic turret is
				// at level 2 from the account.
				Assert.Equal(new[] { "Level 1", "Level 1", "Level 2" }, CardLevels("Team2"));
				// Team one is the AI, on deck 1 by AgainstAi's default.
				Assert.Equal(4, CardLevels("Team1").Length);
				Assert.Equal("+16", Text("EndScreen/Panel/Rewards/RightRating/Text"));
				Assert.Equal("Silver Crate", Text("EndScreen/Panel/Rewards/Crate/Name"));

				// M5: the stored player rewarded by the CloudScript: the game, the win and the rating, the crate in its first slot.
				JObject stored = null;
				// The CloudScript's write can come after the end screen, so the stored account is
				// polled until the win is there.
				Assert.True(Server.RunUntil(() => (int)(stored = Client.StoredAccount())["Statistics"]["Wins"]["Value"] == 1, 5));
				// 1200 before the match, plus the +16 shown on the end screen.
				Assert.Equal(1216, (int)stored["Statistics"]["Skill Rating"]["Value"]);
				Assert.Equal(1, (int)stored["Statistics"]["Games Played"]["Value"]);
				// CrateSlots is JSON inside a string value, hence the second parse.
				Assert.Equal("SilverCrate", (string)JObject.Parse((string)stored["ReadOnlyData"]["CrateSlots"]["Value"])["Slots"]["list"][0]["CrateType"]["value"]);

				// The way back: the metagame's battle menu shows the crate won in its first slot.
				Client.Tap(Hud("EndScreen/Panel/Continue").GetComponent<Button>());
				// The client stopped: what the server spawned on it is gone before the Metagame scene is there.
				Assert.Null(GameObject.Find("MetagameCanvas"));
				Assert.Empty(Ships);
				GameObject slot = null;
				Assert.True(Client.RunUntil(() => (slot = GameObject.Find("MetagameCanvas/MenuParent/HomeMenu(Clone)/CrateSlots/Slot1")) != null));
				Assert.True(Client.RunUntil(() => slot.GetComponentsInChildren<TMP_Text>().Any(t => t.text == "Silver Crate")));

				// U13: the stored card history holds the match's placed cards but the ship, and the player's own profile shows the
				// most placed one as favourite.
				Assert.Equal("{\"matches\":[{\"age\":1,\"entries\":[{\"name\":\"basic-turret-building\",\"count\":1}]}]}",
					(string)Client.StoredAccount()["UserData"]["CardHistory"]["Value"]);
				Tests.Screens.SocialTests.OpenLeaderboard();
				Client.Tap(GameObject.Find("MetagameCanvas/MenuParent/SocialMenu(Clone)/Profile").GetComponent<Button>());
				Assert.True(Client.RunUntil(Tests.Screens.SocialTests.ProfileShown, 10), "the player's profile was not shown");
				Assert.Equal("Basic Turret", Tests.Screens.SocialTests.ProfileText("FavoriteCardName"));
			}
		}

		[Fact]
		public void B8_B9_B17_the_hand_dealt_after_the_ship_its_cards_placed_for_their_gold_and_refused_off_the_grid_without_gold_or_out_of_the_hand()
		{
			Client.NewDevice();
			using (var server = new Server("Multiplayer"))
			{
				// A player done with the tutorials, against an AI opponent. B8, B17: the ship's card alone first; the starting gold, shown out of the maximum.
				Battle.AgainstAi(server, account => { });
				Assert.Equal(new[] { "ship-building" }, Hand);
				// The starting gold is 5 out of a maximum of 10.
				Assert.Equal(5f, Battle.Gold);
				AssertGoldShown();
				Battle.Start(server);

				// B9: a card the server's hand does not hold (the ship, once placed) is refused.
				Singletons.Get<LocalUser>().GetComponent<UserHotbarInput>().CallCmdSpawnEntity("ship-building", new Vector2(9, 2));
				Assert.True(Server.RunUntil(() => server.Log.Contains("Player tried to spawn an entity that wasn't in their hand!"), 5), server.Log);
				// Still the two ships from the start, so nothing was spawned.
				Assert.Equal(2, Ships.Length);

				// B8: the deck's cards dealt at the entrance's end, each with its cost; B17: gold earned from the match's start.
				Assert.True(Server.RunUntil(() => Battle.Game.OnMatchEntranceEnd.Fired, 5));
				Assert.True(Server.RunUntil(() => Hand.Length == 3, 2));
				Assert.Equal(new[] { "basic-turret-building", "machine-gun-turret-building", "miner-building" }, Hand);
				// Every card costs 3, so 5 starting gold affords one card at the match's start.
				Assert.All(Singletons.Get<HotbarManager>().EntryMap.Values, card => Assert.Equal("3", card.transform.Find("Cost/CostText").GetComponent<TMP_Text>().text));
				float gold = Battle.Gold;
				Battle.Frames(60);
				// 60 frames are one second of game time while targetFrameRate is left unset.
				Assert.InRange(Battle.Gold - gold, 0.3f, 0.8f);

				// B9: the opponent's side has no node for the player: a warning where it was dropped, nothing built, no gold spent.
				gold = Battle.Gold;
				// x = -9 is the opponent's half; the player's ship is at x = 15.
				Battle.Drag(Battle.Card("basic-turret-building"), new Vector2(-9, 2));
				Assert.Contains("Place it on a wrench", Warnings);
				Assert.Empty(Mine("basic-turret-building"));
				// Not equal, because gold keeps growing while the drag runs.
				Assert.True(Battle.Gold >= gold);

				// B9, B17: placed on the player's side, for its cost (shown over it).
				gold = Battle.Gold;
				Battle.Drag(Battle.Card("basic-turret-building"), new Vector2(9, 2));
				Assert.True(Server.RunUntil(() => Mine("basic-turret-building").Length == 1, 3), server.Log);
				Assert.True(Battle.Gold < gold);
				// "-3" is the basic turret's cost, shown over it.
				Assert.True(Server.RunUntil(() => Object.FindObjectsOfType<TextMeshPro>().Any(t => t.transform.parent.name == "CostPopUp(Clone)" && t.text == "-3"), 1));
				AssertGoldShown();

				// A second building leaves less gold than a card costs: every card is shown unaffordable and none can be picked up; the
				// server refuses one sent all the same, with its warning.
				Battle.Drag(Battle.Card("machine-gun-turret-building"), new Vector2(12, 2));
				Assert.True(Server.RunUntil(() => Mine("machine-gun-turret-building").Length == 1, 3), server.Log);
				// Two buildings at 3 each leave less than the 3 a card costs.
				Assert.True(Battle.Gold < 3);
				// With raycastTarget off, a card's hit box no longer takes the press.
				Assert.All(Singletons.Get<HotbarManager>().EntryMap.Values, card => Assert.False(card.GetComponentInChildren<HotbarEntryHitbox>().GetComponent<Graphic>().raycastTarget));
				UserInputState input = Singletons.Get<LocalUser>().GetComponent<UserInputState>();
				Battle.Hold(Battle.Card("miner-building"), new Vector2(5, 2));
				// Idle means the press on the card started no drag.
				Assert.Equal(Assets.Scripts.Battles.Players.PlayerInput.State.Idle, input.State);
				Battle.Release();
				// As in B9, the command goes straight to the server, which answers with the world
				// warning.
				input.GetComponent<UserHotbarInput>().CallCmdSpawnEntity("miner-building", new Vector2(5, 2));
				Assert.True(Server.RunUntil(() => Warnings.Contains("Not enough gold"), 3), server.Log);
				Assert.Empty(Mine("miner-building"));
			}
		}

		[Fact]
		public void B3_B4_M5_U15_D8_a_training_level_tied_at_the_time_goes_to_overtime_where_the_next_star_wins_it_its_crate_and_stored_progress_then_the_metagame_tutorial()
		{
			Client.NewDevice();
			using (var server = new Server("Training", "--development"))
			{
				// A new player's first tutorial level, in a development build.
				Battle.Train(server, "--development");
				Battle.Start(server);
				Assert.True(Server.RunUntil(() => Battle.Game.OnMatchEntranceEnd.Fired, 5));

				// B3: the time run out with no star on either side: overtime, announced, on its own clock.
				Battle.Press(KeyCode.F11);
				Assert.True(Server.RunUntil(() => Text("TopBar/TimerHeader") == "Overtime", 3), server.Log);
				Assert.Equal("Overtime! The next star wins.", Text("MessagePopUp/Message"));
				// Overtime's clock starts at 1:00, so right after it reads 1:00 or 0:5x.
				Assert.Matches(@"^(1:00|0:5\d)$", Text("TopBar/Timer"));
				Assert.False(Battle.Game.OnMatchEnd.Fired);
				// The next star wins.
				Battle.Press(KeyCode.F10);
				Assert.True(Server.RunUntil(() => Battle.Game.OnMatchEnd.Fired, 5), server.Log);
				Assert.Equal(TeamID.TeamTwo, Battle.Game.OnMatchEnd.SavedValue);

				// B4: a training's end screen, without the decks' cards or ratings; M5: the level's crate.
				Assert.True(Server.RunUntil(() => Hud("EndScreen/Panel").activeSelf, 15), server.Log);
				Assert.Equal("Victory!", Text("EndScreen/Panel/Team2/Outcome"));
				Assert.Equal("1 - 0", Text("EndScreen/Panel/Score"));
				Assert.Empty(CardLevels("Team1").Concat(CardLevels("Team2")));
				Assert.False(Hud("EndScreen/Panel/Rewards/RightRating").activeSelf);
				Assert.Equal("Silver Crate", Text("EndScreen/Panel/Rewards/Crate/Name"));

				// M5, U15: back in the metagame, the stored player has the win and the crate in its first slot, and the next level is the one to play.
				Client.Tap(Hud("EndScreen/Panel/Continue").GetComponent<Button>());
				Transform home = null;
				Assert.True(Client.RunUntil(() => (home = GameObject.Find("MetagameCanvas/MenuParent/HomeMenu(Clone)")?.transform) != null));
				// CampaignLevel, checked below, is the value AgainstAi sets to 2 to skip the
				// tutorials. Here it is 1, after the first training's win.
				JObject stored = Client.StoredAccount();
				Assert.Equal(1, (int)stored["Statistics"]["Wins"]["Value"]);
				Assert.Equal("SilverCrate", (string)JObject.Parse((string)stored["ReadOnlyData"]["CrateSlots"]["Value"])["Slots"]["list"][0]["CrateType"]["value"]);
				// "1/2" means the first of the two tutorial levels is done.
				Assert.True(Client.RunUntil(() => home.Find("CampaignProgress/Tutorial/Ratio").GetComponent<TMP_Text>().text == "1/2"));
				Assert.True(Client.RunUntil(() => home.Find("CrateSlots/Slot1").GetComponentsInChildren<TMP_Text>().Any(t => t.text == "Silver Crate")));
				// U15: the server stored the won training's campaign level.
				Assert.Equal(1, (int)JObject.Parse((string)stored["ReadOnlyData"]["CampaignLevel"]["Value"])["value"]);

				// D8: the metagame tutorial follows, to its end.
				Tests.Screens.TutorialTests.AfterTheFirstTraining();
			}
		}

		[Fact]
		public void B31_U15_the_campaign_server_plays_the_level_chosen_in_the_developers_list_on_its_map_against_its_ai_and_a_draw_keeps_the_campaign_level()
		{
			Client.NewDevice();
			using (var server = new Server("Campaign", "--development"))
			{
				// A new player picks the second campaign level in the developer's campaign list and plays it from the list's button, in
				// the campaign mode.
				Client.StartIntoMetagame("--development");
				server.Matchmaker();
				Client.Tap(GameObject.Find("MetagameCanvas/TopBar/Developer").GetComponent<Button>());
				Transform campaign = GameObject.Find("MetagameCanvas/DeveloperMenu/Options/Campaign").transform;
				// The list's labels in order, so index 1 below is level "2".
				Assert.Equal(new[] { "1", "2", "Training" }, campaign.Find("List").GetComponentsInChildren<Text>().Select(t => t.text));
				Client.Tap(campaign.Find("List").GetChild(1).GetComponent<Button>());
				// Index 1 of the collection is the same second level that the list's second button
				// picks.
				TutorialId level = Resources.Load<TutorialCollection>("Data/Tutorial/Campaign/Tutorials").Tutorials[1];
				Assert.Equal(level, Singletons.Get<CampaignData>().Campaign);
				Client.Tap(campaign.Find("Play").GetComponent<Button>());
				Battle.Entered(server);

				// The server took the client's level (message 51), spawned its map, which the client shows, and plays it against the AI.
				Assert.True(server.Logs("Selected campaign " + level), server.Log);
				Assert.Equal("Map1", Singletons.Get<MapSelector>().OnMapSpawned.SavedValue.name.Replace("(Clone)", ""));
				Assert.True(server.Logs("AI opponent with"), server.Log);

				// U15: the time run out twice with no star (the development build's cheats, the countdown skipped): a draw, which leaves the
				// stored campaign level as it was.
				Battle.Press(KeyCode.F5);
				Battle.Start(server);
				// Two timeouts: the first ties into overtime, the second ends overtime with no
				// star.
				Battle.Press(KeyCode.F11);
				Assert.True(Server.RunUntil(() => Text("TopBar/TimerHeader") == "Overtime", 3), server.Log);
				Battle.Press(KeyCode.F11);
				Assert.True(Server.RunUntil(() => Battle.Game.OnMatchEnd.Fired, 5), server.Log);
				// TeamID.None is a draw.
				Assert.Equal(TeamID.None, Battle.Game.OnMatchEnd.SavedValue);
				// A new player's level is 0, and the draw leaves it there.
				Assert.Equal(0, (int)JObject.Parse((string)Client.StoredAccount()["ReadOnlyData"]["CampaignLevel"]["Value"])["value"]);
			}
		}
}
}
