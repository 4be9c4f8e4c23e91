/*
 * Runs the match opening on the server and its clients. NormalStart on the server runs
 * DoStartEntrance, which sends each phase as a ClientRpc and runs the same coroutine locally. The
 * phases are: wait for the map to spawn, fade in, slide the player names in and out, then show a
 * waiting message; after that, hide the message, show the bars, allow ship placement, wait for the
 * match to start and zoom the camera in. DoShortStart skips the animations but raises the same
 * GameLifeCycle events in the same order. The entrance references and bottom bar arrive through
 * callbacks, so they can still be null when the sequence runs.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using DG.Tweening;
using RalneVia;
using Assets.Scripts.Battles.Maps;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Players.PlayerInput;
using Assets.Scripts.SceneElements;
using Assets.Scripts.Utilities.CustomYields;
using Assets.Scripts.PlayFab;

namespace Assets.Scripts.Battles.MatchOpening
{
	public class MatchEntrance : DJNetworkBehaviour, RalneVia.SingletonSystem.Singleton
	{
		[SerializeField]
		private SceneElementReference bottomBar;

		[ComponentRef]
		private EntranceCameraControl cameraControl;

		private GameLifeCycle gameLifeCycle;
		private UserInputState inputState;
		private bool showWaitingMessage = false;

		/// <summary>
		/// Set when DoShortStart is called before Start has fetched gameLifeCycle; Start then runs
		/// the short start itself.
		/// </summary>
		private bool doShortStart;

		private Tweener waitingMessageFadeInTweener;

		private MatchEntranceReference entrance;
		private EntranceBottomBarSlideIn barSlideIn;

		protected override void Awake()
		{
			base.Awake();
			Singletons.Register<MatchEntrance>(this);

			// These callbacks fill entrance and barSlideIn once the matching objects exist.
			Singletons.Depend<MatchEntranceReference>(e => entrance = e);
			bottomBar.Depend(o => barSlideIn = o.GetComponent<EntranceBottomBarSlideIn>());
		}

		private void OnDestroy()
		{
			// Skips removal while the app is closing.
			if (!App.Closing)
				Singletons.Remove<MatchEntrance>();
		}

		private void Start()
		{
			gameLifeCycle = Singletons.Get<GameLifeCycle>();

			if (NetworkClient.active)
			{
				Singletons.Depend<LocalUser>(l =>
				{
					inputState = l.GetComponent<UserInputState>();
				});
			}

			if (doShortStart)
				ShortStart();
		}

		public void DoShortStart()
		{
			// Unity's bool conversion is false while gameLifeCycle is still unassigned.
			if (gameLifeCycle)
				ShortStart();
			else
				doShortStart = true;
		}

		private void ShortStart()
		{
			gameLifeCycle.RaiseOnMatchEntranceStart();

            if (entrance != null)
            {
				entrance.nameDisplay.SetTrigger("Finish");
				StartCoroutine(entrance.fadeControl.FadeIn());
				barSlideIn.ShowBottomBar();
				entrance.topBarAnimator.SetBool("show", true);
				cameraControl.Finish();
			}

			// Raised in the same order as the full entrance: entrance start, allow placing,
			// entrance end.
			gameLifeCycle.RaiseOnAllowPlacingShips();
			gameLifeCycle.RaiseOnMatchEntranceEnd();
		}

		[ClientRpc]
		void RpcDoNameAnimation()
		{
			// HideWaitingMessage clears this flag, so if the hide RPC arrives before the 2-second
			// wait ends, the message never fades in.
			showWaitingMessage = true;

			LogInfo("[TIME] Starting matchmaking -> entrance animation took %", Time.time - PlayFabMatchmaking.TotalStartTime);
			LogInfo("[TIME] Scene load -> entrance animation took %", Time.time - GameLifeCycle.GameplayeSceneLoadedTime);
			StartCoroutine(DoNameAnimation());
		}

		private IEnumerator DoNameAnimation()
		{
			// Wait until the map is created
			yield return new WaitForOneTimeEvent<GameObject>(Singletons.Get<MapSelector>().OnMapSpawned);
			// Raised only once the map has spawned.
			gameLifeCycle.RaiseOnMatchEntranceStart();

			if (entrance != null)
			{
				cameraControl.ZoomOut();
				yield return StartCoroutine(entrance.fadeControl.FadeIn());

				entrance.nameDisplay.SetTrigger("Slide In");
				yield return new WaitForAnimation(entrance.nameDisplay, "NamesSlideIn");

				yield return new WaitForSeconds(1.5f);

				entrance.nameDisplay.SetTrigger("Slide Out");
				yield return new WaitForAnimation(entrance.nameDisplay, "NamesSlideOut");

				// The pause and waiting message run only where a client is active.
				if (NetworkClient.active)
				{
					// Give players a chance to place their ships
					yield return new WaitForSeconds(2.0f);

					if (showWaitingMessage)
						waitingMessageFadeInTweener = entrance.waitingMessageGroup.DOFade(1f, 0.5f);
				}
			}
			else
			{
				// Without entrance references the sequence just waits 3 seconds.
				yield return new WaitForSeconds(3.0f);
			}
		}

		private void HideWaitingMessage()
		{
			showWaitingMessage = false;

			// Kill(false) stops the fade-in where it is, and the fade-out then runs from that
			// alpha to 0 over 0.25 seconds.
			if (waitingMessageFadeInTweener != null)
				waitingMessageFadeInTweener.Kill(false);

			entrance.waitingMessageGroup.DOFade(0, 0.25f);
		}

		[ClientRpc]
		void RpcHideWaitingMessageAndStartMatch()
		{
			HideWaitingMessage();
			StartCoroutine(DoPlaceShipsAndStartMatch());
		}

		private IEnumerator DoPlaceShipsAndStartMatch()
		{
			if (barSlideIn != null)
				barSlideIn.ShowBottomBar();

			if (entrance != null)
				entrance.topBarAnimator.SetBool("show", true);

			gameLifeCycle.RaiseOnAllowPlacingShips();

			// Ship placement stays open until GameLifeCycle raises OnMatchStart.
			yield return new WaitForOneTimeEvent(gameLifeCycle.OnMatchStart);

			if (cameraControl != null && cameraControl.CameraAnimator != null)
				cameraControl.CameraAnimator.SetTrigger("zoomIn");

			// Leaves 2 seconds for the zoom-in animation before Finish disables the EntranceZoom
			// animator and sets the zoom target back to the normal level.
			yield return new WaitForSeconds(2.0f);

			if (cameraControl != null)
				cameraControl.Finish();

			gameLifeCycle.RaiseOnMatchEntranceEnd();
		}

		public void NormalStart()
		{
			StartCoroutine(DoStartEntrance());
		}

		// The server runs the entrance beside its clients: the names shown while the map spawns, then the ships placed and the match started
		private IEnumerator DoStartEntrance()
		{
			// Delays the first RPC by one frame.
			yield return null;

			RpcDoNameAnimation();
			yield return StartCoroutine(DoNameAnimation());

			// Sent only after the server's own name animation has finished, so clients leave the
			// waiting phase when the server does.
			RpcHideWaitingMessageAndStartMatch();
			yield return StartCoroutine(DoPlaceShipsAndStartMatch());
		}
	}
}
