/*
 * Holds loaded localization data: content per culture, plus string-keyed lookups for content ids,
 * languages and placeholders, and the placeholder ids used by each content id. Plain containers
 * with no logic.
 */
using System.Collections.Generic;
using System.Globalization;
using Assets.External.Localization.Scripts.Localization.Data;

namespace Assets.External.Localization.Scripts.Localization.Core
{
	public class LocalizationDb
	{
		/// <summary>
		/// Keyed by culture, then by content id; unlike the other maps it starts null until
		/// assigned.
		/// </summary>
		public Dictionary<CultureInfo, Dictionary<ContentId, LocalizedContent>> LocalizedContentDb;
		public Dictionary<string, ContentId>          AllContentIds = new Dictionary<string, ContentId>();

		public Dictionary<string, LanguageEntry>     AllLanguages           = new Dictionary<string, LanguageEntry>();
		public Dictionary<string, PlaceholderId>      AllPlaceholders       = new Dictionary<string, PlaceholderId>();

		public Dictionary<ContentId, PlaceholderId[]> ContentIdToPlaceholders = new Dictionary<ContentId, PlaceholderId[]>();
	}

	/// <summary>
	/// Pairs a language id with the CultureInfo used to pick its content table.
	/// </summary>
	public class LanguageEntry
	{
		public LanguageId  LanguageId;
		public CultureInfo Culture;

		public LanguageEntry(LanguageId languageId, CultureInfo culture)
		{
			LanguageId = languageId;
			Culture    = culture;
		}
	}
}
