namespace Assets.Scripts.Utilities.Activating {
    // Stands for the object to activate, found for the requestor (a scene element or a bootstrapped child).
    public interface IActivatablePointer {
        object Get(object requestor);
    }
}
