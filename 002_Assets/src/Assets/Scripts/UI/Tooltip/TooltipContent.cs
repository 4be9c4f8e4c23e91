/*
 * Lets tooltip content views be stored and called through one non-generic base while each subclass
 * works with its own template type.
 */
using RalneVia;
using System;

namespace Assets.Scripts.UI.Tooltip
{
    public abstract class TooltipContent : DJUIBehaviour
    {
        public abstract void Initialize(TooltipTemplate template);

        public abstract Type GetGenericType();
    }

    public abstract class TooltipContent<T> : TooltipContent where T : TooltipTemplate
    {
        protected abstract void Initialize(T template);

        public override void Initialize(TooltipTemplate template)
        {
            // Throws InvalidCastException if the template passed in is not a T.
            Initialize((T)template);
        }

        public override Type GetGenericType()
        {
            return typeof(T);
        }
    }
}
