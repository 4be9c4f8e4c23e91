using RalneVia;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Utilities
{
	/// <summary>
	/// A button whose image color shows whether it is selected or not.
	/// </summary>
	public class SelectableButton : DJBehaviour
	{
		[SerializeField] Color selectedColor;
		[SerializeField] Color unselectedColor;
		[SerializeField] Image image;
		[SerializeField] TMPro.TextMeshProUGUI text;
		[SerializeField] Button button;

		public Button Button { get { return button; } }
		public TMPro.TextMeshProUGUI Text { get { return text; } }

		protected override void Awake()
		{
			// Every button starts unselected. The image must be assigned by then, or Select
			// throws.
			Select(false);
		}

		public void Select(bool select)
		{
			if (select)
			{
				image.color = selectedColor;
			}
			else
			{
				image.color = unselectedColor;
			}
		}
	}
}
