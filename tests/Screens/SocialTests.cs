using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Assets.Scripts.Battles;
using Assets.Scripts.Metagame.Authentication;
using Assets.Scripts.Metagame.Leaderboards;
using Assets.Scripts.UI.Metagame.Menus;
using Assets.Scripts.UI.Metagame.PlayerProfile;
using HeliumMetagame;
using HeliumMetagame.Actions;
using HeliumMetagame.Util;
using PlayFab;
using PlayFab.Backend;
using PlayFab.ClientModels;
using RalneVia.SingletonSystem;
using Tests.Start;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Screens
{
	public class SocialTests
	{
		static Singletons Singletons { get { return Singletons.ExternalMainInstance; } }

		static string Text(Component root, string child) { return root.transform.Find(child).GetComponent<TextMeshProUGUI>().text; }

		/// <summary>Calls to the PlayFab stand-in answered at once, without a frame of the client running meanwhile (another device's session).</summary>
		static void Backend(Action calls)
		{
			var context = SynchronizationContext.Current;
			// With no context, continuations run inline instead of being posted to the client's
			// frame loop, so nothing of the client runs between the calls.
			SynchronizationContext.SetSynchronizationContext(null);
			try { calls(); }
			finally { SynchronizationContext.SetSynchronizationContext(context); }
		}

		static void Fail(PlayFabError error) { Assert.Fail(error.ErrorMessage); }

		/// <summary>A device logs in (a new account on first use) and its matches, won (true) or drawn (false), each moving its rating by the
		/// given points, are recorded by the rules as CloudScript applyActions does.</summary>
		static void Play(string device, string name, int rating, params bool[] won)
		{
			// A login switches the shared session, so every call after it acts for this device
			// until the next login.
			PlayFabClientAPI.LoginWithAndroidDeviceID(new LoginWithAndroidDeviceIDRequest { AndroidDeviceId = device, CreateAccount = true }, null, Fail);
			// A null name leaves the display name unset, and the leaderboard then shows "Unnamed
			// player".
			if (name != null)
			{
				PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest { DisplayName = name }, null, Fail);
			}
			var matches = won.Select(w => (MetagameAction)new MatchRewardAction(w, false, 3, TimeUtil.GetTime(), rating, -rating, rating));
			PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest { FunctionName = "applyActions", FunctionParameter = new ActionQueue(1, matches.ToArray()) },
				result => Assert.DoesNotContain(result.Logs, l => l.Level == "Error"), Fail);
		}

		/// <summary>The cards a player placed in a match, kept in their public user data as the battle's card popularity tracker keeps them.</summary>
		static void CardHistory(string json)
		{
			// Public permission lets other players' profile fetches read this data.
			PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest { Data = new Dictionary<string, string> { { "CardHistory", json } }, Permission = UserDataPermission.Public }, null, Fail);
		}

		internal static Leaderboard OpenLeaderboard()
		{
			var buttons = GameObject.Find("MetagameCanvas/NavigationBar").GetComponentsInChildren<MenuButton>();
			Client.Tap(buttons[3].GetComponentInChildren<Button>());
			Assert.Equal("SocialMenu", Singletons.Get<MenuLoader>().CurrentMenu.Key.name);
			return GameObject.Find("MetagameCanvas/MenuParent/SocialMenu(Clone)/Leaderboard").GetComponent<Leaderboard>();
		}

		static LeaderboardEntry[] Rows(Leaderboard board) { return board.GetComponentsInChildren<LeaderboardEntry>(); }

		static void TapTab(Leaderboard board, int index) { Client.Tap(board.transform.Find("Tabs").GetChild(index).GetComponentInChildren<Button>()); }

		/// <summary>
		/// The highlight is detected only by the row's sprite name.
		/// </summary>
		static bool Self(LeaderboardEntry row) { return row.GetComponent<Image>().sprite.name == "LeaderboardRowSelf"; }

		[Fact]
		public void U12_the_leaderboard_ranks_players_per_tab_highlights_or_appends_the_player_and_keeps_its_rows_until_the_return_to_the_metagame()
		{
			Client.NewDevice();
			Client.StartIntoMetagame();
			Client.RunUntil(() => false, 3); // the menus are made and the leaderboard fetched
			// Ten other players win a match (Ada with the best rating), then the player draws one.
			Backend(() =>
			{
				// Ada is rated 30 and the other nine 10. The player draws at 25, so on rating the
				// player ranks second, and on wins the player ranks eleventh behind ten one-win
				// rivals.
				for (int i = 0; i < 10; i++) { Play("rival-" + i, i == 0 ? "Ada" : null, i == 0 ? 30 : 10, true); }
				// The player's device logs in last, so the shared session belongs to the player
				// again when the client resumes.
				Play(Singletons.Get<PlayerLogin>().DeviceID, null, 25, false);
			});

			// The rows fetched when the menu was made are kept: the player alone.
			var board = OpenLeaderboard();
			// The board built before these matches is still shown: the player alone, at rating 0.
			var row = Assert.Single(Rows(board));
			Assert.Equal("1.", Text(row, "Rank"));
			Assert.Equal("0", Text(row, "Skill Rating"));

			// Back in the metagame, the tab fetches the boards anew: the player second on rating, highlighted.
			Singletons.Get<ApplicationLifeCycle>().ForceUpdateState(ApplicationState.Metagame);
			TapTab(board, 0);
			// Only the top ten are fetched, so the rating board shows Ada, the player and eight of
			// the rivals.
			Assert.True(Client.RunUntil(() => Rows(board).Length == 10, 10), "the rating board was not fetched again");
			var rows = Rows(board);
			Assert.Equal(new[] { "1.", "Ada", "<sprite name=US>", "30", "1" }, new[] { "Rank", "Name", "Flag", "Skill Rating", "Wins" }.Select(c => Text(rows[0], c)));
			Assert.Equal(new[] { "2.", "Unnamed player", "25", "0" }, new[] { "Rank", "Name", "Skill Rating", "Wins" }.Select(c => Text(rows[1], c)));
			Assert.Equal(new[] { false, true, false }, rows.Take(3).Select(Self));
			Assert.Equal("Your score: 25", Client.Find<TextMeshProUGUI>("MetagameCanvas/MenuParent/SocialMenu(Clone)/Leaderboard/Score").text);

			// On wins the player is below the top ten: appended after them, highlighted.
			TapTab(board, 1);
			Assert.True(Client.RunUntil(() => Rows(board).Length == 11, 10), "the wins board was not shown");
			rows = Rows(board);
			Assert.Equal("Ada", Text(rows[0], "Name"));
			Assert.All(rows.Take(10), r => Assert.Equal("1", Text(r, "Wins")));
			Assert.Equal(new[] { "11.", "Unnamed player", "0" }, new[] { "Rank", "Name", "Wins" }.Select(c => Text(rows[10], c)));
			Assert.Equal(new[] { false, true }, new[] { rows[9], rows[10] }.Select(Self));
		}
			static PlayerObject Profile() { return GameObject.FindObjectsOfType<PlayerObject>().FirstOrDefault(); }

		internal static string ProfileText(string child) { return Text(Profile(), "Content/" + child); }

		internal static bool ProfileShown() { var profile = Profile(); return profile != null && profile.transform.Find("Content").gameObject.activeSelf; }

		static void CloseProfile()
		{
			var profile = Profile();
			Client.Tap(profile.transform.Find("Close").GetComponent<Button>());
			Assert.True(Client.RunUntil(() => !profile.gameObject.activeSelf, 120), "the profile never closed");
		}

		[Fact]
		public void U13_a_leaderboard_row_or_my_profile_button_shows_that_players_profile_and_a_failed_fetch_shows_the_no_profile_modal()
		{
			// The player's first start makes the account; then Ada wins two matches and both play cards, as the battle records them.
			Client.NewDevice();
			Client.StartIntoMetagame();
			string device = Singletons.Get<PlayerLogin>().DeviceID;
			Backend(() =>
			{
				// Two wins of 30 points each put Ada's rating and record high at 60, with a 100%
				// win rate.
				Play("rival-ada", "Ada", 30, true, true);
				// Laser turrets placed 3 times against 1 miner make Laser Turret Ada's favorite
				// card.
				CardHistory("{\"matches\":[{\"age\":1,\"entries\":[{\"name\":\"laser-turret-building\",\"count\":3},{\"name\":\"miner-building\",\"count\":1}]}]}");
				// No CreateAccount: the player's account already exists from the first start. This
				// login makes the next card history the player's own.
				PlayFabClientAPI.LoginWithAndroidDeviceID(new LoginWithAndroidDeviceIDRequest { AndroidDeviceId = device }, null, Fail);
				// Miners placed twice against one basic turret make Miner the player's favorite.
				CardHistory("{\"matches\":[{\"age\":2,\"entries\":[{\"name\":\"miner-building\",\"count\":2}]},{\"age\":1,\"entries\":[{\"name\":\"basic-turret-building\",\"count\":1}]}]}");
			});
			// Started again so the client fetches the board holding both players.
			Client.StartIntoMetagame();
			var board = OpenLeaderboard();
			Assert.True(Client.RunUntil(() => Rows(board).Length == 2, 10), "the leaderboard was not shown");

			// Ada's profile, from CloudScript getPlayerProfile and her leaderboard row.
			Client.Tap(Rows(board)[0]);
			Assert.True(Client.RunUntil(ProfileShown, 10), "Ada's profile was not shown");
			Assert.Equal(new[] { "Ada", "Cards found: 5/8", "Laser Turret", "Planet 1", "Ship health: 2000", "Rating: 60", "Highest rating: 60", "Wins: 2", "Win rate: 100%" },
				new[] { "Name", "CardsFound", "FavoriteCardName", "PlanetName", "ShipHealth", "SkillRating", "SkillRecordHigh", "Wins", "WinPercent" }.Select(ProfileText));
			Assert.Equal(new[] { "basic-turret-building", "machine-gun-turret-building", "miner-building" }, Profile().Player.CurrentDeck);
			Assert.Equal(3, Profile().transform.Find("Content/Deck").childCount);
			Assert.Equal("Level 1", Text(Profile().transform.Find("Content/Deck").GetChild(0), "Level"));
			CloseProfile();

			// The player's own profile: the local player's record and card history.
			Client.Tap(GameObject.Find("MetagameCanvas/MenuParent/SocialMenu(Clone)/Profile").GetComponent<Button>());
			Assert.True(Client.RunUntil(ProfileShown, 10), "the player's profile was not shown");
			Assert.Equal(new[] { "Unnamed player", "Miner", "Rating: 0", "Win rate: 0%" }, new[] { "Name", "FavoriteCardName", "SkillRating", "WinPercent" }.Select(ProfileText));
			CloseProfile();

			// Without a connection the profile cannot be fetched: the NO_PROFILE modal instead.
			PlayFabBackend.Offline = true;
			Client.Tap(Rows(board)[0]);
			// A failed fetch leaves no profile object, only the modal.
			Assert.True(Client.RunUntil(() => Profile() == null && GameObject.FindObjectsOfType<InformationModalUI>().Any(), 120), "no NO_PROFILE modal");
			// Single also checks that just one modal was opened.
			var modal = GameObject.FindObjectsOfType<InformationModalUI>().Single();
			Assert.Equal("Profile unavailable", Text(modal, "Title"));
			Assert.Equal("This player's profile could not be loaded. Please try again later.", Text(modal, "Message"));
		}
	}
}
