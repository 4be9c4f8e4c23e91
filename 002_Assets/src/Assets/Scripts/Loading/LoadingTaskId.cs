using UnityEngine;
using Assets.Scripts.Utilities;
using Assets.External.Localization.Scripts.Localization.Data;

namespace Assets.Scripts.Loading
{
    /// <summary>
    /// One task of a loading process; a LoadingBlocker completes it on the LoadingScreen.
    /// </summary>
    [CreateAssetMenu(fileName = "LoadingTaskId", menuName = "Data/Loading/LoadingTaskId")]
    public class LoadingTaskId : DJScriptableObject
    {
        [SerializeField]
        ContentId loadingBarContent = default(ContentId);

        public ContentId LoadingBarContent { get { return loadingBarContent; } }
    }
}
