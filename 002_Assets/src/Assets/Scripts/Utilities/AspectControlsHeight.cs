/*
 * Sets the top anchor of this RectTransform once at start, mapping the screen's width-to-height
 * ratio from the range 0 to 16:9 onto the range 0 to 1.
 */
using Assets.Scripts.Utilities.Extensions;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Utilities
{
    public class AspectControlsHeight : DJBehaviour
    {
        [ComponentRef]
		private RectTransform tf;

        private const float Aspect16x9 = 16f / 9f;

        private void Start()
        {
            var anchor = tf.anchorMax;
            // The cast to float avoids integer division, which would give 1 for 1920 by 1080.
            var aspect = (float)Screen.width / Screen.height;

            anchor.y = aspect.Map(0f, Aspect16x9, 0f, 1f);
            tf.anchorMax = anchor;
        }
    }
}
