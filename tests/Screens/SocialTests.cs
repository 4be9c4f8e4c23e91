using System;
using System.Collections.Generic;
using System.IO;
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
			SynchronizationContext.SetSynchronizationContext(null);
			try { calls(); }
			finally { SynchronizationContext.SetSynchronizationContext(context); }
		}

		static void Fail(PlayFabError error) { Assert.Fail(error.ErrorMessage); }

		/// <summary>A device logs in (a new account on first use) and its won matches are recorded by the rules, as CloudScript applyActions does.</summary>
		static void Won(string device, string name, int matches, int ratingPerWin)
		{
			PlayFabClientAPI.LoginWithAndroidDeviceID(new LoginWithAndroidDeviceIDRequest { AndroidDeviceId = device, CreateAccount = true }, null, Fail);
			if (name != null)
			{
				PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest { DisplayName = name }, null, Fail);
			}
			var rewards = Enumerable.Range(0, matches).Select(_ => (MetagameAction)new MatchRewardAction(true, false, 3, TimeUtil.GetTime(), ratingPerWin, -ratingPerWin, 0));
			PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest { FunctionName = "applyActions", FunctionParameter = new ActionQueue(1, rewards.ToArray()) },
				result => Assert.DoesNotContain(result.Logs, l => l.Level == "Error"), Fail);
		}

		/// <summary>The cards a player placed in a match, kept in their public user data as the battle's card popularity tracker keeps them.</summary>
		static void CardHistory(string json)
		{
			PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest { Data = new Dictionary<string, string> { { "CardHistory", json } }, Permission = UserDataPermission.Public }, null, Fail);
		}

		static Leaderboard OpenLeaderboard()
		{
			var buttons = GameObject.Find("MetagameCanvas/NavigationBar").GetComponentsInChildren<MenuButton>();
			Client.Tap(buttons[3].GetComponentInChildren<Button>());
			Assert.Equal("SocialMenu", Singletons.Get<MenuLoader>().CurrentMenu.Key.name);
			return GameObject.Find("MetagameCanvas/MenuParent/SocialMenu(Clone)/Leaderboard").GetComponent<Leaderboard>();
		}

		static LeaderboardEntry[] Rows(Leaderboard board) { return board.GetComponentsInChildren<LeaderboardEntry>(); }

		static void TapTab(Leaderboard board, int index) { Client.Tap(board.transform.Find("Tabs").GetChild(index).GetComponentInChildren<Button>()); }

		static bool Self(LeaderboardEntry row) { return row.GetComponent<Image>().sprite.name == "LeaderboardRowSelf"; }

		[Fact]
		public void U12_the_leaderboard_ranks_players_per_tab_highlights_or_appends_the_player_and_keeps_its_rows_until_the_return_to_the_metagame()
		{
			Client.NewDevice();
			Client.StartIntoMetagame();
			Client.RunUntil(() => false, 3); // the menus are made and the leaderboard fetched
			// Ten other players win two matches each (Ada with the best rating), then the player wins one.
			Backend(() =>
			{
				for (int i = 0; i < 10; i++) { Won("rival-" + i, i == 0 ? "Ada" : null, 2, i == 0 ? 30 : 10); }
				Won(Singletons.Get<PlayerLogin>().DeviceID, null, 1, 25);
			});

			// The rows fetched when the menu was made are kept: the player alone.
			var board = OpenLeaderboard();
			var row = Assert.Single(Rows(board));
			Assert.Equal("1.", Text(row, "Rank"));
			Assert.Equal("0", Text(row, "Skill Rating"));

			// Back in the metagame, the tab fetches the boards anew: the player second on rating, highlighted.
			Singletons.Get<ApplicationLifeCycle>().ForceUpdateState(ApplicationState.Metagame);
			TapTab(board, 0);
			Assert.True(Client.RunUntil(() => Rows(board).Length == 10, 10), "the rating board was not fetched again");
			var rows = Rows(board);
			Assert.Equal(new[] { "1.", "Ada", "<sprite name=US>", "60", "2" }, new[] { "Rank", "Name", "Flag", "Skill Rating", "Wins" }.Select(c => Text(rows[0], c)));
			Assert.Equal(new[] { "2.", "Unnamed player", "25", "1" }, new[] { "Rank", "Name", "Skill Rating", "Wins" }.Select(c => Text(rows[1], c)));
			Assert.Equal(new[] { false, true, false }, rows.Take(3).Select(Self));
			Assert.Equal("Your score: 25", Client.Find<TextMeshProUGUI>("MetagameCanvas/MenuParent/SocialMenu(Clone)/Leaderboard/Score").text);

			// On wins the player is below the top ten: appended after them, highlighted.
			TapTab(board, 1);
			Assert.True(Client.RunUntil(() => Rows(board).Length == 11, 10), "the wins board was not shown");
			rows = Rows(board);
			Assert.Equal("Ada", Text(rows[0], "Name"));
			Assert.All(rows.Take(10), r => Assert.Equal("2", Text(r, "Wins")));
			Assert.Equal(new[] { "11.", "Unnamed player", "1" }, new[] { "Rank", "Name", "Wins" }.Select(c => Text(rows[10], c)));
			Assert.Equal(new[] { false, true }, new[] { rows[9], rows[10] }.Select(Self));
		}
	}
}
