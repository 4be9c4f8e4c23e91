/*
 * Styles a TextMeshProUGUI from a TextTheme on Initialize and, outside play mode, fills it with
 * placeholder text for previewing. At runtime, SetContentId points its LocalizedTextSetter at new
 * localized content.
 */
using UnityEngine;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using TMPro;

namespace Assets.Scripts.UI.NestedUIFramework
{
    public class CustomText : CustomUIElement
    {
        [SerializeField]
        private TextTheme theme;
        [SerializeField]
        [TextArea]
        private string placeholderText;
        
        protected override Color GizmoColor => Color.blue;

        public override void Initialize()
        {
            base.Initialize();
            
            // A missing text reference or theme makes Initialize return quietly instead of logging
            // an error.
            if(textObjectReference == null)
                return;
            if(theme == null)
                return;

            var tmp = textObjectReference.GetComponent<TextMeshProUGUI>();

            tmp.color = theme.color;
            tmp.font = theme.font;
            tmp.fontMaterial = theme.fontMaterial;

            // The placeholder is written only in edit mode, so it never replaces text at runtime.
            if (!Application.isPlaying)
            {
                tmp.text = placeholderText;
            }
        }

        public void SetContentId(ContentId contentId)
        {
            var textSetter = textObjectReference.GetComponent<LocalizedTextSetter>();
            if (textSetter != null)
            {
                textSetter.ContentId = contentId;
            }
        }
    }
}
