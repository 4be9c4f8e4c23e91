/*
 * Exception type that carries only a message, for activation errors.
 */
using System;
namespace Assets.Scripts.Utilities.Activating {
    public class ActivationException : Exception{
        public ActivationException(string message) : base(message) {
        }
    }
}
