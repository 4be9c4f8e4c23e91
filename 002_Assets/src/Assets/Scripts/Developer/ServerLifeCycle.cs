using System;

namespace Assets.Scripts.Developer
{
    /// <summary>
    /// Life of a dedicated battle server that is reused for match after match.
    /// </summary>
    public static class ServerLifeCycle
    {
        /// <summary>
        /// Raised when the server is recycled for the next match: its players are gone and its per-match objects are made anew.
        /// </summary>
        public static event Action OnRecycle;

        public static void Recycle()
        {
            // With no subscribers this does nothing; handlers run in subscription order on the
            // calling thread.
            if (OnRecycle != null)
            {
                OnRecycle();
            }
        }
    }
}
