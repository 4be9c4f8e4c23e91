/*
 * Registers an explicitly assigned GameObject, rather than its own, in SceneElements under a
 * reference asset on Awake and removes the entry when this component is destroyed.
 */
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.SceneElements
{
	public partial class SceneElementProxy : DJBehaviour
	{
        [SerializeField] private SceneElementReference reference = null;
        [SerializeField] private bool clientOnly = false;
        [SerializeField] private GameObject toRegister = null;

        private bool registered = false;

        protected override void Awake()
		{
            if (clientOnly && !NetworkClient.active) return;
            registered = true;
            Assert(reference != null, "Reference was null.");
            Assert(toRegister != null, "GameObject to register was null.");
            SceneElements.Register(reference, toRegister);
		}

        private void OnDestroy()
		{
            // The flag keeps a skipped client-only proxy from removing an entry another component
            // registered under the same reference.
            if (!registered) return;
            registered = false;
            SceneElements.Remove(reference);
		}

    }
}
