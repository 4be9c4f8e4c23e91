/*
 * On Initialize, shows the assigned Stat's Icon on the Image found on imageObjectReference, which
 * must be set and hold an Image.
 */
using Assets.Scripts.Battles.Stats;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.NestedUIFramework
{
    public class CustomStat : CustomUIElement
    {
        [SerializeField] private Stat theme;

        protected override Color GizmoColor => Color.green;

        public override void Initialize()
        {
            base.Initialize();

            var image = imageObjectReference.GetComponent<Image>();
            image.sprite = theme.Icon;
        }
    }
}
