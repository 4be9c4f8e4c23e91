using RalneVia;
using RalneVia.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.Utilities
{
	/// <summary>
	/// Holy crap there is so much misery doing the triple-nested prefab hell here. See here:
	/// https://forum.unity.com/threads/set-camera-for-world-space-canvas-over-runtime.458880/
	/// that also doesn't work. So we have this stupid script. Setting the canvas to world space 
	/// from the get-go will cause the canvas nesting to break. So set it to world space through
	/// this script at runtime. Also if you pick overlay during runtime using buttons or sliders
	/// any change to the world position or whatever will get discarded. Ugh.
	/// </summary>
	public class RenderCameraFinder : DJBehaviour
	{
		private string nameCache;

		protected override void Awake()
		{
			base.Awake();
			// The path is cached in Awake so the warning below can still name this object once it
			// has been destroyed.
			nameCache = gameObject.GetHierarchyPath();
		}

		private void OnEnable()
		{
			// Go to the settings page from the metagame to trigger this bug
			GetComponent<Canvas>().worldCamera = Camera.main;
			// OnDisable undoes this subscription, so disable and enable cycles never stack
			// duplicate handlers.
			SceneManager.sceneLoaded += OnLevelFinishedLoading;
		}

		private void OnDisable()
		{
			SceneManager.sceneLoaded -= OnLevelFinishedLoading;
		}

		private void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
		{
			//Sometimes when leaving scenes, this object will still exist
			if (this == null || gameObject == null)
			{
				// Unity's overloaded == reports destroyed objects as null, so a handler still
				// subscribed after destruction stops here.
				Debug.LogWarning("I am null! " + nameCache);
				return;
			}

			// Camera.main can be a different camera after each scene load, so the canvas camera is
			// reassigned every time.
			GetComponent<Canvas>().worldCamera = Camera.main;
		}
	}
}
