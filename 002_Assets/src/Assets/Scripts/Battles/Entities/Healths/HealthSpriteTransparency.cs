/*
 * Fades a sprite by health: each health change becomes a fraction of the maximum that is mapped
 * through an alpha curve.
 */
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Entities.Healths {
    public class HealthSpriteTransparency : DJBehaviour {
        [SerializeField]
        SpriteRenderer sprite;
        [SerializeField]
        AnimationCurve alphaCurve;

        [ComponentRef]
        HealthProxy health;


        void OnHealthChanged(float newHealth) {
            if (newHealth < 0) {
                newHealth = 0;
            }

            var spriteColor = sprite.color;
            // E.g. 25 of 100 health evaluates the curve at 0.25; negative health counts as 0.
            var colorLerper = newHealth / health.Origin.MaxHealth;
            spriteColor.a = alphaCurve.Evaluate(colorLerper);
            sprite.color = spriteColor;
        }

        void Start() {
            health.Origin.OnHealthChanged.Add(OnHealthChanged);
        }
    }
}
