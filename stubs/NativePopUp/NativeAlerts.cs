// Stand-in for the game's Android native pop-up plugin (the Java class com.doublejump.nativepopup.NativePopUp, reached through
// AndroidJavaObject): each alert it is asked for is kept, as the device shows it, until the player presses one of its buttons;
// the press is sent to the named scene object's method with the button's feedback ("0" the first or positive button, "1" the
// second or negative one), as the plugin's UnitySendMessage does.
using System.Collections.Generic;
using UnityEngine;

namespace NativePopUpPlugin
{
	public class NativeAlert
	{
		public string Title { get; internal set; }
		public string Message { get; internal set; }
		public string[] Buttons { get; internal set; }
		public string CallbackObject { get; internal set; }
		public string CallbackFunction { get; internal set; }
		public bool Answered { get; private set; }

		/// <summary>The player presses a button of the alert, which closes it.</summary>
		public void Press(int button)
		{
			if (Answered) { return; }
			Answered = true;
			GameObject receiver = GameObject.Find(CallbackObject);
			if (receiver != null) { receiver.SendMessage(CallbackFunction, button.ToString(), SendMessageOptions.DontRequireReceiver); }
		}
	}

	public static class NativeAlerts
	{
		public const string ClassName = "com.doublejump.nativepopup.NativePopUp";

		/// <summary>Every alert shown, in order.</summary>
		public static readonly List<NativeAlert> Shown = new List<NativeAlert>();

		internal static void CallStatic(string methodName, object[] args)
		{
			switch (methodName)
			{
				case "showAlertPopUpWithButton":
					Show((string)args[0], (string)args[1], new[] { (string)args[2] }, (string)args[3], (string)args[4]);
					break;
				case "showAlertPopUpWithButtons":
					Show((string)args[0], (string)args[1], new[] { (string)args[2], (string)args[3] }, (string)args[4], (string)args[5]);
					break;
			}
		}

		static void Show(string title, string message, string[] buttons, string callbackObject, string callbackFunction)
		{
			Shown.Add(new NativeAlert { Title = title, Message = message, Buttons = buttons, CallbackObject = callbackObject, CallbackFunction = callbackFunction });
		}
	}
}
