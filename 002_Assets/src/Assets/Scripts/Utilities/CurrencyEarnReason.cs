/*
 * Why currency was gained; Undefined, the first value, is the default.
 */
namespace Assets.Scripts.Utilities
{
    public enum CurrencyEarnReason
    {
        Undefined,
        Crate,
        Purchase,
        Debug
    }
}
