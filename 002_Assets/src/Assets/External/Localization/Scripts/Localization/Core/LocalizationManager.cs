/*
 * Loads every localization table from Resources at startup into a per-culture lookup, and turns
 * content ids into display strings for the selected culture. Awake sets the shared static ids,
 * builds the database through InitDb, then picks a language from PlayerPrefs or the system
 * culture. Text is stored as a parsed list of nodes. Rendering walks those nodes, fills
 * placeholders from a per-call map first and a global getter table second, and recurses into
 * referenced content. Listeners registered per content id are called when the language switches
 * and, through onReplacementChangeMap, whenever a global placeholder they use reports a change.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.Extensions;
using RalneVia;
using RalneVia.DJLogging;
using RalneVia.SingletonSystem;
using RalneVia.Utils;
using HeliumMetagame.DataModels;
using UnityEngine;
using Object = UnityEngine.Object;
using System.Text;

namespace Assets.External.Localization.Scripts.Localization.Core
{
    /// <summary>
    /// Registered as a singleton and kept across scene loads. Every lookup goes through the
    /// database built in Awake, so calls made before Awake find the database field still null.
    /// </summary>
    public class LocalizationManager : DJBehaviour, Singleton
    {
        public const bool TestingLocalization = false;

        [SerializeField] private ContentId emptyStringId;
        [SerializeField] private ContentId dynamicContentId;

        [SerializeField] private PlaceholderId hoursPlaceholderId;
        [SerializeField] private PlaceholderId minutesPlaceholderId;
        [SerializeField] private PlaceholderId secondsPlaceholderId;
        [SerializeField] private PlaceholderId dynamicId;

        /// <summary>
        /// Raised only after the database is built and the update event has fired; the culture is
        /// chosen later in Awake.
        /// </summary>
        public bool InitDone = false;
        
        /// <summary>
        /// Global placeholder getters, at most one per placeholder. They are consulted only when a
        /// render call's local map lacks the placeholder.
        /// </summary>
        private Dictionary<PlaceholderId, Func<object>> placeholderKeyToGetter = new Dictionary<PlaceholderId, Func<object>>();
        /// <summary>
        /// Listener callbacks per placeholder. A callback appears once for each occurrence of the
        /// placeholder in each content id it was registered for.
        /// </summary>
        private Dictionary<PlaceholderId, List<Action>> onReplacementChangeMap = new Dictionary<PlaceholderId, List<Action>>();

        private CultureInfo currentCulture;
        public CultureInfo CurrentCulture
        {
            get
            {
                // Before SetCurrentLanguage runs, this falls back to the system culture, which
                // only renders if a localization table was loaded for that exact culture.
                if (currentCulture == null)
                {
                    LogError($"Current Culture was not set! Defaulting to {CultureInfo.CurrentCulture}");
                    return CultureInfo.CurrentCulture;
                }
                else
                {
                    return currentCulture;
                }
            }
            private set { currentCulture = value; }
        }

        private LocalizationDb database;

        #region LocalizationDb Helper Properties


        /// <summary>
        /// The outer key is the culture and the inner key the content id. It is filled only for
        /// cultures that have both a LanguageId asset and a localization TextAsset.
        /// </summary>
        private Dictionary<CultureInfo, Dictionary<ContentId, LocalizedContent>> LocalizedContentDb =>
            database.LocalizedContentDb;
        private Dictionary<string, ContentId> AllContentIds => database.AllContentIds;
        private Dictionary<string, LanguageEntry> AllLanguages => database.AllLanguages;
        private Dictionary<string, PlaceholderId> AllPlaceholders => database.AllPlaceholders;
        private Dictionary<ContentId, PlaceholderId[]> ContentIdToPlaceholders => database.ContentIdToPlaceholders;

        #endregion


        /// <summary>
        /// PlayerPrefs key that stores the culture name, such as en-US, so the choice survives
        /// restarts.
        /// </summary>
        private string languageKey = "language-key";

        private float languageCheckCooldown = 1;
        private float curLanguageCheckCooldown;

        /// <summary>
        /// An unknown language name falls back to en-US, which must itself exist among the
        /// LanguageId assets or the indexer throws. The resolved culture name is saved before the
        /// switch, and OnUpdateLanguage then tells registered listeners to refresh.
        /// </summary>
        public void SetCurrentLanguage(string language)
        {
            CultureInfo culture;
            if (AllLanguages.TryGetValue(language, out LanguageEntry languageEntry))
            {
                culture = languageEntry.Culture;
            }
            else
            {
                LogError("Error while switching to language '%', defaulting to 'en-US.", language);
                culture = AllLanguages["en-US"].Culture;
            }

            // culture.ToString() yields the culture name, the same string the languages are keyed
            // by, so the saved value resolves on the next start.
            PlayerPrefs.SetString(languageKey, culture.ToString());
            
            CurrentCulture = culture;

            OnUpdateLanguage.Fire();
        }

        private event Action OnUpdateLanguage;

        public Sprite GetLocalizedImage(ContentId id)
        {
            // Both indexers throw on a missing culture or id, and the cast requires the stored
            // entry to be a LocalizedImage.
            return ((LocalizedImage)LocalizedContentDb[CurrentCulture][id]).Image;
        }

        /// <summary>
        /// Builds the string node by node. Static text is copied, placeholders are resolved through
        /// GetCallbackFromPlaceholder, and content references recurse with the same local map and
        /// format override. A placeholder with no getter, or whose getter returns null, contributes
        /// an empty string.
        /// </summary>
        public string GetLocalizedTextString(
            ContentId id,
            Dictionary<PlaceholderId, Func<object>> localPlaceholderMap = null,
            string numberFormatOverride = "")
        {
            StringBuilder builder = new StringBuilder();
            
            LocalizedTextMeta meta = GetLocalizedTextMeta(id, localPlaceholderMap, numberFormatOverride);

            foreach (LocalizedTextNode node in meta.LocalizedText.TextNodes)
            {
                switch (node.NodeType)
                {
                    case TextNodeType.StaticText:
                        builder.Append(node.Text);
                        break;
                    case TextNodeType.Placeholder:
                        PlaceholderId placeholder = GetPlaceholderFromString(node.Text);
                        string replacementText = string.Empty;
                        
                        Func<object> getterCallback = GetCallbackFromPlaceholder(placeholder, localPlaceholderMap);

                        if (getterCallback != null)
                        {
                            object replacement = getterCallback();

                            if (replacement == null)
                            {
                                replacementText = string.Empty;
                            }
                            else
                            {
                                // Any IFormattable counts as a number here, so ints, floats and
                                // DateTime values go through culture formatting; everything else
                                // uses ToString().
                                IFormattable replacementAsNumber = AsNumber(replacement);
                                if (replacementAsNumber != null)
                                {
                                    // The placeholder asset's own format wins, and the override
                                    // applies only when the asset has none. Example: value 1234,
                                    // no asset format, override "N0" and culture en-US give
                                    // "1,234". With both empty the format is "", which the number
                                    // types treat as their general format.
                                    string fmt = placeholder.NumberFormat.IsNullOrEmpty()
                                        ? numberFormatOverride
                                        : placeholder.NumberFormat;
                                    
                                    replacementText = GetLocalizedStringFromNumber(replacementAsNumber, fmt);
                                }
                                else
                                {
                                    replacementText = replacement.ToString();
                                }
                            }
                        }
                        builder.Append(replacementText);
                        break;
                    case TextNodeType.ContentPlaceholder:
                        // Throws if the referenced key has no ContentId asset.
                        ContentId contentId = AllContentIds[node.Text];
                        builder.Append(GetLocalizedTextString(contentId, localPlaceholderMap, numberFormatOverride));
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            return builder.ToString();
        }

        public string GetLocalizedTextString(LocalizedTextMeta meta)
        {
            // Re-renders from the stored id rather than meta.LocalizedText, so the culture current
            // at call time decides the text.
            return GetLocalizedTextString(meta.ContentId, meta.LocalPlaceholderMap, meta.NumberFormatOverride);
        }

        public PlaceholderId GetPlaceholderFromString(string placeholderName)
        {
            return AllPlaceholders.VGet(placeholderName);
        }

        /// <summary>
        /// Looks up the parsed text for the current culture and bundles it with the render
        /// arguments, so GetLocalizedTextString(meta) can rebuild the string later with the same
        /// arguments. The cast fails for entries that are not text.
        /// </summary>
        public LocalizedTextMeta GetLocalizedTextMeta(
            ContentId id,
            Dictionary<PlaceholderId, Func<object>> localPlaceholderMap = null, 
            string numberFormatOverride = "")
        {
            LocalizedText content = (LocalizedText)LocalizedContentDb.VGet(CurrentCulture).VGet(id);
            return new LocalizedTextMeta(content, id, localPlaceholderMap, numberFormatOverride);
        }

        public Func<object> GetCallbackFromPlaceholder(PlaceholderId placeholder, Dictionary<PlaceholderId, Func<object>> localPlaceholderMap)
        {
            // If it isn't in the local one we try the global.
            if (localPlaceholderMap == null || !localPlaceholderMap.TryGetValue(placeholder, out Func<object> getter))
            {
                // Returns null when neither map has the placeholder; GetLocalizedTextString then
                // renders an empty string.
                return placeholderKeyToGetter.TryGetValue(placeholder, out getter) ? getter : null;
            }

            return getter;
        }

        /// <summary>
        /// The N0 default applies only to direct calls, because GetLocalizedTextString always
        /// passes its resolved format, even an empty one.
        /// </summary>
        public string GetLocalizedStringFromNumber<T>(T number, string fmt = "N0") where T : IFormattable
        {
            return number.ToString(fmt, CurrentCulture);
        }

        public IFormattable AsNumber(object obj)
        {
            return obj as IFormattable;
        }

        public ContentId GetContentId(string id)
        {
            return AllContentIds.VGet(id, $"Couldn't find ContentId.");
        }

        /// <summary>
        /// The callback joins the language-change event and, for content with placeholders, the
        /// list of every placeholder it uses, so OnReplacementChanged for any of them calls it. A
        /// placeholder that appears twice in the text adds the callback twice. HasPlaceholders and
        /// ContentIdToPlaceholders are filled by InitDb, so the database must be built first.
        /// </summary>
        public void RegisterListener(ContentId contentId, Action callback)
        {
            OnUpdateLanguage += callback;
            if (contentId.HasPlaceholders)
            {
                PlaceholderId[] ids = ContentIdToPlaceholders[contentId];
                foreach (PlaceholderId id in ids)
                {
                    if (!onReplacementChangeMap.TryGetValue(id, out List<Action> listeners))
                    {
                        listeners = new List<Action>();
                        onReplacementChangeMap[id] = listeners;
                    }
                    listeners.Add(callback);
                }
            }
        }

        /// <summary>
        /// Mirrors RegisterListener. List.Remove drops one occurrence per placeholder entry, which
        /// matches the one add per entry.
        /// </summary>
        public void UnregisterListener(ContentId contentId, Action callback)
        {
            OnUpdateLanguage -= callback;
            if (contentId.HasPlaceholders)
            {
                PlaceholderId[] ids = ContentIdToPlaceholders[contentId];
                foreach (PlaceholderId id in ids)
                {
                    onReplacementChangeMap[id].Remove(callback);
                }
            }
        }

        /// <summary>
        /// Fires each listener of one placeholder. RegisterReplacement creates the list, so a
        /// registered placeholder always has one, even if it is empty.
        /// </summary>
        public void OnReplacementChanged(PlaceholderId id)
        {
            List<Action> callbacks = onReplacementChangeMap.VGet(id);
            foreach (Action callback in callbacks)
            {
                callback.Fire();
            }
        }

        /// <summary>
        /// Only one global getter per placeholder is allowed, checked by assertion. The listener
        /// list is created here if absent, so later change notifications find it.
        /// </summary>
        public void RegisterReplacement(PlaceholderId id, Func<object> callback)
        {
            Assert(!placeholderKeyToGetter.ContainsKey(id), "You cannot have multiple getters for the same global placeholder.");

            if (!onReplacementChangeMap.ContainsKey(id))
            {
                onReplacementChangeMap.Add(id, new List<Action>());
            }

            placeholderKeyToGetter[id] = callback;
        }

        public void RegisterReplacement(PlaceholderId id, DirtyValue value)
        {
            // The value's AsSerializable method becomes the getter, and each change of the value
            // notifies that placeholder's listeners.
            RegisterReplacement(id, (Func<object>)value.AsSerializable);
            value.OnChanged.Add(() => { OnReplacementChanged(id); }, this);
        }

        public void UnregisterReplacement(PlaceholderId id)
        {
            // Removes only the getter; renders then show an empty string for the placeholder
            // unless a local map supplies it.
            placeholderKeyToGetter.Remove(id);
        }

        /// <summary>
        /// Static and independent of manager state. Ids, placeholders and languages are keyed by
        /// asset name. Each language asset name must be a valid culture name, since new CultureInfo
        /// throws otherwise. Each localization TextAsset must be named after a LanguageId; any
        /// other asset is logged and skipped.
        /// </summary>
        public static LocalizationDb InitDb()
        {
            LocalizationDb db = new LocalizationDb();
            
            db.LocalizedContentDb = new Dictionary<CultureInfo, Dictionary<ContentId, LocalizedContent>>();
            db.AllContentIds =
                Resources.LoadAll<ContentId>("Localization/ContentIds")
                    .ToDictionary(key => key.name, value => value);
            db.AllPlaceholders =
                Resources.LoadAll<PlaceholderId>("Localization/PlaceholderIds")
                    .ToDictionary(key => key.name, value => value);
            db.AllLanguages =
                Resources.LoadAll<LanguageId>("Localization/LanguageIds")
                    .ToDictionary(key => key.name, value => new LanguageEntry(value, new CultureInfo(value.name)));

            foreach (TextAsset localization in Resources.LoadAll<TextAsset>("Localization/Localizations").ToArray())
            {
                CultureInfo culture = null;
                if (db.AllLanguages.TryGetValue(localization.name, out LanguageEntry languageEntry))
                {
                    culture = languageEntry.Culture;
                }
                else
                {
                    DJLog.LogError("Unable to find a language ID for culture %.", localization.name);
                    continue;
                }

                db.LocalizedContentDb.Add(culture, new Dictionary<ContentId, LocalizedContent>());

                // Lines are split on \n only, so a line holding just \r, a blank line in a CRLF
                // file, is skipped below.
                string[] lines = localization.text.Split('\n');
                foreach (string line in lines)
                {
                    // Skip empty and comments.
                    if (line.IsNullOrEmpty() || line == "\r" || line[0] == '#')
                    {
                        continue;
                    }

                    // Format: 'key,textValue,imagePath
                    List<string> keyValue = line.SplitNonEscaped(',');
                    // Each line needs at least three fields, even if the text or the image path is
                    // empty, or the indexing throws. The key must name an existing ContentId.
                    string key = keyValue[0];
                    string text = keyValue[1];
                    string imagePath = keyValue[2];

                    ContentId contentId = db.AllContentIds[key];

                    LocalizedContent content = null;

                    if (text.IsNullOrEmpty() == false)
                    {
                        string keyText = text;

                        List<string> placeholders = new List<string>();
                        List<LocalizedTextNode> textNodes = new List<LocalizedTextNode>();


                        // Each pass adds a static node, even an empty one, and then, unless the
                        // text has ended, one token node: a curly brace makes a Placeholder and a
                        // square bracket a ContentPlaceholder. For "Hi {Name}" that gives
                        // StaticText "Hi " and then Placeholder "Name".
                        for (int i = 0; i < keyText.Length; i++)
                        {
                            string staticText =keyText.GetUntilChar(ref i, false, out char cHitOpen, '{', '[');
                        
                            textNodes.Add(new LocalizedTextNode(staticText, TextNodeType.StaticText));

                            if (i >= keyText.Length) break;
                        
                            // Steps past the opening bracket so the token name starts at i.
                            i++;

                            TextNodeType type;
                        
                            if (cHitOpen == '{')
                            {
                                type = TextNodeType.Placeholder;
                            }
                            else if (cHitOpen == '[')
                            {
                                type = TextNodeType.ContentPlaceholder;
                            }
                            else
                            {
                                throw new Exception("cHitOpen value '" + cHitOpen + "' is not valid.");
                            }

                            // Reads the name up to either closing bracket; the asserts below check
                            // that the closer matches the opener.
                            string replacementOrContentKey = keyText.GetUntilChar(ref i, true, out char cHitClose, '}', ']');
                        
                            switch (type)
                            {
                                case TextNodeType.ContentPlaceholder:
                                    DJLog.Assert(cHitClose == ']', "In ContentId '%', expected to find a ']' after '%', but found '%'.", key, replacementOrContentKey, cHitClose);
                                    DJLog.Assert(replacementOrContentKey != key, "You cannot reference a ContentId within itself: %", key);
                                    break;
                                case TextNodeType.Placeholder:
                                    DJLog.Assert(cHitClose == '}', "In ContentId '%', expected to find a '}' after '%', but found '%'.", key, replacementOrContentKey, cHitClose);
                                    placeholders.Add(replacementOrContentKey);
                                    break;
                            }

                            textNodes.Add(new LocalizedTextNode(replacementOrContentKey, type));
                        }

                        content = new LocalizedText(textNodes.ToArray());

                        // The placeholder list is recorded once per ContentId, from the first
                        // culture whose text for that id has placeholders, and HasPlaceholders is
                        // set on the shared asset. A placeholder name missing from AllPlaceholders
                        // throws here.
                        if (placeholders.Count > 0 && !db.ContentIdToPlaceholders.ContainsKey(contentId))
                        {
                            contentId.HasPlaceholders = true;
                            PlaceholderId[] ids = placeholders.Select(p => db.AllPlaceholders[p]).ToArray();
                            db.ContentIdToPlaceholders.Add(contentId, ids);
                        }
                    }
                    else if (imagePath.IsNullOrEmpty() == false)
                    {
                        throw new NotImplementedException("We do not support localized images yet.");
                    }
                    else
                    {
                        throw new Exception("ContentId " + contentId.name + " had neither text nor an image path.");
                    }

                    Dictionary<ContentId, LocalizedContent> knownContent = db.LocalizedContentDb.VGet(culture);
                    // Duplicate keys within one culture keep the first definition and log the
                    // rest.
                    if (knownContent.ContainsKey(contentId))
                    {
                        DJLog.LogError("% is defined multiple times in %", contentId.name, culture.Name);
                    }
                    else
                    {
                        DJLog.Assert(content != null, "Conent for contentid % is null", contentId.name);
                        knownContent.Add(contentId, content);
                    }
                }
            }

            return db;
        }

        /// <summary>
        /// Rebuilds the whole database and notifies listeners; InitDone is raised only after both
        /// steps.
        /// </summary>
        public void InitLocalDb()
        {
            database = InitDb();
            
            OnUpdateLanguage.Fire();
            InitDone = true;
        }

        /// <summary>
        /// Static ids are assigned before the database load, so anything that reads ContentId.Empty
        /// or the PlaceholderId statics during setup sees them. The language is applied last
        /// because SetCurrentLanguage looks it up in the database.
        /// </summary>
        protected override void Awake()
        {
            ContentId.Empty = emptyStringId;
            ContentId.Dynamic = dynamicContentId;
            
            PlaceholderId.Hours = hoursPlaceholderId;
            PlaceholderId.Minutes = minutesPlaceholderId;
            PlaceholderId.Seconds = secondsPlaceholderId;
            PlaceholderId.Dynamic = dynamicId;

            InitLocalDb();

            Singletons.Register(this);
            DontDestroyOnLoad(gameObject);

            // Setup default content.
            string culture;
            if (PlayerPrefs.HasKey(languageKey))
            {
                culture = PlayerPrefs.GetString(languageKey);
            }
            else
            {
                // Without a saved choice the system culture name is tried, and SetCurrentLanguage
                // falls back to en-US if no LanguageId matches it.
                culture = CultureInfo.CurrentCulture.ToString();
            }
            SetCurrentLanguage(culture);
        }
    }
}
