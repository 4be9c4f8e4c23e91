/*
 * Drives the started metagame through its menus and checks the live scene. Each test starts from a
 * new device, finds objects by hierarchy path and waits with Client.RunUntil for animated changes,
 * asserting on its result so a timeout fails with the given message.
 */
using System.Linq;
using Assets.Scripts.Metagame;
using Assets.Scripts.UI.Metagame.Menus;
using RalneVia.SingletonSystem;
using Tests.Start;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.Screens
{
	public class MenuTests
	{
		static Singletons Singletons { get { return Singletons.ExternalMainInstance; } }

		static string Text(string path) { return Client.Find<TextMeshProUGUI>(path).text; }

		[Fact]
		public void U1_M3_the_battle_menu_opens_first_and_a_tap_on_a_menu_button_slides_that_menu_in()
		{
			Client.NewDevice();
			Client.StartIntoMetagame();
			var loader = Singletons.Get<MenuLoader>();
			var player = Singletons.Get<MetagameSystem>().Player;
			Assert.Equal("HomeMenu", loader.CurrentMenu.Key.name);
			Assert.Equal("Level 1", Text("MetagameCanvas/TopBar/Level"));
			// Gold is shown with the "N0" format, with group separators and no decimals, so 1500
			// reads "1,500" in an en-US culture.
			Assert.Equal(player.SoftCurrency.Value.ToString("N0"), Text("MetagameCanvas/TopBar/Gold"));

			var buttons = GameObject.Find("MetagameCanvas/NavigationBar").GetComponentsInChildren<MenuButton>();
			Client.Tap(buttons[0].GetComponentInChildren<UnityEngine.UI.Button>());

			Assert.Equal("ShopMenu", loader.CurrentMenu.Key.name);
			var home = GameObject.Find("MetagameCanvas/MenuParent/HomeMenu(Clone)");
			// The home menu's clone stays in the scene and only goes inactive once it has slid
			// out, so the wait is on activeSelf and not on the object being gone.
			Assert.True(Client.RunUntil(() => !home.activeSelf), "the battle menu never slid out");
			Assert.True(GameObject.Find("MetagameCanvas/MenuParent/ShopMenu(Clone)").activeSelf);
		}

		[Fact]
		public void U17_a_themed_button_shrinks_while_pressed_and_takes_its_disabled_theme_when_off()
		{
			Client.NewDevice();
			Client.StartIntoMetagame();
			var button = GameObject.Find("MetagameCanvas/TopBar/Settings").GetComponent<ThemedButton>();
			var data = new UnityEngine.EventSystems.PointerEventData(null);

			button.OnPointerDown(data);
			// The scale animates to 0.9 on press and back to 1 on release, hence the waits;
			// Mathf.Approximately absorbs float error.
			Assert.True(Client.RunUntil(() => Mathf.Approximately(button.transform.localScale.x, 0.9f)), "the pressed button never shrank");
			button.OnPointerUp(data);
			Assert.True(Client.RunUntil(() => Mathf.Approximately(button.transform.localScale.x, 1f)), "the released button never grew back");

			button.interactable = false;
			Assert.Equal(Resources.Load<Assets.Scripts.UI.NestedUIFramework.ButtonTheme>("Data/UI/ButtonThemes/Disabled").color, button.image.color);
		}
	}
}
