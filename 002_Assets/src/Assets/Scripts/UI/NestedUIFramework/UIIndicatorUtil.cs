/*
 * Draws an editor gizmo box around a RectTransform, plus a circle unless outlineOnly is set. It is
 * grey at all times and cyan when selected, and clearing show hides both shapes.
 */
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.UI.NestedUIFramework
{
    public class UIIndicatorUtil : DJBehaviour
    {
        [SerializeField]
        private bool outlineOnly;
        
        [SerializeField]
        private bool show = true;

        private void OnDrawGizmos()
        {
            Gizmos.color = Color.grey;
            DrawGiz();
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.cyan;
            DrawGiz();
        }

        private void DrawGiz()
        {
            if (!show)
                return;
            var rect = (transform as RectTransform).rect;
            var size = new Vector3(rect.xMax - rect.xMin, rect.yMax - rect.yMin, 0f);
            // The rect's center is offset by the transform position, dropping z, so the box sits
            // over the element.
            Gizmos.DrawWireCube(rect.center + (Vector2) transform.position, size);

            // The radius is the larger of rect.x and rect.y divided by 1.5; for example, rect.x 30
            // and rect.y 60 give 40.
            if (!outlineOnly)
                Gizmos.DrawWireSphere(rect.center + (Vector2) transform.position,
                    rect.x < rect.y ? rect.y / 1.5f : rect.x / 1.5f);
        }
    }
}
