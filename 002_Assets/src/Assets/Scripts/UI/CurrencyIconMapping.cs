/*
 * Maps currency definitions to icon sprites through an array edited in the inspector, and looks
 * them up with a linear scan.
 */
using System;
using Assets.Scripts.Metagame;
using Assets.Scripts.Utilities;
using UnityEngine;

namespace Assets.Scripts.UI
{
    [Serializable]
    public class CurrencyMapping
    {
        public CurrencyDefinition CurrencyDefinition;
        public Sprite CurrencySprite;
    }

    [CreateAssetMenu(fileName = "CurrencyIconMapping", menuName = "Data/CurrencyIconMapping/CurrencyMapping")]
    public class CurrencyIconMapping : DJScriptableObject
    {
        [SerializeField] private CurrencyMapping[] CurrencyMapping;

        /// <summary>
        /// Returns the sprite of the first entry whose definition equals the argument, so the
        /// earlier of two duplicate entries wins. Returns null when no entry matches.
        /// </summary>
        public Sprite GetIcon(CurrencyDefinition currencyType)
        {
            Sprite sprite = null;

            foreach (CurrencyMapping mapping in CurrencyMapping)
            {
                if (mapping.CurrencyDefinition == currencyType)
                {
                    sprite = mapping.CurrencySprite;
                    break;
                }
            }

            return sprite;
        }
    }
}
