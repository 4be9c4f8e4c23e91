/*
 * Validates a completed store purchase with PlayFab. The product receipt is parsed into a
 * GooglePurchase, and its inner receipt JSON and signature are sent with the currency and price.
 * The PlayFab callback then reports success or failure to the PurchasingController.
 */
using RalneVia;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Assets.Scripts.InAppPurchase
{
    public class IAPValidator : DJBehaviour
    {
        [ComponentRef] private PurchasingController PurchasingController;

        public void Validate(Product product)
        {
            // Each product goes through the Google Play request.
            ValidateOnAndroid(product);
        }

        private void ValidateOnAndroid(Product product)
        {
            Debug.Log("In ValidateOnAndroid.");
            var googlePurchase = GooglePurchase.FromJson(product.receipt);
            // PurchasePrice is in hundredths of the localized price, so 4.99 becomes 499.
            // ReceiptJson and Signature are the raw strings from the payload.
            var request = new ValidateGooglePlayPurchaseRequest()
            {
                CurrencyCode = product.metadata.isoCurrencyCode,
                PurchasePrice = (uint)(product.metadata.localizedPrice * 100),
                ReceiptJson = googlePurchase.PayloadData.json,
                Signature = googlePurchase.PayloadData.signature
            };
            // The call is asynchronous, and the purchase ends in FirePurchaseSucceeded or
            // FirePurchaseFailed depending on which callback PlayFab invokes.
            PlayFabClientAPI.ValidateGooglePlayPurchase(request, (result) =>
            {
                Debug.Log("Validation successful!");
                PurchasingController.FirePurchaseSucceeded();
            }, (error) =>
            {
                Debug.Log("Validation failed : " + error.GenerateErrorReport());
                PurchasingController.FirePurchaseFailed();
            });
        }

        private void ValidateOnIos(Product product)
        {
            Debug.Log("In ValidateOnIos");
            ValidateIOSReceiptRequest request = new ValidateIOSReceiptRequest
            {
                CurrencyCode = product.metadata.isoCurrencyCode,
                PurchasePrice = (int)(product.metadata.localizedPrice * 100),
                ReceiptData = product.receipt
            };
            PlayFabClientAPI.ValidateIOSReceipt(request, result =>
            {
                Debug.Log("Validation successful!");
                PurchasingController.FirePurchaseSucceeded();
            }, error =>
            {
                Debug.Log("Validation failed : " + error.GenerateErrorReport());
                PurchasingController.FirePurchaseFailed();
            });
        }
    }
}
