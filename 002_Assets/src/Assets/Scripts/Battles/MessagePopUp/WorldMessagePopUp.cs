/*
 * Shows localized messages at world positions using pooled objects. Start fetches the pool and
 * measures the length of the show animation by taking one object out and putting it back. It
 * registers the singleton only after that, so callers can't reach ShowMessage before the pool and
 * wait are ready. ShowMessage takes an object, sets its text and position, activates it and
 * triggers show; CleanUp waits the measured length, switches the animator to end and returns the
 * object to the pool.
 */
using System.Collections;
using UnityEngine;
using RalneVia;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Pooling;
using Assets.Scripts.Utilities;

namespace Assets.Scripts.Battles.MessagePopUp
{
	/// <summary>
	/// Manages pooling for world popup messages.
	/// </summary>
	public class WorldMessagePopUp : DJBehaviour, RalneVia.SingletonSystem.Singleton
	{
		[SerializeField]
		private PoolId worldMessagePoolId;

		private ObjectPoolQueue pool;

		private WaitForSeconds animationWaitForSeconds;

		private void Start()
		{
			pool = Singletons.Get<PoolManager>().GetPool(worldMessagePoolId);
			pool.ForceInit();

			// Retrieve the length of the world message shown animation
			GameObject testMessage = pool.DequeueGameObject();
			Animator testAnimator = testMessage.GetComponent<Animator>();
			float animationLength = AnimatorUtil.GetAnimationLength(testAnimator, "WorldSpaceMessageShow");
			// One WaitForSeconds is cached and shared by every CleanUp.
			animationWaitForSeconds = new WaitForSeconds(animationLength);
			pool.EnqueueGameObject(testMessage);

			Singletons.Register<WorldMessagePopUp>(this);
		}

		public void ShowMessage(ContentId content, Vector2 position)
		{
			GameObject messageObject = pool.DequeueGameObject();
			LocalizedTextSetter textSetter = messageObject.GetComponentInChildren<LocalizedTextSetter>();
			textSetter.ContentId = content;
			messageObject.transform.position = position;
			messageObject.SetActive(true);

			// Trigger animation
			Animator anim = messageObject.GetComponent<Animator>();
			anim.SetTrigger("show");
			// Each message gets its own cleanup coroutine, so several can be visible at once.
			StartCoroutine(CleanUp(anim));
		}

		private IEnumerator CleanUp(Animator anim)
		{
			// Wait for the animation to finish before returning to the pool
			yield return animationWaitForSeconds;
			// Resets show so a pooled object doesn't replay it with a stale trigger when it is
			// reused.
			anim.ResetTrigger("show");
			anim.SetTrigger("end");
			pool.EnqueueGameObject(anim.gameObject);
		}

		private void OnDestroy()
		{
			if (!App.Closing)
				Singletons.Remove<WorldMessagePopUp>();
		}
	}
}
