/*
 * Singleton through which other code updates the image or text of chat option buttons, addressed
 * by index into the serialized array. An index outside that array throws.
 */
namespace Assets.Scripts.Battles.Chat
{
    using RalneVia;
    using RalneVia.SingletonSystem;
    using External.Localization.Scripts.Localization.Data;
    using UnityEngine;
    using UnityEngine.Networking;

    public class ChatButtonUpdater : DJNetworkBehaviour, Singleton
    {
        [SerializeField]
        private ChatOption[] chatOptions;

        public void UpdateButtonImage(Sprite sprite, int index)
        {
            this.chatOptions[index].SetImage(sprite);
        }

        public void UpdateButtonText(ContentId text, int index)
        {
            this.chatOptions[index].SetText(text);
        }

        protected override void Awake()
        {
            base.Awake();

            // Registers only with an active network client.
            if (NetworkClient.active)
            {
                this.Singletons.Register(this);
            }
        }

        private void OnDestroy()
        {
            // Because registration is conditional, removal checks first, and it is also skipped
            // while the app is closing.
            if (this.Singletons.IsRegistered<ChatButtonUpdater>() && App.Closing == false)
            {
                this.Singletons.Remove<ChatButtonUpdater>();
            }
        }
    }
}
