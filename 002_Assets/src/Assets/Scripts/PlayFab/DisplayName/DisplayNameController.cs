/*
 * Singleton that makes sure the client player has a title display name. When the cached name is
 * empty, it queues the name popup and keeps its NameInputModal. The modal sends the typed name
 * back through ValidateName to PlayFab. Success updates the cached name and the localized
 * placeholder and hides the popup; a failure shows an error message in the modal.
 */
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles;
using Assets.Scripts.Metagame;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.Utilities;
using RalneVia;
using RalneVia.SingletonSystem;
using RalneVia.Utils;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;

namespace Assets.Scripts.PlayFab.DisplayName {
    public class DisplayNameController : DJBehaviour, Singleton {
        [SerializeField] [Space]
        [Header("Localization")]
        private ContentId fallbackErrorMessage;

        [SerializeField] private ErrorCodeMessages errorCodes;
        [SerializeField] private PlaceholderId playerNameId;

        [SerializeField] [Space]
        [Header("Modal Related")]
        private PopupID popupId;

        [SingletonRef] private LocalizationManager localization;
        private NameInputModal nameModal;

        protected override void Awake() {
            base.Awake();
            Singletons.Register(this);
        }

        public void ShowDisplayNamePromptIfNeeded() {
            // ClientPlayerLoader.Player must already be loaded, because the check reads its
            // account info directly.
            if (RalneVia.Utils.StringExtensions.IsNullOrEmpty(ClientPlayerLoader.Player.AccountInfo.TitleInfo.DisplayName)) {
                ShowNameModal();
            }
        }

        private void ShowNameModal() {
            Singletons.Depend<PopupManager>(manager => {
                // nameModal stays null until the popup is actually shown, and errors that arrive
                // before then are not displayed.
                manager.QueuePopup(popupId, popup => { nameModal = popup.GetComponent<NameInputModal>(); });
            });
        }

        public void ValidateName(string name) {
            UpdateUserTitleDisplayNameRequest request = new UpdateUserTitleDisplayNameRequest {
                DisplayName = name
            };

            PlayFabClientAPI.UpdateUserTitleDisplayName(
                request,
                OnNameChangeSuccess,
                OnPlayFabError,
                null
            );
        }

        private void OnNameChangeSuccess(UpdateUserTitleDisplayNameResult result) {
            ClientPlayerLoader.Player.AccountInfo.TitleInfo.DisplayName = result.DisplayName;
            // The old replacement is removed before the new one is registered. The new provider
            // returns the name PlayFab accepted, not the typed text.
            localization.UnregisterReplacement(playerNameId);
            localization.RegisterReplacement(playerNameId, () => result.DisplayName);
            localization.OnReplacementChanged(playerNameId);
            Singletons.Depend<PopupManager>(manager => manager.HidePopup(popupId));
        }

        private void OnPlayFabError(PlayFabError error) {
            // The three name-related codes map to their own messages through errorCodes, which
            // yields ContentId.Empty for a code with no entry. Any other error shows the fallback
            // message.
            switch (error.Error) {
                case PlayFabErrorCode.InvalidParams:
                case PlayFabErrorCode.NameNotAvailable:
                case PlayFabErrorCode.ProfaneDisplayName:
                    if (nameModal != null)
                        nameModal.UpdateDescriptionTextWithError(errorCodes.GetErrorMessage(error.Error));
                    break;
                default:
                    Debug.Log("Some unplanned error was encountered when setting name.");
                    if (nameModal != null)
                        nameModal.UpdateDescriptionTextWithError(fallbackErrorMessage);
                    break;
            }
        }

        private void OnDestroy() {
            if (!App.Closing) {
                Singletons.Remove<DisplayNameController>();
            }
        }

        private void QueueNameModal(PopupManager manager) {
            manager.QueuePopup(popupId, popup => { nameModal = popup.GetComponent<NameInputModal>(); });
        }

        private void StoreNameModal(GameObject popup) {
            nameModal = popup.GetComponent<NameInputModal>();
        }
    }
}
