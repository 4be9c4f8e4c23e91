using Assets.External.Localization.Scripts.Localization.Data;
using PlayFab;

namespace Assets.Scripts.Metagame.Authentication
{
    /// <summary>The localized message shown for a PlayFab login error.</summary>
    [System.Serializable]
    public class PlayFabLocalizedErrorEntry
    {
        public PlayFabErrorCode Error;
        public ContentId ContentId;
    }
}
