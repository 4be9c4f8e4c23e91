/*
 * Shows a slot-machine readout of the missile's damage stat once its RandomStatModifier reports
 * done. The server relays the event to clients through an RPC, and each side then spins three
 * digit reels that stop one after another, ones first. Each reel pulses its text from pulseScale
 * back to normal size. LateUpdate keeps the UI root upright whatever the missile's rotation.
 */
using System.Collections;
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Stats;
using Assets.Scripts.Spine;
using RalneVia;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers.Missiles
{
	public partial class GamblerBombDisplay : DJNetworkBehaviour
	{
		[SerializeField] private SpineAnimationState hologramStartState;
		[SerializeField] private GameObject uiRoot;
		[SerializeField] private SpineAnimationState hologramStopState;
		[SerializeField] private SpineAnimationState slotStartState;
		[SerializeField] private SpineAnimationState slotStopState;

		[SerializeField] private SpinePlayer hologramSpinePlayer;
		[SerializeField] private SpinePlayer hundredsSpinePlayer;
		[SerializeField] private TextMeshPro hundredsText;
		[SerializeField] private SpinePlayer tensSpinePlayer;
		[SerializeField] private TextMeshPro tensText;
		[SerializeField] private SpinePlayer onesSpinePlayer;
		[SerializeField] private TextMeshPro onesText;
		[SerializeField] private float delayBetweenNumbers = 0.33f;
		[SerializeField] private float pulseScale = 1.5f;

		[SerializeField] private Stat damageStat;

		[ComponentRef] private RandomStatModifier modify;
		[ComponentRef] private StatLoader statLoader;

		private IEnumerator SlotGo(SpinePlayer spinePlayer, TextMeshPro text, int finalValue, float delay)
		{
			spinePlayer.SetAnimation(slotStartState);

			// wait for a while before stopping
			yield return new WaitForSeconds(delay);

			spinePlayer.SetAnimation(slotStopState);
			text.text = finalValue.ToString();

			// also let's give it a warm pulse
			var currentTime = pulseScale;

			// The scale shrinks by one per second, so with pulseScale 1.5 the pulse lasts about
			// half a second before it is set back to 1.
			while (currentTime > 1)
			{
				text.transform.localScale = Vector2.one * currentTime;
				currentTime -= Time.deltaTime;
				yield return null;
			}

			text.transform.localScale = Vector2.one;
		}

		private IEnumerator StartSlotCoroutines()
		{
			// Digit split for damage 347: hundreds 3, tens (347-300)/10 = 4, ones 347-300-40 = 7.
			// A value of 1000 or more puts more than one digit in the hundreds text, e.g. 1234
			// gives 12.
			var damage = statLoader.Get(damageStat).IntValue;
			var hundreds = damage / 100;
			var tens = (damage - hundreds * 100) / 10;
			var ones = damage - hundreds * 100 - tens * 10;

			hologramSpinePlayer.SetAnimation(hologramStartState);
			StartCoroutine(SlotGo(onesSpinePlayer, onesText, ones, delayBetweenNumbers));
			StartCoroutine(SlotGo(tensSpinePlayer, tensText, tens, delayBetweenNumbers * 2));
			// Only the hundreds reel is awaited because it has the longest delay, so the hologram
			// stop plays after all three reels have stopped.
			yield return StartCoroutine(SlotGo(hundredsSpinePlayer, hundredsText, hundreds, delayBetweenNumbers * 3));

			hologramSpinePlayer.SetAnimation(hologramStopState);
		}

		private void OnDone()
		{
			if (NetworkServer.active)
			{
				// Clients run OnDone with the server inactive, so they start their reels without
				// relaying the event again.
				RpcOnDone();
			}

			StartCoroutine(StartSlotCoroutines());
		}

		[ClientRpc]
		private void RpcOnDone()
		{
			OnDone();
		}

		private void LateUpdate()
		{
			uiRoot.transform.up = Vector2.up;
		}

		private void OnEnable()
		{
			modify.OnDone += OnDone;
		}

		private void OnDisable()
		{
			modify.OnDone -= OnDone;
		}
	}
}
