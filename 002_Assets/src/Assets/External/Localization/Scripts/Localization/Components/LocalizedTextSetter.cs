/*
 * Puts the localized string for one content id into a TMP_Text or Unity Text on the same object,
 * and refreshes it when the LocalizationManager reports a change. Start registers a listener for
 * the current id; setting ContentId swaps the listener and flags a refresh that LateUpdate carries
 * out once while the component is active. OnUpdateLocalization builds the string from the local
 * placeholder map and the optional number format, and raises its events around the lookup. It does
 * nothing while NetworkServer is active.
 */
using System;
using System.Collections.Generic;
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.UI.Tags;
using Assets.Scripts.Utilities;
using RalneVia;
using RalneVia.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Assets.External.Localization.Scripts.Localization.Components
{
	public class LocalizedTextSetter : DJBehaviour
	{
		[SerializeField] private ContentId contentId;

		[SerializeField] private string numberFormatOverride;
		
		public PlaceholderMap LocalPlaceholderMap = new PlaceholderMap();
		
		public event Action                                                                            OnTextChange;
		public event Action<ContentId, Dictionary<PlaceholderId, Func<object>>, string> OnWillGetText;

		TMP_Text _text;
		/// <summary>
		/// Lazily fetched and cached; Unity's overloaded null check makes a destroyed component
		/// count as missing and be looked up again.
		/// </summary>
		public TMP_Text Text => _text == null ? _text = GetComponent<TMP_Text>() : _text;

		Text _unityText;
		public Text UnityText =>_unityText == null ? _unityText = GetComponent<Text>() : _unityText;

		[OptionalRef] TagDevelopmentOnly devOnly;
		[OptionalRef] TMP_InputField inputField;

		bool registered;
		bool update;
		bool initted;
		bool logged;
		string previousText;

		private LocalizationManager _localizationManager;

		/// <summary>
		/// Stays null and retries on each access until a LocalizationManager is registered in
		/// Singletons.
		/// </summary>
		LocalizationManager localizationManager
		{
			get
			{
				if (_localizationManager == null && Singletons.IsRegistered<LocalizationManager>())
				{
					_localizationManager = Singletons.Get<LocalizationManager>();
				}

				return _localizationManager;
			}
		}

		public ContentId ContentId
		{
			get => contentId;
			set
			{
				Assert(value != null,
					"You cannot set ContentId to null. You might have forgotten to set something in the Inspector. If you actually wanted to set it to null, clearing the text field, the right way to do this is setting the ContentId to the 'EmptyString' ContentId.");
				InitIfNotInitted();
				// Unregister must run while the old id is still stored, so the listener is removed
				// from that id and not the new one.
				Unregister();
				contentId = value;
				Register();
				update = true;
			}
		}

		public void OnUpdateLocalization()
		{
			if (!contentId)
			{
				return;
			}

			if (NetworkServer.active)
			{
				return;
			}

			InitIfNotInitted();

			try
			{
				OnWillGetText.Fire(contentId, LocalPlaceholderMap, numberFormatOverride);

				string textToSet = localizationManager.GetLocalizedTextString(contentId, LocalPlaceholderMap, numberFormatOverride);

				// previousText starts null, so the first non-null result always raises
				// OnTextChange; later calls raise it only when the string differs.
				if (textToSet != previousText)
				{
					OnTextChange.Fire();
					previousText = textToSet;
				}

				// A TMP_Text wins over a Unity Text when both are present.
				if (Text)
				{
					Text.SetText(textToSet);
				}
				else if (UnityText)
				{
					UnityText.text = textToSet;
				}
				else
				{
					Assert(false, "Text setter on % didn't have a TMP_Text or a Unity Text", gameObject.GetHierarchyPath());
				}
			}
			catch (System.Exception ex)
			{
				// Any exception from the handlers, lookup or text assignment is logged with the
				// hierarchy path and not rethrown.
				LogError("Localization exception on '%':\n%", gameObject.GetHierarchyPath(), ex);
			}
		}
		
		public void AddReplacementAndUpdate(PlaceholderId id, Func<object> callback)
		{
			LocalPlaceholderMap[id] = callback;
			OnUpdateLocalization();			
		}

		private void Register()
		{
			// The registered check stops a second listener when Start runs after the setter has
			// already registered.
			if (contentId != null && !registered && !NetworkServer.active)
			{
				localizationManager.RegisterListener(contentId, OnUpdateLocalization);

			}

			// Set even when no listener was added, so LateUpdate still allows refreshes for this
			// object.
			registered = true;
			update = true;
		}

		private void Unregister()
		{
			if (contentId != null && registered && localizationManager != null)
			{
				localizationManager.UnregisterListener(contentId, OnUpdateLocalization);
			}

			registered = false;
		}

		new void Start()
		{
			Register();
		}

		protected override void Awake()
		{
			InitIfNotInitted();
		}

		/// <summary>
		/// Lets the setter run base.Awake before Unity calls Awake, while keeping it to a single
		/// call.
		/// </summary>
		private void InitIfNotInitted()
		{
			if (initted)
			{
				return;
			}
			
			initted = true;

			base.Awake();
		}

		private void LateUpdate()
		{
			// When inactive the flag stays set, so the refresh happens on the first LateUpdate
			// after reactivation.
			if (isActiveAndEnabled && update && registered)
			{
				update = false;
				OnUpdateLocalization();
			}
		}

		private void OnDestroy()
		{
			// Removes the callback so the manager no longer calls this destroyed component.
			Unregister();
		}
	}
}
