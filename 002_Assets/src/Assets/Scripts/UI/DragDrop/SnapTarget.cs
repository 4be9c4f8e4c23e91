using UnityEngine;

namespace Assets.Scripts.UI.DragDrop
{
    /// <summary>
    /// An item a DragView can snap a dragged item onto.
    /// </summary>
    public interface SnapTarget
    {
        Vector2 Position { get; }

        GameObject GameObject { get; }

        bool AcceptsSnap(GameObject dragging);
    }
}
