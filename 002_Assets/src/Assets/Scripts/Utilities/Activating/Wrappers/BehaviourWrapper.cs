/*
 * Adapts a Behaviour's enabled flag to IActivatable, taking its control mode from an attribute on
 * the behaviour's class.
 */
using System;
using UnityEngine;
namespace Assets.Scripts.Utilities.Activating.Wrappers {
    public class BehaviourWrapper : IActivatable {
        private readonly Behaviour subject;

        public BehaviourWrapper(Behaviour subject) {
            this.subject = subject;
            // Inherited attributes count, and when several are found only the first is used. With
            // none, the mode is Default, which ActivationController treats as PreferDisabled.
            var attrs = subject.GetType().GetCustomAttributes(typeof (BehaviourActivationAttribute), true);
            if (attrs.Length == 0) {
                Control = ActivationControl.Default;
            } else {
                var attr = ((BehaviourActivationAttribute) attrs[0]);
                Control = attr.Control;
            }
        }

        public ActivationControl Control { get; private set; }

        public bool IsActive => subject.enabled;

        public void SetActive(bool active) {
            subject.enabled = active;
        }

        public override string ToString() {
            return "(Behaviour Wrapper)-" + subject.GetType().Name;
        }
    }

    /// <summary>
    /// Marks a Behaviour class with the control mode its wrapper reports.
    /// </summary>
    public class BehaviourActivationAttribute : Attribute {
        public BehaviourActivationAttribute(ActivationControl control) {
            Control = control;
        }

        public ActivationControl Control { get; private set; }
    }
}
