/*
 * Editor-configured trigger that asks the TooltipManager singleton to show its template at a
 * target's position.
 */
using RalneVia;
using RalneVia.SingletonSystem;
using UnityEngine;

namespace Assets.Scripts.UI.Tooltip
{
    public class TooltipHelper : DJBehaviour
    {
        [SerializeField]
        private TooltipTemplate tooltipTemplate;
        [SerializeField]
        private Transform positionTarget;
        [SerializeField]
        private TooltipAlignment tooltipAlignment;
        [SerializeField]
        private Vector2 positionOffset;

        public void ShowTooltip()
        {
            Singletons.Depend<TooltipManager>(manager =>
            {
                if (positionTarget == null)
                    positionTarget = transform;
                // The offset is scaled by this object's lossy X scale, so an offset of (0, 50)
                // with lossy scale 0.01 puts the tooltip 0.5 world units above the target.
                manager.Show(positionTarget.position + (Vector3)positionOffset * transform.lossyScale.x, tooltipTemplate,
                    tooltipAlignment);
            });
        }
    }
}
