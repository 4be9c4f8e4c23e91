/*
 * Singleton menu with one entry per registered cheat; Tab shows or hides it, and entries share
 * CategoryMap to place themselves under per-category headers.
 */
namespace Assets.Scripts.Developer.Cheats {

	using System.Collections.Generic;
	using RalneVia;
	using RalneVia.SingletonSystem;
	using UnityEngine;

	public partial class CheatMenu : DJBehaviour, Singleton {

		[SerializeField]
		Transform contentParent;
		[SerializeField]
		GameObject entryPrefab;
		[SerializeField]
		GameObject menuObject;

		public Dictionary<CheatCategory, GameObject> CategoryMap;

		/// <summary>
		/// Called once per cheat from CheatBase.Awake; the entry labels and places itself in Init.
		/// </summary>
		public void AddCheat(KeyCode shortcut, CheatBase cheatClass) {
			CheatMenuEntry cheatScript = Instantiate(entryPrefab, contentParent).GetComponent<CheatMenuEntry>();
			cheatScript.Init(shortcut, cheatClass);
		}

		public void ToggleOpen() {
			menuObject.SetActive(!menuObject.activeInHierarchy);
		}

		void Update() {
			if (Input.GetKeyDown(KeyCode.Tab)) {
				ToggleOpen();
			}
		}

		protected override void Awake() {
			base.Awake();

			// Created in Awake so it exists before OnEnable registers the singleton and entries
			// read it.
			CategoryMap = new Dictionary<CheatCategory, GameObject>();
		}

		void OnEnable() {
			Singletons.Register<CheatMenu>(this);
		}

		void OnDisable() {
			Singletons.Remove<CheatMenu>();
		}

		public void OnClear() { }

	}

}
