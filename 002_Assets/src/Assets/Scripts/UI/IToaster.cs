using Assets.External.Localization.Scripts.Localization.Data;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// What the static Toaster hands toasts to.
    /// </summary>
    public interface IToaster
    {
        /// <summary>
        /// Accepts either a ContentId or a string. Both queue a toast.
        /// </summary>
        void QueueToast(ContentId slice);

        void QueueToast(string slice);

        void ClearAllToast();
    }
}
