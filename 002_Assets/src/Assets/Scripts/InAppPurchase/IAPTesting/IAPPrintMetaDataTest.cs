/*
 * Debug hook: in debug builds, pressing the configured key has the ItemShop print product metadata
 * through its PurchasingController.
 */
using RalneVia;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.InAppPurchase.IAPTesting
{
    public class IAPPrintMetaDataTest : DJBehaviour
    {
        [ComponentRef] private ItemShop shop;

        [SerializeField] private KeyCode key;
       
        protected override void Awake()
        {
            base.Awake();
            // Outside debug builds the component is disabled, so Update never polls the key.
            enabled = Debug.isDebugBuild;
        }

        private void Update()
        {
            if (Input.GetKeyDown(key))
                Activate();
        }

        private void Activate()
        {
            shop.PrintMetaData();
        }
    }
}
