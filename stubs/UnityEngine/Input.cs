// Stand-in for the Unity engine's input (Input, Touch, TouchPhase, KeyCode): there is no input device; the pointer stays where it
// was put (the screen's origin unless a host or test moves it) and a mouse button is held only while the host or a test holds it
// with SetMouseButton, and a key only while the host or a test holds it with SetKey, which the next frame sees; fingers touch the
// screen only while a test puts them there with SetTouchCount (the touches themselves are not kept).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		public static Vector3 mousePosition { get; set; }
		public static Vector2 mouseScrollDelta { get { return Vector2.zero; } }
		public static bool mousePresent { get { return false; } }
		public static bool touchSupported { get { return false; } }
		public static bool multiTouchEnabled { get; set; } = true;
		static int deviceTouches, touchesHeld;
		public static int touchCount { get { return touchesHeld; } }
		/// <summary>The number of fingers on the device's screen from the next frame on. Not part of Unity's API.</summary>
		public static void SetTouchCount(int count) { deviceTouches = count; }
		public static Touch[] touches { get { return new Touch[0]; } }
		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
		public static bool anyKey { get { return false; } }
		public static bool anyKeyDown { get { return false; } }
		public static string inputString { get { return ""; } }
		public static Vector3 acceleration { get { return Vector3.zero; } }
		static readonly bool[] device = new bool[3], held = new bool[3], wasHeld = new bool[3];
		/// <summary>The device's button: pressed or released from the next frame on. Not part of Unity's API.</summary>
		public static void SetMouseButton(int button, bool down) { device[button] = down; }
		internal static void BeginFrame()
		{
			for (int i = 0; i < held.Length; i++) { wasHeld[i] = held[i]; held[i] = device[i]; }
			touchesHeld = deviceTouches;
			keysWereHeld.Clear();
			keysWereHeld.UnionWith(keysHeld);
			keysHeld.Clear();
			keysHeld.UnionWith(keysDown);
		}
		public static bool GetMouseButton(int button) { return held[button]; }
		public static bool GetMouseButtonDown(int button) { return held[button] && !wasHeld[button]; }
		public static bool GetMouseButtonUp(int button) { return !held[button] && wasHeld[button]; }
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysHeld = new HashSet<KeyCode>(), keysWereHeld = new HashSet<KeyCode>();
		/// <summary>The device's key: pressed or released from the next frame on. Not part of Unity's API.</summary>
		public static void SetKey(KeyCode key, bool down) { if (down) { keysDown.Add(key); } else { keysDown.Remove(key); } }
		public static bool GetKey(KeyCode key) { return keysHeld.Contains(key); }
		public static bool GetKey(string name) { return false; }
		public static bool GetKeyDown(KeyCode key) { return keysHeld.Contains(key) && !keysWereHeld.Contains(key); }
		public static bool GetKeyDown(string name) { return false; }
		public static bool GetKeyUp(KeyCode key) { return !keysHeld.Contains(key) && keysWereHeld.Contains(key); }
		public static bool GetKeyUp(string name) { return false; }
		public static bool GetButton(string buttonName) { return false; }
		public static bool GetButtonDown(string buttonName) { return false; }
		public static bool GetButtonUp(string buttonName) { return false; }
		public static float GetAxis(string axisName) { return 0f; }
		public static float GetAxisRaw(string axisName) { return 0f; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0 = 323, Mouse1, Mouse2,
	}
}
