using System.Linq;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Popup;
using RalneVia.SingletonSystem;
using Tests.Start;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Screens
{
	public class PopupTests
	{
		static Singletons Singletons { get { return Singletons.ExternalMainInstance; } }

		static GameObject Shown(string name) { return GameObject.FindObjectsOfType<PopupRegistration>().FirstOrDefault(p => p.name.StartsWith(name))?.gameObject; }

		[Fact]
		public void U2_a_tooltip_opens_from_its_button_and_closes_on_the_next_press_even_after_a_double_tap()
		{
			Client.NewDevice();
			Client.StartIntoMetagame();
			var container = GameObject.Find("MetagameCanvas/Tooltip").transform;
			var info = GameObject.Find("MetagameCanvas/TopBar/LevelInfo").GetComponent<Button>();

			Client.Tap(info);
			Assert.True(Client.RunUntil(() => container.localScale.x >= 0.99f));
			Assert.Equal("Level 1", container.Find("Bubble/HeaderAndBodyTooltip/Header").GetComponent<TextMeshProUGUI>().text);

			Client.Click();
			Assert.True(Client.RunUntil(() => container.localScale.x <= 0.01f), "the next press did not close the tooltip");
			Assert.False(container.Find("Bubble/HeaderAndBodyTooltip").gameObject.activeSelf);

			// A second tap while the bubble still opens shows it again.
			Client.Tap(info);
			Client.Tap(info);
			Assert.True(Client.RunUntil(() => container.localScale.x >= 0.99f), "a double tap left the tooltip closed");
		}

		[Fact]
		public void U2_popups_of_one_layer_queue_and_a_tap_on_the_dark_background_closes_the_top_one_unless_it_blocks()
		{
			Client.NewDevice();
			Client.StartIntoMetagame();
			var manager = Singletons.Get<PopupManager>();
			var background = manager.transform.Find("ModalBackground").GetComponent<Button>();
			Assert.True(Client.RunUntil(() => Shown("LanguagePopup") != null));
			foreach (var type in new[] { InformationModalConfigurer.InformationModalType.LOGIN_ERROR_RETRY, InformationModalConfigurer.InformationModalType.CANT_DOWNLOAD_ASSET_BUNDLE })
			{
				manager.QueuePopup(manager.InformationModalId, popup => popup.GetComponent<InformationModalConfigurer>().Configure(type, new UnityEngine.Events.UnityAction[] { () => { } }));
			}
			Assert.True(Client.RunUntil(() => Shown("InformationModal") != null));

			// The information modal blocks: a tap on the background leaves it, its button closes it and the queued one follows.
			Client.Tap(background);
			Client.RunUntil(() => false, 60);
			Assert.NotNull(Shown("InformationModal"));
			Assert.Equal("InformationModalUI (LOGIN_ERROR_RETRY)", Shown("InformationModal").name);
			Client.Tap(Shown("InformationModal").GetComponent<InformationModalUI>()._Buttons[0]);
			Assert.True(Client.RunUntil(() => Shown("InformationModal")?.name == "InformationModalUI (CANT_DOWNLOAD_ASSET_BUNDLE)"), "the queued modal never followed");
			Client.Tap(Shown("InformationModal").GetComponent<InformationModalUI>()._Buttons[0]);
			Assert.True(Client.RunUntil(() => Shown("InformationModal") == null));

			// The language popup below closes on a tap on the background.
			Assert.True(background.gameObject.activeSelf);
			Client.Tap(background);
			Assert.True(Client.RunUntil(() => Shown("LanguagePopup") == null));
			Assert.True(Client.RunUntil(() => !background.gameObject.activeSelf), "the dark background stayed");
		}

		[Fact]
		public void U2_toasts_are_capped_and_age_out()
		{
			Client.NewDevice();
			Client.StartIntoMetagame();
			var plate = GameObject.Find("MetagameCanvas/Plate").transform;

			for (int i = 1; i <= 4; i++) { Toaster.Toast("Toast " + i); }
			Client.RunUntil(() => false, 2);

			Assert.Equal(3, plate.childCount);
			Assert.Equal("Toast 2", plate.GetChild(0).GetComponent<TextMeshProUGUI>().text);
			Assert.True(Client.RunUntil(() => plate.childCount == 0, 400), "the toasts never aged out");
		}
	}
}
