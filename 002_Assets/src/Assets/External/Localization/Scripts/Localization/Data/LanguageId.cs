/*
 * Asset whose name is a culture name, such as en-US, paired with the content id of that language's
 * display name.
 */
using Assets.Scripts.Utilities;
using UnityEngine;

namespace Assets.External.Localization.Scripts.Localization.Data
{
    [CreateAssetMenu(fileName = "LanguageId", menuName = "Data/Localization/LanguageId")]
    public class LanguageId : DJScriptableObject
    {
        public ContentId LanguageName;
    }
}
