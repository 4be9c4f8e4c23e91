using RalneVia;
using UnityEngine;
using UnityEngine.Networking;
using Assets.Scripts.Utilities.ComponentFiltering;

/// <summary>
/// A minimal wrapper for network identity functionality. 
/// Extend this class to get access to that functionality.
/// </summary>
namespace Assets.Scripts.UI
{
	[DisplayTag]
	public class Display : DJBehaviour
	{
        /// <summary>
        /// Get the root network object.
        /// </summary>
        protected GameObject Root
		{
			get; 
			private set;
		}

		/// <summary>
		/// Called once, before the component's first frame update.
		/// </summary>
		protected virtual void Start()
		{
			// Needs a NetworkIdentity on this object or a parent; otherwise reading gameObject
			// throws. Root stays null until Start has run.
			Root = GetComponentInParent<NetworkIdentity>().gameObject;
		}
	}
}
