/*
 * Base for tooltip data assets; Clone returns a runtime copy made with Instantiate.
 */
using Assets.Scripts.Utilities;
using UnityEngine;

namespace Assets.Scripts.UI.Tooltip
{
    public abstract class TooltipTemplate : DJScriptableObject
    {
        public TooltipTemplate Clone() => Instantiate(this);
    }
}
