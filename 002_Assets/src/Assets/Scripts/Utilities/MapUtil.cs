/*
 * Extension methods that pass a value, and optionally a second one, into a function and return its
 * result.
 */
using System;
using RalneVia.DJLogging;

namespace Assets.Scripts.Utilities {
    public static class MapUtil {
        public static T2 Map<T1, T2>(this T1 t1, Func<T1, T2> func) {
            return func(t1);
        }

        public static T2 Map<T1, T2>(this T1 t1, T2 t2, Func<T1, T2, T2> func) {
            return func(t1, t2);
        }
    }
}
