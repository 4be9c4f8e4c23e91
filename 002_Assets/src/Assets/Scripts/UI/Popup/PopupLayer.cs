namespace Assets.Scripts.UI.Popup {
    /// <summary>
    /// The layer a popup is shown on; one popup per layer at a time. The order of the values is the drawing order, the last on top.
    /// </summary>
    public enum PopupLayer {
        Bottom,
        Middle,
        Top
    }
}
