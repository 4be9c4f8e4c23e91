/*
 * Builds one button per configured language, marks the chosen one with the selected sprite, and
 * tells the LocalizationManager to switch to it. In Awake it instantiates the entries, localizes
 * each label with the language's name, and selects the entry matching the manager's current
 * culture, falling back to the first.
 */
using System.Collections.Generic;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;
using RalneVia;
using UnityEngine;
using Assets.Scripts.UI.NestedUIFramework;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    public partial class LanguageSelectionUi : DJBehaviour
    {
        [SerializeField] private GameObject languageSelectionEntryPrefab;
        [SerializeField] private Transform parent;
        [SerializeField] private Sprite selectedSprite;
        [SerializeField] private Sprite unselectedSprite;
        [SerializeField] private LanguageId[] languages;
        [SingletonRef] private LocalizationManager manager;

        private List<LanguageEntry> allEntries = new List<LanguageEntry>();
        
        /// <summary>
        /// Pairs a button with its language so Select can reset every button's sprite and report
        /// the picked language.
        /// </summary>
        public class LanguageEntry
        {
            public Button Button;
            public LanguageId Language;

            public LanguageEntry(Button button, LanguageId language)
            {
                Button = button;
                Language = language;
            }
        }

        private void Select(LanguageEntry newEntry)
        {
            foreach (var entry in allEntries)
            {
                entry.Button.image.sprite = unselectedSprite;
            }
            
            newEntry.Button.image.sprite = selectedSprite;
            
            // Passes the LanguageId asset's name, the same value Awake compares with
            // CurrentCulture.Name.
            manager.SetCurrentLanguage(newEntry.Language.name);
        }

        protected override void Awake()
        {
            base.Awake();

            LanguageEntry starterEntry = null;
            
            foreach (LanguageId id in languages)
            {
                var entry = Instantiate(languageSelectionEntryPrefab, parent);
                var textWrapper = entry.GetComponent<TextWrapper>();

                textWrapper.Text.GetComponent<LocalizedTextSetter>().ContentId = id.LanguageName;

                var button = entry.GetComponent<ButtonWrapper>().Button;

                // lEntry is declared inside the loop, so each click listener captures its own
                // entry.
                var lEntry = new LanguageEntry(button, id);
                
                allEntries.Add(lEntry);
                
                button.onClick.AddListener(() => Select(lEntry));

                // The first entry is taken as a fallback and replaced by any entry whose name
                // matches; if several match, the last one wins.
                if (starterEntry == null || id.name == manager.CurrentCulture.Name)
                {
                    starterEntry = lEntry;
                }
            }
            
            // Fails only when languages is empty.
            Assert(starterEntry != null);
            
            Select(starterEntry);
        }
    }
}
