/*
 * Battle UI button that opens or closes the chat options panel. With an active network client, it
 * hides itself in Awake when the current game mode disables chat.
 */
namespace Assets.Scripts.Battles.Chat
{
    using Assets.Scripts.Battles.MatchManagement.GameModes;
    using RalneVia;
    using UnityEngine.Networking;

    public class ChatButton : DJBehaviour
    {
        private ChatOptionsManager chatOptions;

        public void Toggle()
        {
            this.chatOptions.Toggle();
        }

        protected override void Awake()
        {
            base.Awake();

            if (NetworkClient.active && this.Singletons.Get<GameModeSync>().GameMode.EnableChat == false)
            {
                this.gameObject.SetActive(false);
            }
        }

        private void Start()
        {
            // The options manager is only looked up with an active network client, so chatOptions
            // stays null otherwise.
            if (NetworkClient.active)
            {
                this.chatOptions = this.Singletons.Get<ChatOptionsManager>();
            }
        }
    }
}
