/*
 * One menu row for a cheat: Init labels it, shows a toggle or an activate control by cheat type,
 * and moves it under its category header.
 */
namespace Assets.Scripts.Developer.Cheats {

	using RalneVia;
	using RalneVia.DJLogging;
	using UnityEngine;
	using UnityEngine.UI;
	using TMPro;

	public partial class CheatMenuEntry : DJBehaviour {

		[SerializeField]
		TextMeshProUGUI text;

		[SerializeField]
		Image toggleImage;
		[SerializeField]
		Sprite toggleOnSprite;
		[SerializeField]
		Sprite toggleOffSprite;
		[SerializeField]
		GameObject toggleObject;
		[SerializeField]
		GameObject activateObject;
		[SerializeField]
		GameObject categoryNamePrefab;

		CheatBase cheatClass;

		/// <summary>
		/// Fed by the cheat's OnToggleChanged, so the sprite follows the synced Toggle value.
		/// </summary>
		void OnToggleChanged(bool toggle) {

			if (toggle) {
				toggleImage.sprite = toggleOnSprite;
			} else {
				toggleImage.sprite = toggleOffSprite;
			}
		}

		public void Init(KeyCode key, CheatBase cheat) {
			cheatClass = cheat;

			text.text = LogFormatter.Log("[", key.ToString(), "] ", cheat.FriendlyName);

			if (cheat.Type == CheatType.Toggle) {
				cheat.OnToggleChanged += OnToggleChanged;
				toggleObject.SetActive(true);
				activateObject.SetActive(false);
			} else {
				activateObject.SetActive(true);
				toggleObject.SetActive(false);
			}

			GameObject categoryText;
			CheatMenu menu = Singletons.Get<CheatMenu>();

			if (menu.CategoryMap.ContainsKey(cheat.Category)) {
				categoryText = menu.CategoryMap[cheat.Category];
			} else {
				// A category's first entry creates its header and records it for the rest.
				categoryText = Instantiate(categoryNamePrefab, transform.parent);
				categoryText.GetComponent<TextMeshProUGUI>().text = cheat.Category.ToString();
				menu.CategoryMap.Add(cheat.Category, categoryText);
			}

			// The row goes straight after its header, so a header at index 3 puts the row at 4,
			// and a category's newest row sits on top.
			transform.SetSiblingIndex(categoryText.transform.GetSiblingIndex() + 1);
		}

		public void OnClick() {
			cheatClass.CallCheat();
		}
	}
}
