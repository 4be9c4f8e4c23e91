/*
 * Print forwards the given string to LogNotice as a log message.
 */
using RalneVia;
using RalneVia.DJLogging;
using UnityEngine;

namespace Assets.Scripts.Utilities {
    public class Printer : DJBehaviour {
        public void Print(string str) {
            LogNotice(str);
        }
    }
}
