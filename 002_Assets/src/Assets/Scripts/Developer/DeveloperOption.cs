/*
 * Debug flags stored as Resources assets. Each option reads its value from a matching value asset
 * and can be overridden in memory during play. It falls back to its default in release builds or
 * when no value asset exists.
 */
namespace Assets.Scripts.Developer {

	using System.Collections.Generic;
	using Assets.Scripts.Utilities;
	using UnityEngine;

	[CreateAssetMenu(fileName = "DeveloperOption", menuName = "Data/Developer/DeveloperOption")]
	public class DeveloperOption : DJScriptableObject {

		private const string MainPath = "Data/DeveloperOptions";

		[SerializeField]
		bool createValue;

		[SerializeField]
		bool defaultValue;

		static Dictionary<DeveloperOption, DeveloperOptionValue> overrides = new Dictionary<DeveloperOption, DeveloperOptionValue>();

		public static DeveloperOption GetOption(string name) {
			return Resources.Load<DeveloperOption>(MainPath + "/" + name);
		}

		public DeveloperOptionValue GetOrigin() {
			DeveloperOptionValue option;

			// Play-mode overrides win; otherwise the asset at Data/DeveloperOptions/Values/ plus
			// the option's name is used.
			if (Application.isPlaying && overrides.TryGetValue(this, out option)) {
				return option;
			}

			string path = MainPath + "/Values/" + this.name;
			return Resources.Load<DeveloperOptionValue>(path);
		}

		public bool Value {
			get {
				if (!Debug.isDebugBuild) {
					return defaultValue;
				}
				var value = GetOrigin();

				if (value == null) {
					return defaultValue;
				}

				return value.Value;
			}

			set {
				if (!Application.isPlaying) {
					return;
				}

				// A fresh in-memory instance, so the value asset itself is never changed.
				var newValue = CreateInstance<DeveloperOptionValue>();
				newValue.Value = value;
				overrides[this] = newValue;
			}
		}
	}

	/// <summary>
	/// Holds the bool that an option reads.
	/// </summary>
	[CreateAssetMenu(fileName = "DeveloperOption", menuName = "Data/Developer/DeveloperOptionValue")]
	public class DeveloperOptionValue : DJScriptableObject {

		public bool Value;
	}

}
