using RalneVia;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;

namespace Assets.Scripts.Utilities
{
	/// <summary>
	/// This stops the network client
	/// </summary>
	public class StopNetworkClient : DJBehaviour
	{
		public void Stop()
		{
			// Throws when no NetworkManager singleton exists at call time.
			NetworkManager.singleton.StopClient();
		}
	}
}
