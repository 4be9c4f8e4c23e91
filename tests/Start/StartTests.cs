/*
 * Drives the client through whole starts and checks what the player would see: login and account
 * reuse, actions reaching the stored account, language, music, login and version-check modals,
 * restarts, the development build's offline alert, and asset bundle download failures. Each test
 * calls Client.NewDevice before its first start, so it gets a fresh folder and accounts file. The
 * tests then run frames with Client.RunUntil until the metagame or an information modal appears.
 * Backend switches such as ForcedLoginError, DataFolder and Offline are static, so a test sets
 * them back once it no longer needs them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.Scripts.AssetBundles;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Audio;
using Assets.Scripts.Metagame;
using Assets.Scripts.Metagame.Authentication;
using Assets.Scripts.Loading;
using Assets.Scripts.Settings;
using HeliumMetagame.Actions;
using HeliumMetagame.Util;
using NativePopUpPlugin;
using Newtonsoft.Json.Linq;
using PlayFab;
using PlayFab.Backend;
using RalneVia.SingletonSystem;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.Start
{
	public class StartTests
	{
		/// <summary>
		/// Client.Start clears this instance on every start, so a Get always returns the objects of
		/// the latest start.
		/// </summary>
		static Singletons Singletons { get { return Singletons.ExternalMainInstance; } }

		static bool InMetagame() { return Singletons.IsRegistered<MetagameSystem>(); }

		/// <summary>
		/// Unlike Client.StartIntoMetagame, this waits only for MetagameSystem to be registered,
		/// not for the Metagame scene or an extra frame.
		/// </summary>
		static void StartIntoMetagame(params string[] args)
		{
			Client.Start(args);
			Assert.True(Client.RunUntil(InMetagame), "the client never reached the metagame");
		}

		/// <summary>
		/// Returns null while no information modal exists; tests poll it to learn when a start has
		/// stopped at an error.
		/// </summary>
		static GameObject Modal() { return GameObject.FindObjectsOfType<InformationModalUI>().FirstOrDefault()?.gameObject; }

		/// <summary>
		/// Reads the accounts file inside the current device folder, so it shows what the backend
		/// has saved, not the in-memory player.
		/// </summary>
		static JObject StoredAccount() { return (JObject)JObject.Parse(File.ReadAllText(PlayFabBackend.AccountsPath))["Accounts"][0]; }

		[Fact]
		public void S2_S3_S4_S8_M7_client_logs_in_loads_player_and_assets_and_moves_on_to_the_metagame()
		{
			// A fresh device has no accounts file yet, so this login creates an account and
			// NewlyCreated must be true.
			Client.NewDevice();
			StartIntoMetagame();

			Assert.Equal("HELIUM", PlayFabSettings.TitleId);
			var login = Singletons.Get<PlayerLogin>();
			Assert.True(login.NewlyCreated);
			Assert.Equal(login.PlayfabID, StoredAccount()["PlayFabId"].ToString());
			Assert.NotNull(ClientPlayerLoader.Player);
			Assert.Equal(ClientPlayerLoader.Player, Singletons.Get<MetagameSystem>().Player);
			Assert.NotEmpty(Singletons.Get<EntityDB>().PlayerEntities[login.PlayfabID]);
			Assert.True(Singletons.Get<AssetManager>().SuccessfullyDoneLoading);
			Assert.Equal("Metagame", SceneManager.GetActiveScene().name);
			Assert.Equal("Done!", Client.Find<TextMeshProUGUI>("Canvas/LoadingScreen/Description").text);
			// The server clock and the local UTC clock must agree within five either way.
			Assert.InRange(TimeUtil.GetTime() - TimeUtil.GetLocalUTCNow(), -5, 5);

			// The next start on the same device logs into the same account.
			string id = login.PlayfabID;
			// The device is not renewed, so this start reads the same accounts file and must log
			// into the account the first start created.
			StartIntoMetagame();
			Assert.False(Singletons.Get<PlayerLogin>().NewlyCreated);
			Assert.Equal(id, Singletons.Get<PlayerLogin>().PlayfabID);
		}

		[Fact]
		public void M1_M2_an_action_changes_the_player_at_once_and_the_stored_player_once_sent()
		{
			Client.NewDevice();
			StartIntoMetagame();
			var metagame = Singletons.Get<MetagameSystem>();
			// Both balances are read before the action so that its effect can be checked as a
			// difference.
			int gold = metagame.Player.UserVirtualCurrency.dict["SO"].Value, gems = metagame.Player.UserVirtualCurrency.dict["PR"].Value;

			// Converting 10 into SO must raise SO by exactly 10 at once and cost some PR; from 100
			// SO the player reads 110 right after this call.
			metagame.ExecuteAction(new ConversionAction("SO", 10));

			Assert.Equal(gold + 10, metagame.Player.UserVirtualCurrency.dict["SO"].Value);
			Assert.True(metagame.Player.UserVirtualCurrency.dict["PR"].Value < gems);
			// The stored account lags the in-memory player, so frames run until the file shows the
			// new SO balance, and only then is PR compared.
			Assert.True(Client.RunUntil(() => (int)StoredAccount()["VirtualCurrency"]["SO"] == gold + 10), "the action never reached the stored player");
			Assert.Equal(metagame.Player.UserVirtualCurrency.dict["PR"].Value, (int)StoredAccount()["VirtualCurrency"]["PR"]);
		}

		[Fact]
		public void S5_text_shows_in_the_players_language_and_an_unknown_content_id_is_refused()
		{
			Client.NewDevice();
			StartIntoMetagame();
			var title = Client.Find<TextMeshProUGUI>("Canvas/LoadingScreen/Title");
			Assert.Equal("Loading", title.text);

			Singletons.Get<LocalizationManager>().SetCurrentLanguage("fr-FR");
			// The condition never holds, so this runs exactly two frames, giving the title time to
			// take the new language.
			Client.RunUntil(() => false, 2);

			Assert.Equal("Chargement", title.text);
			// An unknown content id throws instead of falling back to some other text.
			Assert.Throws<KeyNotFoundException>(() => Singletons.Get<LocalizationManager>().GetContentId("NoSuchText"));
		}

		[Fact]
		public void S7_the_menu_music_plays_in_the_metagame()
		{
			Client.NewDevice();
			StartIntoMetagame();

			var source = GameObject.Find("Audio").GetComponent<AudioSource>();
			Assert.True(source.isPlaying);
			Assert.Equal("MenuMusic", source.clip.name);
		}

		[Fact]
		public void S3_a_failed_login_shows_its_modal_and_retries_from_its_button()
		{
			Client.NewDevice();
			Client.Start();
			// Set before any frame has run, so the login attempted in the following frames fails.
			PlayFabBackend.ForcedLoginError = PlayFabErrorCode.ServiceUnavailable;

			Assert.True(Client.RunUntil(() => Modal() != null));
			Assert.Equal("InformationModalUI (LOGIN_ERROR_RETRY)", Modal().name);
			Assert.Equal("Login failed", Modal().transform.Find("Title").GetComponent<TextMeshProUGUI>().text);
			Assert.False(InMetagame());

			PlayFabBackend.ForcedLoginError = null;
			// The error is cleared before the retry button is pressed, so the second attempt logs
			// in.
			Modal().GetComponent<InformationModalUI>()._Buttons[0].onClick.Invoke();

			Assert.True(Client.RunUntil(InMetagame));
		}

		[Fact]
		public void S1_a_restart_goes_back_through_MainLoading_to_the_metagame()
		{
			Client.NewDevice();
			// The server URL points at a folder that is never created, so asset loading fails;
			// 6000 frames give the download time to fail.
			Client.Start("-asset_bundle_server", "file://" + Path.Combine(Client.Device, "nothing-here") + "/");
			Assert.True(Client.RunUntil(() => Modal() != null, 6000));

			// The modal's first button restarts the game, which is recorded as a GameError
			// restart.
			Client.Tap(Modal().GetComponent<InformationModalUI>()._Buttons[0]);

			Assert.True(Client.RunUntil(InMetagame), "the restart never reached the metagame");
			Assert.Equal(GameRestartManager.RestartCause.GameError, Singletons.Get<GameRestartManager>().LastRestartCause);

			// Back from a pause past the limit, the game restarts again and the metagame comes back.
			Scene metagame = SceneManager.GetActiveScene();
			// A pause of 601 exceeds the limit; the active scene must then be a new Metagame
			// scene, not the one that was active before the pause.
			Engine.Pause(601);
			Assert.True(Client.RunUntil(() => SceneManager.GetActiveScene() != metagame && SceneManager.GetActiveScene().name == "Metagame"));
			Assert.Equal(GameRestartManager.RestartCause.SessionTimeout, Singletons.Get<GameRestartManager>().LastRestartCause);
			Assert.True(InMetagame());
		}

		/// <summary>Starts the client on title data that holds the given client versions.</summary>
		static void StartWithClientVersions(string versions)
		{
			string data = Path.Combine(Client.Device, "title");
			Directory.CreateDirectory(data);
			// Copies the shipped title data into the device folder, so only this copy has its
			// ClientVersions replaced.
			foreach (string file in Directory.GetFiles(Path.Combine(System.AppContext.BaseDirectory, "PlayFab", "Data"))) { File.Copy(file, Path.Combine(data, Path.GetFileName(file)), true); }
			var title = JObject.Parse(File.ReadAllText(Path.Combine(data, "TitleData.json")));
			title["ClientVersions"] = JObject.Parse(versions);
			File.WriteAllText(Path.Combine(data, "TitleData.json"), title.ToString());
			PlayFabBackend.DataFolder = data;
			Client.Start();
		}

		[Fact]
		public void S4_M7_the_version_check_stops_an_old_client_offers_an_update_and_retries_a_failed_load()
		{
			Client.NewDevice();
			try
			{
				// With 2.0 as the minimum, the upgrade modal's button does not let the start go
				// on: after 120 frames the modal is still shown and the metagame has not been
				// reached.
				StartWithClientVersions("{\"Minimum\":\"2.0\",\"Latest\":\"2.0\"}");
				Assert.True(Client.RunUntil(() => Modal() != null));
				Assert.Equal("InformationModalUI (FORCE_CLIENT_UPGRADE)", Modal().name);
				Client.Tap(Modal().GetComponent<InformationModalUI>()._Buttons[0]);
				Client.RunUntil(() => false, 120);
				Assert.NotNull(Modal());
				Assert.False(InMetagame());

				// Minimum 1.0 lets the client through while Latest 1.5 offers an update; the
				// second button continues, and the revision 7 listed under 1.0 must become the
				// CloudScriptRevision.
				StartWithClientVersions("{\"Minimum\":\"1.0\",\"Latest\":\"1.5\",\"CloudScriptRevisions\":{\"1.0\":7}}");
				Assert.True(Client.RunUntil(() => Modal() != null));
				Assert.Equal("InformationModalUI (CLIENT_UPGRADE_AVAILABLE)", Modal().name);
				Assert.Equal("Continue", Modal().transform.Find("Button2/Label").GetComponent<TextMeshProUGUI>().text);
				Client.Tap(Modal().GetComponent<InformationModalUI>()._Buttons[1]);
				Assert.True(Client.RunUntil(InMetagame));
				Assert.Equal(7, Singletons.Get<Assets.Scripts.Utilities.VersionManager>().CloudScriptRevision);
			}
			finally { PlayFabBackend.DataFolder = null; }

			// DataFolder has been reset, so this start uses the default title data.
			Client.Start();
			// Going offline right after login makes the version data load fail with its own modal;
			// going back online before the tap lets the retry reach the metagame.
			Singletons.Get<PlayerLogin>().OnLogin.Event += result => PlayFabBackend.Offline = true;
			Assert.True(Client.RunUntil(() => Modal() != null));
			Assert.Equal("InformationModalUI (VERSION_DATA_LOAD_FAILURE)", Modal().name);
			PlayFabBackend.Offline = false;
			Client.Tap(Modal().GetComponent<InformationModalUI>()._Buttons[0]);
			Assert.True(Client.RunUntil(InMetagame));
		}

		[Fact]
		public void S1_a_development_build_starts_into_the_metagame_on_its_own_title_its_screen_awake_and_offline_it_shows_the_connection_alert()
		{
			Client.NewDevice();
			// Both values are set before the start so the test can see the development build keep
			// the screen awake and react to the missing network.
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			Application.internetReachability = NetworkReachability.NotReachable;
			NativeAlerts.Shown.Clear();
			try
			{
				StartIntoMetagame("--development");

				Assert.Equal("HELIUMDEV", PlayFabSettings.TitleId);
				Assert.True(Singletons.Get<AssetManager>().SuccessfullyDoneLoading);
				Assert.Null(Modal());
				Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);

				// With no network the native alert is shown; its button checks again, and shows it again while still offline.
				NativeAlert[] Alerts() { return NativeAlerts.Shown.Where(a => a.Title == "Connection Error").ToArray(); }
				Assert.Single(Alerts());
				// Pressing while still offline shows a second alert; once reachable, pressing
				// again shows none, so the count stays at two.
				Alerts()[0].Press(0);
				Assert.Equal(2, Alerts().Length);
				Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
				Alerts()[1].Press(0);
				Assert.Equal(2, Alerts().Length);
			}
			finally { Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
		}

		[Fact]
		public void S8_an_asset_bundle_server_that_does_not_answer_or_lacks_a_bundle_ends_in_the_download_error_modal()
		{
			Client.NewDevice();
			// A file URL to a folder that does not exist, so the server returns nothing.
			Client.Start("-asset_bundle_server", "file://" + Path.Combine(Client.Device, "nothing-here") + "/");

			Assert.True(Client.RunUntil(() => Modal() != null, 6000));
			Assert.Equal("InformationModalUI (CANT_DOWNLOAD_ASSET_BUNDLE)", Modal().name);
			Assert.False(Singletons.Get<AssetManager>().SuccessfullyDoneLoading);
			Assert.False(InMetagame());

			// A server that serves the manifest but not one of the bundles it names ends there too.
			Client.NewDevice();
			// The served folder lies inside the new device folder, so it holds only what the loop
			// below copies.
			string served = Path.Combine(Client.Device, "bundles");
			foreach (string file in Directory.GetFiles(Path.Combine(System.AppContext.BaseDirectory, "AssetBundles"), "*", SearchOption.AllDirectories))
			{
				string to = Path.Combine(served, Path.GetRelativePath(Path.Combine(System.AppContext.BaseDirectory, "AssetBundles"), file));
				// Skips every file whose path contains "shared_", so those bundles are missing
				// while the manifest is still served.
				if (to.Contains("shared_")) { continue; }
				Directory.CreateDirectory(Path.GetDirectoryName(to));
				File.Copy(file, to);
			}
			Client.Start("-asset_bundle_server", "file://" + served + "/");
			Assert.True(Client.RunUntil(() => Modal() != null, 6000));
			Assert.Equal("InformationModalUI (CANT_DOWNLOAD_ASSET_BUNDLE)", Modal().name);
			Assert.False(Singletons.Get<AssetManager>().SuccessfullyDoneLoading);
		}
	}
}
