/*
 * Sets the text and sprite shown for a chat entry on assigned TextMeshPro and SpriteRenderer
 * components.
 */
namespace Assets.Scripts.Battles.Chat
{
    using RalneVia;
    using TMPro;
    using UnityEngine;

    public class ChatVisual : DJBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI textRepresentation;

        [SerializeField]
        private SpriteRenderer spriteRepresentation;
        
        public void SetText(string text)
        {
            this.textRepresentation.text = text;
        }

        public void SetSprite(Sprite sprite)
        {
            this.spriteRepresentation.sprite = sprite;
        }
    }
}
