/*
 * Exposes the _Color property of the referenced MeshRenderer's instanced material as a readable
 * and writable Color.
 */
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Utilities {
    public class MeshRendererColor : DJBehaviour {
        [ComponentRef]
        private new MeshRenderer renderer;

        public Color Color {
            get { return renderer.material.GetColor("_Color"); }
            set { renderer.material.SetColor("_Color", value); }
        }
    }
}
