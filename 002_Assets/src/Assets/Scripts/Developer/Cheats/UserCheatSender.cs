namespace Assets.Scripts.Developer.Cheats {

	using RalneVia;
	using UnityEngine.Networking;

	public class UserCheatSender : DJNetworkBehaviour {

		//Called from client via this component's methods
		[Command]
		public void CmdSendCheat(string type) {
			// type must name a CheatBase component on this same object.
			CheatBase cheat = (CheatBase)GetComponent(type);

			cheat.ActivateCheatServer();
		}
	}

}
