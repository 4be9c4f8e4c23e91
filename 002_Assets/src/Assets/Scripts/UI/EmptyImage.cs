/*
 * A raycastable Graphic that builds no mesh and ignores every dirty or rebuild request, so it
 * catches pointer input without drawing anything.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    public class EmptyImage : Graphic
    {
        protected override void OnPopulateMesh(VertexHelper vh) { }
        protected override void UpdateGeometry() { }
        public override void SetVerticesDirty() { }
        public override void SetMaterialDirty() { }
        public override void Rebuild(CanvasUpdate update) { }
    }
}
