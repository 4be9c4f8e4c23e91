/*
 * Copies a color picked in the inspector into four animatable channel floats, and writes those
 * floats to the sprite while the animator runs.
 */
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Utilities
{
    // Used to animate the color of things since the animator can't tween Sprite color for whatever reason.

    public class ColorAnimation : DJBehaviour
    {
        [SerializeField]
        private SpriteRenderer sprite;
        [SerializeField]
        private Color color;
        [Range(0, 1), SerializeField]
        private float r;
        [Range(0, 1), SerializeField]
        private float g;
        [Range(0, 1), SerializeField]
        private float b;
        [Range(0, 1), SerializeField]
        private float a;

        private Color lastColor;

        /// <summary>
        /// Copies the channels only when the picked color changes, so that channel values edited or
        /// keyframed directly are not overwritten on every validation.
        /// </summary>
        protected override void OnValidate()
		{
            base.OnValidate();

			if (!color.Equals(lastColor))
			{
                r = color.r;
                g = color.g;
                b = color.b;
                a = color.a;
            }

            lastColor = color;
        }

        /// <summary>
        /// Applies the animated channels each time the animator updates; implementing
        /// OnAnimatorMove also makes the script responsible for any root motion.
        /// </summary>
        private void OnAnimatorMove()
        {
            sprite.color = new Color(r, g, b, a);
        }
    }
}
