/*
 * Queues localized messages and shows them one at a time in a pop-up. ShowMessage copies the
 * placeholders into a new entry and enqueues it. Whenever no display coroutine is running, Update
 * dequeues the next entry and starts one. That coroutine sets the text, plays the show animation,
 * waits, plays the hide animation and then clears messageRoutine so the next entry can start.
 * ForceHide stops the current message but leaves the queue untouched.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using RalneVia;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.UI;

namespace Assets.Scripts.Battles.MessagePopUp
{
	/// <summary>
	/// Shows queued localized messages one after another in a pop-up.
	/// </summary>
	public class MessagePopUp : DJBehaviour, RalneVia.SingletonSystem.Singleton
	{
		[SerializeField]
		private LocalizedTextSetter message;

		[SerializeField]
		private VerticalTextFit verticalTextFit;

		[SerializeField]
		private Animator messageAnimator;

		private Queue<MessageEntry> messageQueue = new Queue<MessageEntry>();
		/// <summary>
		/// Null while no message is showing; Update uses it as the busy flag.
		/// </summary>
		private Coroutine messageRoutine;

		private class MessageEntry
		{
			public ContentId ContentId;
			public PlaceholderMap LocalPlaceholders;
			public float TimeBeforeHiding;
			public float VerticalTextFitRatio;
			public bool Immediate;

			public MessageEntry(ContentId contentId, PlaceholderMap localPlaceholders, float timeBeforeHiding, float verticalTextFitRatio, bool immediate)
			{
				ContentId = contentId;
				LocalPlaceholders = localPlaceholders;
				TimeBeforeHiding = timeBeforeHiding;
				VerticalTextFitRatio = verticalTextFitRatio;
				Immediate = immediate;
			}
		}

		protected override void Awake()
		{
			base.Awake();
			Singletons.Register<MessagePopUp>(this);
		}
		
		private void OnDestroy()
		{
			if (!App.Closing)
				Singletons.Remove<MessagePopUp>();
		}

		public void ShowMessage(ContentId content, PlaceholderMap localPlaceholders, float timeBeforeHiding, float verticalTextFitRatio = 0.7f, bool immediate = false)
		{
			// Does nothing while a server is active, which includes a host.
			if (NetworkServer.active)
				return;

			PlaceholderMap placeholders = null;
			if (localPlaceholders != null)
			{
				// Copies the map so that later changes to the caller's map leave the queued entry
				// unchanged; the value functions are only evaluated when the text is localized.
				placeholders = new PlaceholderMap();
				foreach (KeyValuePair<PlaceholderId, System.Func<object>> pair in localPlaceholders)
				{
					placeholders[pair.Key] = pair.Value;
				}
			}

			MessageEntry entry = new MessageEntry(content, placeholders, timeBeforeHiding, verticalTextFitRatio, immediate);
			messageQueue.Enqueue(entry);
		}

		private void Update()
		{
			// Starts at most one message per frame.
			if (messageRoutine == null && messageQueue.Count > 0)
				messageRoutine = StartCoroutine(ShowMessage(messageQueue.Dequeue()));
		}

		/// <summary>
		/// Re-runs localization for the message currently set, picking up changed placeholder
		/// values.
		/// </summary>
		public void UpdateMessage()
		{
			message.OnUpdateLocalization();
		}

		private IEnumerator ShowMessage(MessageEntry entry)
		{
			if (entry.LocalPlaceholders != null)
				message.LocalPlaceholderMap = entry.LocalPlaceholders;
			else
				message.LocalPlaceholderMap.Clear();

			verticalTextFit.Ratio = entry.VerticalTextFitRatio;
			message.ContentId = entry.ContentId;

			// Trigger animation
			messageAnimator.SetBool("show", true);
			// Immediate entries go straight to the MessageImmediate state instead of playing the
			// show animation.
			if (entry.Immediate)
				messageAnimator.Play("MessageImmediate");
			else
				messageAnimator.Play("MessageShow");

			yield return new WaitForSeconds(entry.TimeBeforeHiding);

			// Trigger hide animation
			messageAnimator.SetBool("show", false);
			messageAnimator.Play("MessageHide");
			// Lets Update start the next queued entry on a following frame, while the hide
			// animation plays.
			messageRoutine = null;
		}

		/// <summary>
		/// Messages still in the queue start again on the next Update.
		/// </summary>
		public void ForceHide()
		{
			if (messageRoutine != null)
			{
				StopCoroutine(messageRoutine);
				messageRoutine = null;
			}

			messageAnimator.SetBool("show", false);
			messageAnimator.Play("MessageHide");
		}
	}
}
