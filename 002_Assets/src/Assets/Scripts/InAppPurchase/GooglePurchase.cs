/*
 * Parses a Google Play purchase receipt whose JSON is nested inside strings.
 * GooglePurchase.FromJson reads the outer object and parses its Payload text into PayloadData,
 * which in turn parses its json text into JsonData.
 */
using UnityEngine;

namespace Assets.Scripts.InAppPurchase
{
    public class JsonData
    {
        public string orderId;
        public string packageName;
        public string productId;
        public long purchaseTime;
        public int purchaseState;
        public string purchaseToken;
    }

    public class PayloadData
    {
        public JsonData JsonData;

        // json
        public string signature;
        /// <summary>
        /// The raw text is kept because IAPValidator sends this exact string, with the signature,
        /// for validation.
        /// </summary>
        public string json;

        public static PayloadData FromJson(string json)
        {
            var payload = JsonUtility.FromJson<PayloadData>(json);
            payload.JsonData = JsonUtility.FromJson<JsonData>(payload.json);
            return payload;
        }
    }

    public class GooglePurchase
    {
        public PayloadData PayloadData;
        
        // JSON 
        public string Store;
        public string Transaction;
        public string Payload;

        public static GooglePurchase FromJson(string json)
        {
            var purchase = JsonUtility.FromJson<GooglePurchase>(json);
            purchase.PayloadData = PayloadData.FromJson(purchase.Payload);
            return purchase;
        }
    }
}
