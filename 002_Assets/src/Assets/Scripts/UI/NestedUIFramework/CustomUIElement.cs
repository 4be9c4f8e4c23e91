/*
 * Base for the nested UI elements: holds the button, image and text object references that
 * subclasses style, a virtual Initialize hook, and a selection gizmo tinted by each subclass's
 * GizmoColor.
 */
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.UI.NestedUIFramework
{
    public class CustomUIElement : DJBehaviour
    {
        [SerializeField] protected GameObject buttonObjectReference;
        [SerializeField] protected GameObject imageObjectReference;
        [SerializeField] protected GameObject textObjectReference;

        protected override void Awake()
        {
        }

        protected virtual Color GizmoColor => Color.magenta;

        public virtual void Initialize()
        {
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = GizmoColor;
            var rect = (transform as RectTransform).rect;
            // The box size is twice the rect's x and y, and the box is drawn around the
            // transform's world position.
            var size = new Vector3(rect.x * 2, rect.y * 2, 0f);
            Gizmos.DrawWireCube(transform.position, size);
        }
    }
}
