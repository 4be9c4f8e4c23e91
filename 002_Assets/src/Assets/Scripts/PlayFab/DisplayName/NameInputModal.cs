/*
 * Popup component for entering a display name: it forwards the typed text to DisplayNameController
 * and shows the error messages that the controller sends back.
 */
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using RalneVia;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.PlayFab.DisplayName {
    public class NameInputModal : DJBehaviour {
        [SerializeField] private Button confirmationButton;
        [SerializeField] private LocalizedTextSetter descriptionText;
        [SerializeField] private TMP_InputField textInput;

        [SingletonRef] private DisplayNameController nameController;

        public void UpdateDescriptionTextWithError(ContentId error) {
            descriptionText.ContentId = error;
        }

        public void ValidateName() {
            // Uses the injected controller when present; otherwise it hands the call to
            // Singletons.Depend.
            if (nameController != null) {
                nameController.ValidateName(textInput.text);
            }
            else {
                Singletons.Depend<DisplayNameController>(controller => controller.ValidateName(textInput.text));
            }
        }
    }
}
