/*
 * A duration as DJTimeUtil.GetHMSFromSeconds splits it: Hours unbounded, Minutes and Seconds from
 * 0 to 59.
 */
namespace Assets.Scripts.Utilities
{
    public struct HoursMinutesSeconds
    {
        public int Hours;
        public int Minutes;
        public int Seconds;
    }
}
