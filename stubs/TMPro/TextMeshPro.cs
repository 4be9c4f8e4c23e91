// Stand-in for TextMeshPro (TMPro): text components and the input field keep their text and settings; nothing is drawn.
// The input field's edit ends (onEndEdit) when it is deactivated, as it does when its player leaves it.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_FontAsset : ScriptableObject { }
	public class TMP_SpriteAsset : ScriptableObject { }

	public abstract class TMP_Text : MaskableGraphic
	{
		[SerializeField] string m_text = "";
		public virtual string text { get { return m_text; } set { m_text = value ?? ""; SetVerticesDirty(); } }
		[field: SerializeField] public TMP_FontAsset font { get; set; }
		[field: SerializeField] public virtual Material fontMaterial { get; set; }
		[field: SerializeField] public TMP_SpriteAsset spriteAsset { get; set; }
		[field: SerializeField] public float fontSize { get; set; } = 36;
		public void SetText(string sourceText) { text = sourceText; }
	}

	public class TextMeshProUGUI : TMP_Text { }
	public class TextMeshPro : TMP_Text { }

	public class TMP_InputField : Selectable
	{
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		[SerializeField] string m_Text = "";
		[field: SerializeField] public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
		[field: SerializeField] public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
		/// <summary>
		/// This stub fires onEndEdit on every call. TMP_InputField returns without firing it when
		/// the field is not being edited.
		/// </summary>
		public void DeactivateInputField() { onEndEdit.Invoke(m_Text); }
		public string text
		{
			get { return m_Text; }
			set { value = value ?? ""; if (m_Text != value) { m_Text = value; onValueChanged.Invoke(value); } }
		}
	}

	public static class SetPropertyUtility
	{
		public static bool SetStruct<T>(ref T currentValue, T newValue) where T : struct
		{
			if (currentValue.Equals(newValue)) { return false; }
			currentValue = newValue;
			return true;
		}
	}
}
