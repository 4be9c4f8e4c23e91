/*
 * Describes an axis-aligned rectangle whose centre is the transform's world position and whose
 * size is its local scale, and draws it in the editor as an outlined, tinted box when selected.
 * Bounds is rebuilt on every read, so moving or scaling the object changes it at once.
 */
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Maps
{
    public class MapRegion : DJBehaviour
    {
        public Rect Bounds
        {
            get
            {
                // Example: position (4,2) and scale (2,6) give corner (3,-1) and a rect spanning x
                // 3..5 and y -1..5; localScale is used, so a parent's scale does not change the
                // size.
                float x = transform.position.x - transform.localScale.x / 2;
                float y = transform.position.y - transform.localScale.y / 2;
                return new Rect(new Vector2(x,y), transform.localScale);
            }
        }

        [SerializeField]
        private Color boxColor;

        [SerializeField]
        private bool randomColor;

        protected override void OnValidate()
        {
            base.OnValidate();
            if (randomColor) RandomizeColor();
        }

        public void OnDrawGizmosSelected()
        {
            // An unset colour or a pending randomColor request picks a fresh colour before
            // drawing.
            if (boxColor == default(Color) || randomColor) RandomizeColor();

            var bounds = Bounds;

            // Calculate four points
            var botLeft = new Vector2(bounds.xMin, bounds.yMax);
            var botRight = new Vector2(bounds.xMax, bounds.yMax);
            var topLeft = new Vector2(bounds.xMin, bounds.yMin);
            var topRight = new Vector2(bounds.xMax, bounds.yMin);

            // Draw edges of inner rect (color for the inner region)
            Gizmos.color = boxColor;
            Gizmos.DrawLine(botLeft, botRight);
            Gizmos.DrawLine(botRight, topRight);
            Gizmos.DrawLine(topRight, topLeft);
            Gizmos.DrawLine(topLeft, botLeft);

            // Draw box color
            var innerAreaColor = boxColor;
            // The fill uses the outline colour at a fifth of its alpha, so the outline stays
            // readable over it.
            innerAreaColor.a *= 0.2f;
            
            Gizmos.color = innerAreaColor;
            Gizmos.DrawCube(bounds.center, bounds.size);
        }

        private void RandomizeColor()
        {
            // Clearing the flag makes randomising happen once per tick; channels from 0.25 keep
            // the colour from getting too dark.
            randomColor = false;
            boxColor = new Color(Random.Range(0.25f, 1f), Random.Range(0.25f, 1f), Random.Range(0.25f, 1f));
            boxColor.a = 1;
        }
    }
}
