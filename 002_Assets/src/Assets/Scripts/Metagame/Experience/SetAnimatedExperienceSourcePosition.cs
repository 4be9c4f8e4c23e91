/*
 * Publishes the world-space center of this RectTransform to PlayerXpPopUp.ConstantPosition,
 * converting the rect's local center with TransformPoint. This runs once in Awake, so a later move
 * of the rect does not update the stored point.
 */
using RalneVia;
using RalneVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Metagame.Experience
{
    public class SetAnimatedExperienceSourcePosition : DJBehaviour
    {
        [SingletonRef]
        private PlayerXpPopUp xpPopUp;

        [ComponentRef]
        private RectTransform rectTransform;

        protected override void Awake()
        {
            base.Awake();
            Vector3 center = rectTransform.rect.center;
            center = rectTransform.TransformPoint(center);
            xpPopUp.ConstantPosition = center;
        }
    }
}
