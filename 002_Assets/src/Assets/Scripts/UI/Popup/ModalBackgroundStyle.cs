namespace Assets.Scripts.UI.Popup {
    /// <summary>
    /// How the modal background behind a popup looks: darkened, or not shown.
    /// </summary>
    public enum ModalBackgroundStyle {
        Darkened,
        None
    }
}
