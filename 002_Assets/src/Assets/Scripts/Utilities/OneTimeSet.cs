/*
 * Holds a value that can be assigned only once. A second assignment throws, and reading before any
 * assignment returns default(T).
 */
using System;

namespace Assets.Scripts.Utilities {
    public class OneTimeSet<T> {
        private T value;
        private bool set;

        public T Value {
            get { return value; }
            set {
                if (set) {
                    throw new Exception("Trying to set a OneTimeSet<T> more than once. You are a bad person.");
                }
                this.value = value;
                set = true;
            }
        }
    }
}
