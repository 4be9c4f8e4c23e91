using System.Linq;
using Assets.Scripts.Battles;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.CameraComponents;
using Assets.Scripts.Battles.CameraComponents.Flipping;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Maps;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Battles.Towers;
using Assets.Scripts.Metagame.Campaign.Selection;
using Assets.Scripts.Settings;
using Assets.Scripts.UI.Hotbar;
using Newtonsoft.Json.Linq;
using RalneVia.SingletonSystem;
using Tests.Network;
using Tests.Start;
using TMPro;
using UnityEngine;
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

		static GameObject[] Entities(string id) { return Object.FindObjectsOfType<EntityReference>().Where(e => e.Entity != null && e.Entity.ID == id).Select(e => e.gameObject).ToArray(); }

		static GameObject[] Ships { get { return Entities("ship-building"); } }

		/// <summary>The warnings shown in the world, where a card could not be placed.</summary>
		static string[] Warnings { get { return Object.FindObjectsOfType<TextMeshPro>().Where(t => t.transform.parent != null && t.transform.parent.name.StartsWith("WorldMessage")).Select(t => t.text).ToArray(); } }

		/// <summary>The gold shown on the bottom bar, as a whole number out of the maximum.</summary>
		static void AssertGoldShown()
		{
			string[] shown = Text("BottomBar/Energy/Gold").Split('/');
			Assert.Equal("10", shown[1]);
			Assert.InRange(int.Parse(shown[0]), (int)Battle.Gold - 1, (int)Battle.Gold + 1);
		}

		static string[] Hand { get { return Singletons.Get<HotbarManager>().EntryMap.Keys.Select(k => k.name).OrderBy(n => n).ToArray(); } }

		[Fact]
		public void B1_B2_B7_B28_B30_a_training_match_opens_on_its_map_and_starts_once_both_ships_are_placed()
		{
			Client.NewDevice();
			using (var server = new Server("Training"))
			{
				Client.StartIntoMetagame();
				// A left-handed player, who plays from the left of the screen.
				Singletons.Get<GameConfiguration>().SetConfiguration(Resources.Load<Setting>("Data/Settings/Handedness"), Resources.Load<SettingChoice>("Data/Settings/Choices/LeftHand"));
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
				Assert.True(Camera.main.WorldToScreenPoint(Battle.Ship).x < Screen.width / 2f);

				// The ship card alone, placed on the player's side; the AI's ship; then the countdown and the match.
				Assert.Equal(new[] { "ship-building" }, Hand);
				// No emotes in the training.
				Assert.False(Hud("BottomBar/ChatButton").activeSelf);
				Assert.True(Hud("ShipPlacement/PlaceShip").activeInHierarchy);
				Battle.Drag(Battle.Card("ship-building"), Battle.Ship);
				Assert.True(Server.RunUntil(() => Battle.Game.OnShipsPlaced.Fired, 15), server.Log);
				Assert.False(Battle.Game.OnMatchStart.Fired);
				Assert.True(Server.RunUntil(() => Battle.Game.OnMatchStart.Fired, 5));
				GameObject[] ships = Ships;
				Assert.Equal(2, ships.Length);
				GameObject mine = ships.Single(s => s.GetComponent<Team>().Mine);
				Assert.Equal(TeamID.TeamTwo, mine.GetComponent<Team>().TeamIdentifier);
				Assert.True(Vector2.Distance(Battle.Ship, mine.transform.position) < 2, mine.transform.position.ToString());
				Assert.Equal(Ownership.Theirs, ships.Single(s => s != mine).GetComponent<Team>().OnOwnershipSet.SavedValue);
				Assert.True(ships.Single(s => s != mine).transform.position.x < 0);
				// The entrance ends after the match's start, with the bottom bar in and the ship placement's prompt gone.
				Assert.True(Server.RunUntil(() => Battle.Game.OnMatchEntranceEnd.Fired, 5));
				Assert.False(Hud("ShipPlacement/PlaceShip").activeInHierarchy);
			}
		}
	}
}
