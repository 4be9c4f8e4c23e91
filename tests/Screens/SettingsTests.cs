/*
 * Drives a fresh install through its first start with the test Client. The language popup appears
 * unasked and an entry is picked, then the settings popup flips music and handedness. A second
 * start then checks that no language popup returns. It reads both choices back through the
 * localization manager, the game configuration and the audio mixer. Finally it checks that
 * reopening the language popup from the settings leaves the culture at fr-FR. The helpers find
 * popups by name prefix and read TextMeshPro labels at child paths.
 */
using System.Linq;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.Scripts.Settings;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Popup;
using RalneVia.SingletonSystem;
using Tests.Start;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

namespace Tests.Screens
{
	public class SettingsTests
	{
		/// <summary>
		/// Prefix match, so an instantiated popup whose object name carries a suffix still matches;
		/// null when none is found, which the waits below rely on.
		/// </summary>
		static GameObject Popup(string name) { return GameObject.FindObjectsOfType<PopupRegistration>().FirstOrDefault(p => p.name.StartsWith(name))?.gameObject; }

		static string Text(GameObject root, string path) { return root.transform.Find(path).GetComponent<TextMeshProUGUI>().text; }

		static float Level(string parameter)
		{
			float level;
			// Loads the mixer asset and reads the exposed parameter's current value, so the checks
			// see the level the setting actually applied rather than only its label.
			Resources.Load<AudioMixer>("Data/Audio/Mixer").GetFloat(parameter, out level);
			return level;
		}

		[Fact]
		public void S6_the_first_launch_asks_for_the_language_and_the_settings_popup_turns_the_music_off_and_the_left_hand_on_for_good()
		{
			Client.NewDevice();
			Client.StartIntoMetagame();
			Assert.True(Client.RunUntil(() => Popup("LanguagePopup") != null), "the first launch never asked for the language");
			var entries = Popup("LanguagePopup").transform.Find("Entries");

			// The second entry; the test ends by checking that the culture is then fr-FR.
			Client.Tap(entries.GetChild(1).GetComponentInChildren<Button>());

			var battleButton = GameObject.Find("MetagameCanvas/NavigationBar").GetComponentsInChildren<Assets.Scripts.UI.Metagame.Menus.MenuButton>()[2];
			Assert.Equal("Combat", battleButton.GetComponentInChildren<TextMeshProUGUI>().text);
			Client.Tap(Popup("LanguagePopup").transform.Find("Close").GetComponent<Button>());
			// A closed popup may be destroyed or only deactivated, so either state counts as
			// closed.
			Assert.True(Client.RunUntil(() => Popup("LanguagePopup") == null || !Popup("LanguagePopup").activeInHierarchy));

			Client.Tap(GameObject.Find("MetagameCanvas/TopBar/Settings").GetComponent<Button>());
			Assert.True(Client.RunUntil(() => Popup("SettingsPopup") != null));
			var music = Popup("SettingsPopup").transform.Find("Music");
			Assert.Equal("Activé", Text(music.gameObject, "Choice/Label"));
			Client.Tap(music.Find("Choice").GetComponent<Button>());
			Assert.Equal("Désactivé", Text(music.gameObject, "Choice/Label"));
			Assert.Equal(-80, Level("MusicVolume"));
			var handedness = Popup("SettingsPopup").transform.Find("Handedness");
			Assert.Equal("Main droite", Text(handedness.gameObject, "Choice/Label"));
			Client.Tap(handedness.Find("Choice").GetComponent<Button>());
			Assert.Equal("Main gauche", Text(handedness.gameObject, "Choice/Label"));

			// The next start keeps them all, and asks no more.
			Client.StartIntoMetagame();
			// The condition never holds, so this runs the client for its whole limit of 30 before
			// checking that no language popup came back.
			Client.RunUntil(() => false, 30);
			Assert.Null(Popup("LanguagePopup"));
			Assert.Equal("Désactivé", Singletons.ExternalMainInstance.Get<Assets.External.Localization.Scripts.Localization.Core.LocalizationManager>()
				.GetLocalizedTextString(Singletons.ExternalMainInstance.Get<GameConfiguration>().GetConfiguration(Resources.Load<Setting>("Data/Settings/Music")).DisplayName));
			Assert.Equal(-80, Level("MusicVolume"));
			Assert.Equal(Resources.Load<SettingChoice>("Data/Settings/Choices/LeftHand"),
				Singletons.ExternalMainInstance.Get<GameConfiguration>().GetConfiguration(Resources.Load<Setting>("Data/Settings/Handedness")));

			// The language popup opened again from the settings keeps the player's language.
			Client.Tap(GameObject.Find("MetagameCanvas/TopBar/Settings").GetComponent<Button>());
			Assert.True(Client.RunUntil(() => Popup("SettingsPopup") != null && Popup("SettingsPopup").activeInHierarchy));
			Client.Tap(Popup("SettingsPopup").transform.Find("Language").GetComponent<Button>());
			Assert.True(Client.RunUntil(() => Popup("LanguagePopup") != null && Popup("LanguagePopup").activeInHierarchy));
			Assert.Equal("fr-FR", Singletons.ExternalMainInstance.Get<Assets.External.Localization.Scripts.Localization.Core.LocalizationManager>().CurrentCulture.Name);
		}
	}
}
