/*
 * Binds a Button's click to the OnPress event and paints the button's Image with a ButtonTheme's
 * sprite and color. It does this once in Awake and again whenever Initialize is called.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.UI.NestedUIFramework
{
    public class CustomButton : CustomUIElement
    {
        public ButtonTheme theme;
        public UnityEvent OnPress;

        protected override Color GizmoColor => Color.red;

        protected override void Awake()
        {
            base.Awake();

            UpdateTheme();
        }

        public override void Initialize()
        {
            UpdateTheme();
        }

        private void UpdateTheme()
        {
            // Removing before adding keeps repeated runs (Awake, then each Initialize) from
            // stacking extra OnPress forwarders on the click event.
            if (buttonObjectReference != null)
            {
                var button = buttonObjectReference.GetComponent<Button>();

                button.onClick.RemoveListener(OnPress.Invoke);
                button.onClick.AddListener(OnPress.Invoke);
                
                var image = buttonObjectReference.GetComponent<Image>();

                // Sprite and color are written only when they differ from the theme, so a re-run
                // leaves an already themed Image untouched.
                if (image.sprite != theme.backgroundSprite)
                {
                    image.sprite = theme.backgroundSprite;
                }
                
                if (image.color != theme.color)
                {
                    image.color = theme.color;
                }
            }
            else
            {
                Debug.LogErrorFormat(this, "No image object reference set for {0}.", name);
            }
        }
    }
}
