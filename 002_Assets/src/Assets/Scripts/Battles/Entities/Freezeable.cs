/*
 * Freezes an entity for a given time. On the server, Freeze also lengthens the ability cooldown by
 * that time and mirrors the call to clients through RpcFreeze. One coroutine at a time shows the
 * freeze visual with its build animation. It counts the accumulated freeze time down and plays the
 * end animation once the time left falls under a threshold. It hides the visual when either the
 * freeze time or the ability cooldown runs out. The visual is created during bootstrap under the
 * visual object, turned to the ground direction and registered so that others can depend on it.
 */
namespace Assets.Scripts.Battles.Entities
{
	using UnityEngine.Networking;
	using Bootstrapping;
	using Bootstrapping.Data;
	using Towers;
	using Utilities.ComponentFiltering;
	using System.Collections;
	using UnityEngine;
	using External.Spine.DJExtensions;
	using Spine;

	[EntityTag]
	public partial class Freezeable : RalneVia.DJNetworkBehaviour, IBootstrappable
	{
#pragma warning disable 0649
		[SerializeField] private BootstrapId visualId;
		[SerializeField] private BootstrapId freezeVisualId;
		[SerializeField] private GameObject freezeVisualPrefab;
		private GameObject freezeVisual;

		[RalneVia.ComponentRef] private AbilityManager ability;
		[RalneVia.ComponentRef] private Enabler enabler;
#pragma warning restore 0649

		/// <summary>
		/// A new Freeze stops the running coroutine, but curFreezeTime is not reset, so leftover
		/// time adds up. For example, 2 seconds left plus Freeze(3) starts the new loop with 5.
		/// </summary>
		private Coroutine freezeCoroutine;
		private float curFreezeTime;

		[SerializeField] private float timeBeforeTriggerEndFreeze = 3;
		[SerializeField] private SpineAnimationState freezeBuildState;
		[SerializeField] private SpineAnimationState endFreezeState;
		private SpinePlayer spinePlayer;
		private SpineColouring spineColouring;
		private bool triggeredEndFreeze;

		public void Freeze( float time )
		{
			if( freezeCoroutine != null )
			{
				StopCoroutine( freezeCoroutine );
				freezeCoroutine = null;
			}

			freezeCoroutine = StartCoroutine( DoModification( time ) );
			if( NetworkServer.active )
			{
				RpcFreeze( time );
			}
		}

		[ClientRpc]
		private void RpcFreeze( float time )
		{
			Freeze( time );
		}

		private void ShowFreezeEffect()
		{
			enabler.SetActive( freezeVisual, true );

			if( spinePlayer != null )
			{
				spineColouring.color.a = 0;
				spinePlayer.SetAnimation( freezeBuildState );
				spineColouring.color.a = 1;
			}
		}

		private void PlayEndFreezeEffect()
		{
			triggeredEndFreeze = true;

			if( spinePlayer != null )
			{
				spinePlayer.SetAnimation( endFreezeState );
			}
		}

		private IEnumerator DoModification( float time )
		{
			triggeredEndFreeze = false;
			ShowFreezeEffect();

			curFreezeTime += time;
			if( NetworkServer.active )
			{
				ability.AddCooldown( time );
			}

			// The loop ends as soon as either the freeze time or the ability's cooldown reaches
			// zero.
			while( curFreezeTime > 0 && ability.CurCooldown > 0 )
			{
				curFreezeTime -= Time.deltaTime;

				// The smaller of the two remaining times is used. For example, with 4 seconds of
				// freeze left, TimeLeft at 2.5 and a threshold of 3, 2.5 is under 3, so the end
				// animation starts.
				float remainingFreezeTime = curFreezeTime < ability.TimeLeft ? curFreezeTime : ability.TimeLeft;

				// triggeredEndFreeze is reset at the start of each run, so the end animation plays
				// at most once per run.
				if( !triggeredEndFreeze && remainingFreezeTime < timeBeforeTriggerEndFreeze )
				{
					PlayEndFreezeEffect();
				}

				yield return null;
			}

			enabler.SetActive( freezeVisual, false );
			// Zeroed so that nothing carries over to the next Freeze after a run that ended on its
			// own.
			curFreezeTime = 0;

			freezeCoroutine = null;
		}

		public void Bootstrap( Bootstrapper boot )
		{
			boot.Depend( visualId, obj =>
			{
				freezeVisual = Instantiate( freezeVisualPrefab, obj.transform, false );

				GroundChecker groundChecker = GetComponent<GroundChecker>();
				// The enum's integer value scales Vector2.up, so a value of -1 turns the visual
				// upside down.
				freezeVisual.transform.up = Vector2.up * (int)groundChecker.Direction;

				spineColouring = freezeVisual.GetComponent<SpineColouring>();
				spinePlayer = freezeVisual.GetComponent<SpinePlayer>();
				boot.Register( freezeVisualId, freezeVisual );
			} );
		}
	}
}
