using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Utilities
{
	/// <summary>
	/// Need to reduce the framerate of your servers? Now you know how!
	/// </summary>
	public class SetFramerate : DJBehaviour
	{
		[SerializeField] private int framerate;
		[SerializeField] private bool server, client, any;

		private void OnEnable()
		{
			// any applies everywhere. Otherwise, server and client match only if that role is
			// already active when enabled.
			if (any || (NetworkServer.active && server) || (NetworkClient.active && client))
			{
				Application.targetFrameRate = framerate;
				LogInfo("framerate is now %", Application.targetFrameRate);
			}
		}

		private void OnDisable()
		{
			// -1 restores the platform's default frame rate.
			Application.targetFrameRate = -1;
		}
	}
}
