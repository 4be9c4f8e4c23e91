/*
 * Why currency was spent; Undefined, the first value, is the default.
 */
namespace Assets.Scripts.Utilities
{
    public enum CurrencySpendReason
    {
        Undefined,
        CratePurchase,
        CardUpgrade,
        StoreItem,
        CrateUnlock,
        Debug
    }
}
