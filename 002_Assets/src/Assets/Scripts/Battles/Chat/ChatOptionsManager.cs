/*
 * Singleton tracking whether the chat options panel is open and driving its animator with Open and
 * Close triggers.
 */
namespace Assets.Scripts.Battles.Chat
{
    using RalneVia;
    using RalneVia.SingletonSystem;
    using UnityEngine;

    public class ChatOptionsManager : DJBehaviour, Singleton
    {
        [SerializeField]
        private Animator animator;

        /// <summary>
        /// Starts false, so the first Toggle sends Open.
        /// </summary>
        private bool open;

        public void Close()
        {
            // Always sends Close, even if the panel is already closed.
            this.animator.SetTrigger("Close");
            this.open = false;
        }

        public void Toggle()
        {
            // The trigger is chosen from the old state before the flag flips.
            this.animator.SetTrigger(this.open ? "Close" : "Open");
            this.open = !this.open;
        }

        protected override void Awake()
        {
            base.Awake();
            
            this.Singletons.Register(this);
        }

        private void OnDestroy()
        {
            if (App.Closing == false)
            {
                this.Singletons.Remove<ChatOptionsManager>();
            }
        }
    }
}
