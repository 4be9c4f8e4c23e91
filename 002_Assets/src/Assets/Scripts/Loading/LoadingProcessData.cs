using UnityEngine;
using Assets.Scripts.Utilities;
using Assets.External.Localization.Scripts.Localization.Data;

namespace Assets.Scripts.Loading
{
    /// <summary>
    /// The tasks the LoadingScreen waits for during one loading process, and how it shows them.
    /// </summary>
    [CreateAssetMenu(fileName = "LoadingProcessData", menuName = "Data/Loading/LoadingProcessData")]
    public class LoadingProcessData : DJScriptableObject
    {
        [SerializeField]
        LoadingTaskId[] tasks = new LoadingTaskId[0];

        [SerializeField]
        ContentId titleOverride = default(ContentId);

        [SerializeField]
        bool showLoadingBar = true;

        public LoadingTaskId[] Tasks { get { return tasks; } }

        public ContentId TitleOverride { get { return titleOverride; } }

        public bool ShowLoadingBar { get { return showLoadingBar; } }
    }
}
