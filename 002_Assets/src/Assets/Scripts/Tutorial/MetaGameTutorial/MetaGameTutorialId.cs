/*
 * An empty scriptable asset whose instances serve as stage identities, compared with ==.
 */
using UnityEngine;
using Assets.Scripts.Utilities;

namespace Assets.Scripts.Tutorial.MetaGameTutorial
{
    [CreateAssetMenu(fileName = "MetaGameTutorialId", menuName = "Data/MetagameTutorialId")]
    public class MetaGameTutorialId : DJScriptableObject
    {

    } 
}
