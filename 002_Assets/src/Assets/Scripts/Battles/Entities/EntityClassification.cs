namespace Assets.Scripts.Battles.Entities
{
    using Utilities;
    using UnityEngine;

    // The kind of card an EntityId shows in the metagame, picked in the inspector.
    [CreateAssetMenu(fileName = "EntityClassification", menuName = "Data/Entities/EntityClassification")]
    public class EntityClassification : DJScriptableObject
    {
    }
}
