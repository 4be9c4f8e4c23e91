/*
 * A default choice, or a preference for disabled or enabled.
 */
namespace Assets.Scripts.Utilities.Activating {
    public enum ActivationControl {
        Default,
        PreferDisabled,
        PreferEnabled
    }
}
