/*
 * One selectable value of a Setting; its asset name is what GameConfiguration saves, and
 * DisplayName is the localized label shown for it.
 */
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Utilities;
using UnityEngine;

namespace Assets.Scripts.Settings
{
    [CreateAssetMenu(fileName = "New SettingChoice", menuName = "Data/Settings/Setting Choice")]
    public class SettingChoice : DJScriptableObject
    {
        [SerializeField] private ContentId displayName = null;
        public ContentId DisplayName { get { return displayName; } }
    }
}
