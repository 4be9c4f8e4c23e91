/*
 * Stat asset created from the Data menu. Its icon is the sprite from its atlas reference.
 */
using UnityEngine;
using Assets.Scripts.Utilities;

namespace Assets.Scripts.Battles.Stats
{
    [CreateAssetMenu(menuName = "Data/Stat")]
    public class Stat : DJScriptableObject
    {
        public Sprite Icon => reference.Sprite;

        [SerializeField] private SpriteAtlasses.SpriteAtlasReference reference;
    }
}
