/*
 * Lets a material colour be driven through serialized fields: color and the separate r, g, b and a
 * channels can each be changed from outside. Each serialized field has a non-serialized shadow
 * holding the last applied value, and a field that differs from its shadow counts as changed.
 * LateUpdate pushes changes into the renderer's material property. Writing the Material property
 * applies the colour and sets renderQueue. It then resyncs every field and shadow through
 * UpdateCache.
 */
using System;
using Assets.Scripts.Utilities.Extensions;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Utilities {
    public class MaterialColourAnimator : DJBehaviour {
        [SerializeField, Tooltip("Offset the instanced material while it is animating.")]
        private int renderQueue;
        [SerializeField]
        private Renderer renderOverride;

        [SerializeField]
        private Color color;

        [NonSerialized]
        private Color _color;

        [SerializeField]
        private float r;

        [NonSerialized]
        private float _r;

        [SerializeField]
        private float g;

        [NonSerialized]
        private float _g;

        [SerializeField]
        private float b;

        [NonSerialized]
        private float _b;

        [SerializeField]
        private float a;

        [NonSerialized]
        private float _a;

        [SerializeField]
        private string propertyName = "_Color";

        private Renderer render;
        private int property;

        /// <summary>
        /// Uses renderOverride when assigned, else the Renderer found on this GameObject in Awake.
        /// </summary>
        private Renderer Render {
            get { return renderOverride == null ? render : renderOverride; }
        }

        protected override void Awake() {
            base.Awake();

            render = GetComponent<Renderer>();
            property = Shader.PropertyToID(propertyName);
            // Seeds fields and shadows from the material's current colour, overwriting inspector
            // values so nothing counts as changed on the first LateUpdate.
            UpdateCache(Material);
        }

        private void LateUpdate() {
            // Applying a whole-colour change resets r, g, b and a to that colour's channels, so
            // the channel checks below then see no difference for them.
            if (color != _color) {
                Material = color;
            }
            // Channels use a 0.001 tolerance; r at 0.5 with _r at 0.5005 differs by 0.0005 and is
            // skipped. Each changed channel is written back through the Material setter.
            if (Math.Abs(r - _r) > 0.001) {
                Material = Material.SetR(r);
            }
            if (Math.Abs(g - _g) > 0.001) {
                Material = Material.SetG(g);
            }
            if (Math.Abs(b - _b) > 0.001) {
                Material = Material.SetB(b);
            }
            if (Math.Abs(a - _a) > 0.001) {
                Material = Material.SetA(a);
            }
        }

        private void UpdateCache(Color value) {
            _color = value;
            _r = value.r;
            _g = value.g;
            _b = value.b;
            _a = value.a;

            color = value;
            r = value.r;
            g = value.g;
            b = value.b;
            a = value.a;
        }
        
        private Color Material {
            get { return Render.material.GetColor(property); }
            set {
                UpdateCache(value);
                // Renderer.material gives this renderer its own material instance, so these writes
                // leave the shared material untouched.
                Render.material.renderQueue = renderQueue;
                Render.material.SetColor(property, value);
            }
        }
    }
}
