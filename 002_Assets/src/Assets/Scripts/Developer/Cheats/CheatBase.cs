/*
 * Base for debug cheats: a key press or menu click sends the cheat's type name to the server,
 * which then runs the subclass's Activate on the matching component.
 */
namespace Assets.Scripts.Developer.Cheats {

	using RalneVia;
	using RalneVia.Utils;
	using UnityEngine;
	using Assets.Scripts.Utilities.ComponentFiltering;
	using UnityEngine.Networking;

	public class CheatBase : DJNetworkBehaviour {

		public CheatType Type;
		public CheatCategory Category;

		public string FriendlyName;

		[SerializeField]
		KeyCode key;

		[SyncVar(hook = "ToggleHook")]
		protected bool Toggle;

		//references
		[ComponentRef]
		protected UserCheatSender Sender;
		[ComponentRef]
		protected Battles.Entities.PlayerReference Player;

		//usefull events for toggle type cheats
		public event System.Action<bool> OnToggleChanged;

		void Update() {

			// Server and host instances ignore the shortcut key.
			if (NetworkServer.active) {
				return;
			}

			if (Input.GetKeyDown(key)) {
				CallCheat();
			}
		}

		//Called from this component on Server/Client
		public void CallCheat() {
			Sender.CmdSendCheat(GetType().Name);
		}


		//Called on the server
		public void ActivateCheatServer() {

			if (!NetworkServer.active) {
				return;
			}

			//hold enabled flag on server here
			if (!enabled) { return; }
			Activate();

		}

		void ToggleHook(bool newToggle) {
			// With a UNet SyncVar hook the field is not set automatically, so it is stored here
			// before listeners hear of it.
			Toggle = newToggle;
			OnToggleChanged.Fire(Toggle);
		}

		//Subclass impl
		protected virtual void Activate() { }

		protected override void Awake() {
			base.Awake();

			// Release builds stop Update and refuse ActivateCheatServer.
			enabled = Debug.isDebugBuild;

			Singletons.Depend<CheatMenu>(
				(CheatMenu c) => {
					c.AddCheat(key, this);
				}
			);
		}
	}

}
