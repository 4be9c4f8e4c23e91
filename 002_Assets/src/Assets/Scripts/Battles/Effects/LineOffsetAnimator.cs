/*
 * Scrolls the first material's texture of every child LineRenderer sideways by speed units per
 * second; the renderers are found once in Awake.
 */
using Assets.Scripts.Utilities;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Effects
{
    public class LineOffsetAnimator : DJBehaviour
    {
        [SerializeField]
        private float speed = 10;

        LineRenderer[] lines;
        float offsetX;

        // Update is called once per frame
        void Update()
        {
            offsetX += speed * Time.deltaTime;
            // Whole units are added only while the offset is below -1, which stops a negative
            // speed's offset from growing without bound.
            while (offsetX < -1)
            {
                offsetX ++;
            }

            foreach (LineRenderer line in lines)
            {
                line.materials[0].mainTextureOffset = new Vector2(offsetX, line.materials[0].mainTextureOffset.y);
            }
        }

        protected override void Awake()
        {
            lines = GetComponentsInChildren<LineRenderer>();
        }
    }
}
