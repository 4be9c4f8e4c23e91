using System;
using System.IO;
using System.Linq;
using Assets.Scripts.Metagame;
using Assets.Scripts.Tutorial.MetaGameTutorial;
using Assets.Scripts.UI.Metagame.EntitySelectionMenu.EntitySelectionEntries;
using Assets.Scripts.UI.Metagame.Menus;
using Assets.Scripts.UI.Popup;
using Newtonsoft.Json.Linq;
using PlayFab.Backend;
using RalneVia.SingletonSystem;
using Tests.Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Screens
{
	public class TutorialTests
	{
		/// <summary>
		/// Looked up on each read because every start clears the singletons, so a kept reference
		/// would belong to the last run.
		/// </summary>
		static MetaGameTutorialController Controller { get { return Singletons.ExternalMainInstance.Get<MetaGameTutorialController>(); } }

		/// <summary>
		/// Null while no tutorial is current, which the failure messages print as is.
		/// </summary>
		static string Step { get { return Controller.currentTutorialId == null ? null : Controller.currentTutorialId.name; } }

		static Transform Canvas { get { return GameObject.Find("MetagameCanvas").transform; } }

		static Transform Hand { get { return Canvas.Find("MetaGameTutorial/Hand"); } }

		/// <summary>
		/// A step hides the hand by setting its visual's scale to 0, so only a scale of exactly 1
		/// counts as shown.
		/// </summary>
		static bool HandShown { get { return Canvas.Find("MetaGameTutorial").gameObject.activeInHierarchy && Hand.Find("Visual").localScale.x == 1f; } }

		/// <summary>
		/// The hand moves towards its target, so it is compared within 0.01 units rather than
		/// exactly.
		/// </summary>
		static bool Near(Vector3 a, Vector3 b) { return Vector3.Distance(a, b) < 0.01f; }

		/// <summary>
		/// Tabs are counted in the navigation bar's order; these tests use 0 to 3, and 1 is the
		/// roster and 2 the battle tab.
		/// </summary>
		static Button Tab(int index) { return Canvas.Find("NavigationBar").GetComponentsInChildren<MenuButton>()[index].GetComponentInChildren<Button>(); }

		static Button Battle { get { return Canvas.Find("MenuParent/HomeMenu(Clone)/Battle").GetComponent<Button>(); } }

		static Transform Roster { get { return Canvas.Find("MenuParent/RosterMenu(Clone)"); } }

		/// <summary>
		/// Inactive entries are searched too; Single throws if no card or more than one card has
		/// the id.
		/// </summary>
		static EntitySelectionEntry Card(string id) { return Roster.Find("Collection").GetComponentsInChildren<EntitySelectionEntry>(true).Single(e => e.Data.ID == id); }

		static Transform Popup(string name)
		{
			// Null while no registered popup has that name, which the tests use to tell that a
			// window never opened.
			return GameObject.Find("Canvas/Popups").GetComponentsInChildren<PopupRegistration>().FirstOrDefault(p => p.Identifier.name == name)?.transform;
		}

		static JObject Stored() { return Client.StoredAccount(); }

		/// <summary>
		/// Null when the key was never stored, as before the first save.
		/// </summary>
		static string StoredUserData(string key) { return (string)Stored()["UserData"][key]?["Value"]; }

		/// <summary>
		/// The stored player after the first training battle, as the backend keeps it (its campaign level, the tutorial's saved
		/// progress), then the client started again on it.
		/// </summary>
		static void RestartAfterTraining(int campaignLevel = 1, string progress = null, params string[] args)
		{
			Client.RestartWith(account =>
			{
				// The level is kept as JSON inside the string, so a campaign level of 2 is stored
				// as {"value":2}.
				account["ReadOnlyData"]["CampaignLevel"]["Value"] = "{\"value\":" + campaignLevel + "}";
				// With no progress given, whatever progress is already stored is kept.
				if (progress != null)
				{
					account["UserData"]["MetaGameProgress"] = new JObject { ["Value"] = progress, ["Permission"] = "Public" };
				}
			}, args);
		}

		static void AssertStep(string step)
		{
			Assert.True(Client.RunUntil(() => Step == step && HandShown, 120), "the tutorial never pointed at " + step + " (at " + Step + ")");
		}

		/// <summary>
		/// D8, played on from a new player's first training won (the battle tests' training): the tutorial points the player through
		/// the roster tab, the turret card (the laser turret, of which a new player holds the copies its first upgrade takes), its
		/// upgrade and the battle tab, each stored, and is not shown again.
		/// </summary>
		internal static void AfterTheFirstTraining()
		{
			AssertStep("RosterTab");
			Assert.False(Battle.interactable);

			Client.Tap(Tab(1));
			AssertStep("TurretCard");
			// A saved progress of "1" is the turret card's step, as the rewind test below also
			// shows.
			Assert.True(Client.RunUntil(() => StoredUserData("MetaGameProgress") == "1", 600), "the progress was never saved");
			Assert.True(Card("laser-turret-building").GetComponent<Button>().interactable);
			Assert.False(Card("shield-building").GetComponent<Button>().interactable);

			// The hand waits for the window to slide in, then points at its upgrade button where the window's layout put it.
			Client.Tap(Card("laser-turret-building").GetComponent<Button>());
			Transform upgrade = Popup("UpgradeWindow").Find("Upgrade/Button");
			// Moved to a known place, so the hand is shown to follow the button's real position
			// and not a fixed one.
			upgrade.localPosition = new Vector3(300, -400, 0);
			AssertStep("UpgradeButton");
			Assert.True(Client.RunUntil(() => Near(Hand.localPosition, new Vector3(300, -400, 0)), 60), "the hand never pointed at the upgrade button");

			// The upgrade moves the tutorial on to the battle tab; the hand waits until the upgrade's popup is closed.
			Client.Tap(upgrade.GetComponent<Button>());
			// The step is already the battle tab while the popup is up, yet the hand stays at
			// scale 0 until it closes.
			Assert.True(Client.RunUntil(() => Popup("UpgradeInfo") != null && Step == "BattleTab" && Hand.Find("Visual").localScale.x == 0, 60), "the hand showed over the upgrade's popup");
			Client.Tap(Popup("UpgradeInfo").Find("Close").GetComponent<Button>());
			AssertStep("BattleTab");
			Assert.True(Battle.interactable);
			Assert.True(Card("shield-building").GetComponent<Button>().interactable);
			Assert.Equal(2, Singletons.ExternalMainInstance.Get<MetagameSystem>().Player.UserInventory.list.Single(i => i.ItemId == "laser-turret-building").CustomData.Level.Value);
			// The stored inventory keeps the level as a string, and it is only written once the
			// upgrade is sent.
			Assert.True(Client.RunUntil(() => (string)Stored()["Inventory"].Single(i => (string)i["ItemId"] == "laser-turret-building")["CustomData"]["Level"] == "2", 600), "the upgrade was never stored");

			Client.Tap(Tab(2));
			Assert.False(Canvas.Find("MetaGameTutorial").gameObject.activeSelf);
			Assert.False(Canvas.Find("TutorialCharacter").gameObject.activeSelf);
			Assert.True(Client.RunUntil(() => StoredUserData("MetaGameCompleted") == "true", 600), "the completion was never saved");
			Assert.Equal("Public", (string)Stored()["UserData"]["MetaGameCompleted"]["Permission"]);

			// Done once, it is not shown again.
			Client.StartIntoMetagame();
			// Same device, so the same account and its stored completion are loaded.
			Assert.True(Client.RunUntil(() => Controller.CompletedTutorials, 60), "the tutorial was not found done");
			Assert.False(Canvas.Find("MetaGameTutorial").gameObject.activeSelf);
			Assert.True(Battle.interactable);
		}

		[Fact]
		public void D8_a_step_waits_for_its_own_control_the_hand_goes_with_another_tab_and_a_window_closed_before_the_upgrade_goes_back_a_step()
		{
			Client.NewDevice();
			Client.StartIntoMetagame();
			// Progress "0" resumes at the roster tab.
			RestartAfterTraining(progress: "0");
			AssertStep("RosterTab");

			// Another tab is no step.
			Client.Tap(Tab(0));
			Client.Tap(Tab(2));
			Assert.Equal("RosterTab", Step);

			// Left for another tab, the turret card's step hides the hand at once; back on the roster, it shows again.
			Client.Tap(Tab(1));
			AssertStep("TurretCard");
			Client.Tap(Tab(3));
			// Checked right after the tap's single frame, so the hand is hidden at once and not
			// after the slide.
			Assert.Equal(0f, Hand.Find("Visual").localScale.x);
			Assert.Equal("TurretCard", Step);
			// Held before leaving, so the same roster object is waited on as it slides out.
			Transform roster = Roster;
			Assert.True(Client.RunUntil(() => !roster.gameObject.activeSelf), "the roster never slid out");
			Client.Tap(Tab(1));
			AssertStep("TurretCard");

			// A card the tutorial does not point at can't be tapped; the upgrade window closed without the upgrade goes back to the card.
			Client.Tap(Card("shield-building").GetComponent<Button>());
			Assert.Null(Popup("UpgradeWindow"));
			Client.Tap(Card("laser-turret-building").GetComponent<Button>());
			AssertStep("UpgradeButton");
			Client.Tap(Popup("UpgradeWindow").Find("Close").GetComponent<Button>());
			AssertStep("TurretCard");
			Assert.True(Client.RunUntil(() => StoredUserData("MetaGameProgress") == "1", 600), "the rewind was never saved");
			Client.Tap(Card("laser-turret-building").GetComponent<Button>());
			AssertStep("UpgradeButton");
		}

		[Fact]
		public void D8_D3_the_tutorial_resumes_its_saved_step_or_finishes_past_its_last_a_developer_turns_it_off_and_it_is_not_shown_before_the_first_training_after_the_tutorials_or_when_they_are_not_forced()
		{
			Client.NewDevice();
			Client.StartIntoMetagame();
			// A new player has not won the first training yet, so the tutorial is counted done and
			// the battle button stays open.
			Assert.True(Controller.CompletedTutorials);
			Assert.False(Canvas.Find("MetaGameTutorial").gameObject.activeSelf);
			Assert.True(Battle.interactable);

			// Progress "3" resumes at the battle tab, where the battle button is already open.
			RestartAfterTraining(progress: "3", args: "--development");
			AssertStep("BattleTab");
			Assert.True(Battle.interactable);

			// A developer turns it off from the developer menu.
			Client.Tap(Canvas.Find("TopBar/Developer").GetComponent<Button>());
			Client.Tap(Canvas.Find("DeveloperMenu/Options/HideTutorial").GetComponent<Button>());
			Assert.False(Canvas.Find("MetaGameTutorial").gameObject.activeSelf);
			Assert.False(Canvas.Find("TutorialCharacter").gameObject.activeSelf);

			// Past the first campaign level the tutorial is not shown, whatever progress is
			// stored.
			RestartAfterTraining(campaignLevel: 2);
			Assert.True(Controller.CompletedTutorials);
			Assert.False(Canvas.Find("MetaGameTutorial").gameObject.activeSelf);

			// A step saved past the last one finishes the tutorial, which unlocks the metagame.
			RestartAfterTraining(progress: "4");
			Assert.True(Client.RunUntil(() => Controller.CompletedTutorials && Battle.interactable, 120), "the finished tutorial left the metagame locked");

			// A development build whose developer turned the forced tutorials off.
			DevTests.WithOptionValues(() =>
			{
				// With forced tutorials off, even a development build at campaign level 1 starts
				// with the tutorial done.
				RestartAfterTraining(args: "--development");
				Assert.True(Controller.CompletedTutorials);
				Assert.False(Canvas.Find("MetaGameTutorial").gameObject.activeSelf);
			}, ("ForceTutorials", false));
		}
	}
}
