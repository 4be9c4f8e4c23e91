/*
 * Shows the spawned map's name when MapSelector reports it, or "n/a" if no MapSelector is
 * registered on enable.
 */
namespace Assets.Scripts.Developer.DebugDisplay {

	using Assets.Scripts.Battles.Maps;
	using RalneVia;
	using UnityEngine;

	public class MapDisplay : FormatDisplay {

		void OnEnable() {

			if (Singletons.IsRegistered<MapSelector>()) {
				Singletons.Get<MapSelector>().OnMapSpawned.Event += (map) => {
					SetFormatText(map.name);
				};

			} else {
				SetFormatText("n/a");
			}
		}
	}
}
