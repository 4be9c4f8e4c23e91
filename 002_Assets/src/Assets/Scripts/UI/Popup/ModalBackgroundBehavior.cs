namespace Assets.Scripts.UI.Popup {
    /// <summary>
    /// What a click on the modal background does to the topmost popup: nothing, or close it.
    /// </summary>
    public enum ModalBackgroundBehavior {
        Blocking,
        Closing
    }
}
