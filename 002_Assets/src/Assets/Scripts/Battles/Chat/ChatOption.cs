namespace Assets.Scripts.Battles.Chat
{
    using RalneVia;
    using External.Localization.Scripts.Localization.Components;
    using External.Localization.Scripts.Localization.Data;
    using UnityEngine;
    using UnityEngine.Networking;
    using UnityEngine.UI;

    /// <summary>
    /// Contains the information that defines a button and the requests to spawn messages
    /// on communication
    /// </summary>
    public class ChatOption : DJBehaviour
    {
        [SerializeField]
        private int index;

        [SerializeField]
        private LocalizedTextSetter text;

        [SerializeField]
        private Image image;

        private UserChatManager userChatManager;

        /// <summary>
        /// Send a request only when the player is in a battle
        /// Battles can also be replays, in which case someone else will have sent the request
        /// </summary>
        public void SendRequest()
        {
            if (NetworkClient.active)
            {
                // The manager is cached after the first lookup, which happens on the first send
                // rather than in Awake.
                if (this.userChatManager == null)
                {
                    this.userChatManager = this.Singletons.Get<UserChatManager>();
                }
                
                // Sends the serialized index, or the one set later through SetIndex.
                this.userChatManager.AttemptSpawnChat(this.index);
            }
        }

        public void SetIndex(int newIndex)
        {
            // Changes only the slot named by later requests. The text and image are untouched.
            this.index = newIndex;
        }

        public void SetText(ContentId newContent)
        {
            this.text.ContentId = newContent;
            // Assigning content also activates the text object, so an option with hidden text
            // shows it once given content.
            this.text.gameObject.SetActive(true);
        }

        public void SetImage(Sprite sprite)
        {
            this.image.sprite = sprite;
            // Assigning a sprite likewise activates the image object.
            this.image.gameObject.SetActive(true);
        }
        
    }
}
