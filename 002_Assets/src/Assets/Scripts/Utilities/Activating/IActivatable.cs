/*
 * Something that can be switched on or off and reports which.
 */
namespace Assets.Scripts.Utilities.Activating {
    public interface IActivatable {
        void SetActive(bool active);
        ActivationControl Control { get; }
        bool IsActive { get; }
    }
}
