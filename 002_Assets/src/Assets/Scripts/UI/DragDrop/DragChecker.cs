using System;
using RalneVia;
using RalneVia.Utils;

namespace Assets.Scripts.UI.DragDrop
{
    /// <summary>
    /// A condition on its object's DragHandler: the handler is enabled only while all its checkers allow dragging.
    /// </summary>
    public abstract class DragChecker : DJBehaviour
    {
        public event Action OnDragStateChanged;

        public abstract bool CanDrag();

        protected void DragStateChanged()
        {
            OnDragStateChanged.Fire();
        }
    }
}
