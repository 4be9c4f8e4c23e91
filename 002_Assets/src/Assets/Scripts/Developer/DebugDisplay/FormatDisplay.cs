/*
 * Uses the text authored in the label as a format string, and SetFormatText fills in {0}, so "FPS:
 * {0}" with "60" gives "FPS: 60".
 */
namespace Assets.Scripts.Developer.DebugDisplay {

	using TMPro;
	using RalneVia;
	using UnityEngine;

	public class FormatDisplay : DJBehaviour {

		[ComponentRef]
		protected TextMeshProUGUI text;

		protected string formatText;

		protected override void Awake() {
			base.Awake();

			formatText = text.text;
		}

		public void SetFormatText(string value) {
			text.text = string.Format(formatText, value);
		}
	}
}
