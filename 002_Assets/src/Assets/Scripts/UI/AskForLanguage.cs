/*
 * Queues the language selection popup until a PlayerPrefs flag exists. Only HasKey is checked, so
 * the stored string's content is never read.
 */
using Assets.Scripts.UI.Popup;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class AskForLanguage : DJBehaviour
    {
        private const string AskedForLanguageKey = "asked-for-language";

        [SerializeField] private PopupID languageSelectionId;

        [SingletonRef] private PopupManager popup;
        
        private void Start()
        {
            if (!PlayerPrefs.HasKey(AskedForLanguageKey))
            {
                popup.QueuePopup(languageSelectionId);
                // Writing the key right after queuing means later Starts skip the popup.
                PlayerPrefs.SetString(AskedForLanguageKey, string.Empty);
            }
        }
    }
}
