/*
 * Asset type with no members; each created asset is its own tag.
 */
using UnityEngine;
using Assets.Scripts.Utilities;

namespace Assets.Scripts.Battles.Entities.Tagging {
    
    [CreateAssetMenu(fileName = "Tag", menuName = "Data/Tag")]
    public class Tag : DJScriptableObject {

    }
}
