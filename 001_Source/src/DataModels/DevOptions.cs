/*
 * Carries developer switches that decide how action timestamps are checked. It reports no
 * children, so its plain bool fields are not tracked as dirty values.
 */
using System.Linq;

using HeliumMetagame.Util;

namespace HeliumMetagame.DataModels
{
    public class DevOptions : DirtyValue
    {
        public bool IsDev;
        public bool UseClientTime;
        public bool UseServerTime;
        public void Clone(DevOptions data)
        {
            if (data == null) return;
            IsDev = data.IsDev;
            UseClientTime = data.UseClientTime;
            UseServerTime = data.UseServerTime;
        }
        public static DevOptions New(object data)
        {
            // When the host reports no data, all three switches stay false.
            if (Host.IsNull(data))
                return new DevOptions();

            var n = new DevOptions();
            n.Clone(Host.Cast<DevOptions>(data));
            return n;
        }
        protected override DirtyValue[] Children => new DirtyValue[] { };
    }
}
