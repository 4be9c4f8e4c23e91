/*
 * Holds a deal ID and a dirty-tracked list of availability flags for daily deals, and reports both
 * as its children.
 */
using System.Linq;

using HeliumMetagame.Util;

namespace HeliumMetagame.DataModels
{
    public class DailyDealAvailability : DirtyValue
    {
        public DString Id;
        public DirtyArray<DBool> Availability;

        public void Clone(DailyDealAvailability data)
        {
            // With no source data, it starts with an empty ID and six availability flags, each
            // created as true.
            if (data == null)
            {
                Id = DString.New("");
                Availability = Factory.DirtyArrayListMulti(() => DBool.New(true), 6);
            }
            else
            {
                Id = DString.New(data.Id);
                Availability = Factory.DirtyArray<DBool>(data.Availability, DBool.New);
            }
        }

        /// <summary>
        /// Host.Cast passes null through, so New(null) gives the defaults.
        /// </summary>
        public static DailyDealAvailability New(object data)
        {
            var n = new DailyDealAvailability();
            n.Clone(Host.Cast<DailyDealAvailability>(data));
            return n;
        }
        protected override DirtyValue[] Children => new DirtyValue[] { Id, Availability };
    }
}
