/*
 * Applies an ImageTheme asset's sprite and color to the Image on imageObjectReference when
 * Initialize is called, and logs an error instead if no reference is set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.NestedUIFramework
{
    public class CustomImage : CustomUIElement
    {
        [SerializeField]
        private ImageTheme theme;

        protected override Color GizmoColor => Color.green;
        
        public override void Initialize()
        {
            base.Initialize();

            if (imageObjectReference != null)
            {
                var image = imageObjectReference.GetComponent<Image>();
                // Both values are copied every time, so theme must be assigned.
                image.sprite = theme.sprite;
                image.color = theme.color;
            }
            else
            {
                Debug.LogErrorFormat(this, "No image object reference set for {0}.", name);
            }
        }
    }
}
