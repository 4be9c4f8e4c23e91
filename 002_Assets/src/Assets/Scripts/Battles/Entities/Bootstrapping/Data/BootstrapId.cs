/*
 * Serves as the key for Bootstrapper entries and carries the network side it is valid on. It can
 * resolve itself through a requesting Behaviour's Bootstrapper.
 */
using System;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.Activating;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Entities.Bootstrapping.Data
{
	[CreateAssetMenu(fileName = "BootstrapId", menuName = "Data/Bootstrapper/BootstrapId")]
	public class BootstrapId : DJScriptableObject, IActivatablePointer
	{
		[SerializeField]
		private BootstrapIdPlatform platform;

		public BootstrapIdPlatform Platform
		{
			get { return platform; }
		}

		public bool IsValidPlatform()
		{
			switch (this.platform)
			{
				case BootstrapIdPlatform.All:
					return true;
				case BootstrapIdPlatform.Server:
					return NetworkServer.active;
				case BootstrapIdPlatform.Client:
					return NetworkClient.active;
				default:
					// Reached only by an enum value outside All, Server and Client.
					throw new ArgumentOutOfRangeException();
			}
		}

		public object Get(object requestorObj)
		{
			var requestor = requestorObj as Behaviour;
			if (requestor == null)
			{
				throw new ActivationException("Requestor must be a Behaviour when subject is a BootstrapID!");
			}
			
			// The Bootstrapper must sit on the requestor's own GameObject, and its Get asserts
			// that this ID is registered.
			return requestor.GetComponent<Bootstrapper>().Get(this);
		}
	}
}
