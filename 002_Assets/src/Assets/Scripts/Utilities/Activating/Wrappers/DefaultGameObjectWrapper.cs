/*
 * Plain wrapper for a GameObject that has no ActivatableGameObject component; its control mode is
 * always Default.
 */
using System;
using UnityEngine;
namespace Assets.Scripts.Utilities.Activating.Wrappers {
    public partial class DefaultGameObjectWrapper : IActivatable {
        readonly GameObject subject;
        /// <summary>
        /// Kept so that messages can still name the object after Unity destroys it, when the
        /// subject compares equal to null.
        /// </summary>
        string nameBackup;

        public DefaultGameObjectWrapper(GameObject subject) {
            this.subject = subject;
            if (subject == null)
                throw new NullReferenceException("Subject was null!");

            nameBackup = subject.name;
        }

        public void SetActive(bool active) {
            // A destroyed subject throws with the stored name instead of Unity's own error.
            if (subject == null)
                throw new NullReferenceException(nameBackup + " was destroyed!");

            subject.SetActive(active);
        }

        public ActivationControl Control => ActivationControl.Default;

        public bool IsActive {
            get {
                if (subject == null)
                    throw new NullReferenceException(nameBackup + " was destroyed!");

                return subject.activeSelf;
            }
        }

        public override string ToString() {
            var name = subject == null ? "DESTROYED-" + nameBackup : subject.name;
            return "(Default Game Object Wrapper)-" + name;
        }
    }
}
