/*
 * Registers this object, or targetOverride when set, in SceneElements under a reference asset on
 * Awake and removes that entry on destroy, so other code can find or wait for it.
 */
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.SceneElements
{
	public partial class SceneElement : DJBehaviour
	{
        [SerializeField] private SceneElementReference reference = null;
        [SerializeField] private bool clientOnly = false;
        [SerializeField] private GameObject targetOverride = null;

        private bool registered = false;

        protected override void Awake()
		{
            // When skipped here, registered stays false and OnDestroy leaves the map alone.
            if (clientOnly && !NetworkClient.active) return;
            registered = true;
            SceneElements.Register(reference, (targetOverride == null ? gameObject : targetOverride));
		}

        private void OnDestroy()
		{
            if (!registered) return;
            registered = false;
            SceneElements.Remove(reference);
		}

    }
}
