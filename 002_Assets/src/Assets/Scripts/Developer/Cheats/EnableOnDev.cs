/*
 * Deactivates its GameObject at Start unless the player's read-only DevOptions exist and mark the
 * player as a developer.
 */
namespace Assets.Scripts.Developer.Cheats {

	using Assets.Scripts.Metagame;
	using RalneVia;

	public class EnableOnDev : DJBehaviour {

		[SingletonRef]
		MetagameSystem meta;

		void Start() {
			if (meta.Player.UserReadOnlyData.DevOptions.Value == null || !meta.Player.UserReadOnlyData.DevOptions.Value.IsDev) {
				gameObject.SetActive(false);
			} else {
				gameObject.SetActive(true);
			}
		}
	}
}
