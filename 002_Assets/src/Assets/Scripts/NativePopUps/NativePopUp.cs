/*
	Wrapper for native pop ups.
*/

using RalneVia;
using UnityEngine;

namespace Assets.Scripts.NativePopUps
{
	public class NativePopUp : DJBehaviour
	{
		private const string CLASS_NAME = "com.doublejump.nativepopup.NativePopUp";
		private const string METHOD_NAME_ALERT_SINGLE_BUTTON = "showAlertPopUpWithButton";
		private const string METHOD_NAME_ALERT_MULTIPLE_BUTTONS = "showAlertPopUpWithButtons";

		//Feedback strings that will be send by the native pop up as a paramenter on its callback function
		[HideInInspector] public static string PositiveFeedback = "0";
		[HideInInspector] public static string NegativeFeedback = "1";
		[HideInInspector] public static string NeutralFeedback = "2";

		public static void ShowAndroidPopUp(string methodName, params object[] args)
		{
			// This runs only where an Android runtime exists.
			AndroidJavaObject bridge = new AndroidJavaObject(CLASS_NAME);
			AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = player.GetStatic<AndroidJavaObject>("currentActivity");
			// The native pop up is shown on the activity's UI thread instead of Unity's thread.
			activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
			{
				bridge.CallStatic(methodName, args);
			}));
		}

		/// <summary>
		/// Alert pop up with a single button
		/// </summary>
		/// <param name="title">Pop up title</param>
		/// <param name="message">Pop up message</param>
		/// <param name="button">Message placed on the pop up button</param>
		/// <param name="callbackObject">Game object explicitly being tagged to received the callback function call</param>
		/// <param name="callbackFunction">Name of the function being call when the pop up is dismissed</param>
		public static void CallAlertWithSingleButton(string title, string message, string button, GameObject callbackObject, string callbackFunction)
		{
			// Only the object's name reaches the native side. callbackFunction is invoked by name
			// on that object with one string, one of the Feedback values.
			ShowAndroidPopUp(METHOD_NAME_ALERT_SINGLE_BUTTON, title, message, button, callbackObject.name, callbackFunction);
		}
		
		public static void CallAlertWithMultipleButtons(string title, string message, string positiveButton, string negativeButton, GameObject callbackObject, string callbackFunction)
		{
			ShowAndroidPopUp(METHOD_NAME_ALERT_MULTIPLE_BUTTONS, title, message, positiveButton, negativeButton, callbackObject.name, callbackFunction);
		}
	}
}
