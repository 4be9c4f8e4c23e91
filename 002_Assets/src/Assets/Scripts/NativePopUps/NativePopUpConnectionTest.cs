/*
 * Shows a native single-button alert whenever the device reports no internet reachability. It
 * checks at Start and again each time the alert is dismissed, so the alert returns until a
 * connection exists.
 */
using RalneVia;
using UnityEngine;


namespace Assets.Scripts.NativePopUps
{
	public class NativePopUpConnectionTest : DJBehaviour
	{
		//Pop up strings
		[SerializeField] private string title = "Connection Error";
		[SerializeField] private string message = "Unable to connect with the server. Check your internet connection and try again.";
		[SerializeField] private string buttonMessage = "Try Again";
    
		private void Start()
		{
			CheckForReachability();
		}

		//NativePopUp callback function
		private void PopUpCallback(string recievedMessage)
		{
			CheckForReachability();
		}
    
		private void CheckForReachability()
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				// The native side calls back by this GameObject's name and the method name string,
				// so renaming PopUpCallback or the object breaks the loop.
				NativePopUp.CallAlertWithSingleButton(title, message, buttonMessage, gameObject, "PopUpCallback");
			}
		}
	}
}
