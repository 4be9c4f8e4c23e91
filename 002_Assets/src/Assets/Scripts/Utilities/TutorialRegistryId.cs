/*
 * Empty ScriptableObject asset type, created from the Data/TutorialRegistryId menu.
 */
namespace Assets.Scripts.Utilities
{
    using UnityEngine;

    [CreateAssetMenu(fileName = "TutorialRegistryId", menuName = "Data/TutorialRegistryId")]
    public class TutorialRegistryId : DJScriptableObject
    {
    }
}
