/*
 * Data object holding an in-app product's name, icon and disabled flag in serialized fields,
 * exposed only through read-only properties.
 */
using Assets.Scripts.Utilities;
using UnityEngine;

namespace Assets.Scripts.InAppPurchase
{
    public class ProductDefinition : DJScriptableObject
    {
        [SerializeField] private string iapName;
        [SerializeField] private Sprite icon;
        [SerializeField] private bool disabled;

        public bool Disabled { get { return disabled; } }
        public string IapName { get { return iapName; } }
        public Sprite Icon { get { return icon; } }
    }
}
