/*
 * Shows an emote in a chat bubble above a unit, using a DOTween sequence that scales the container
 * open, holds it, and scales it closed. A new emote cancels a playing sequence and first shrinks
 * any visible bubble, then swaps contents while hidden. Contents are either a Spine animation or
 * localized text in a bubble.
 */
namespace Assets.Scripts.Battles.Chat
{
    using Assets.Scripts.Battles.Entities.Visual;
    using DG.Tweening;
    using RalneVia;
    using RalneVia.DJLogging;
    using External.Localization.Scripts.Localization.Components;
    using UnityEngine;

    public partial class ChatUI : DJBehaviour
    {
        [SerializeField]
        private float bubbleOpenAnimDuration = 0.25f;

        [SerializeField]
        private float bubbleDefaultHoldOpenDuration = 1.0f;

        [SerializeField]
        private float bubbleQuickCloseDuration = 0.125f;

        [ComponentRef]
        private Animator animator;

        [SerializeField]
        private VisualSpineUI chatEmoteSpine;
        
        [SerializeField]
        private LocalizedTextSetter chatText;

        [SerializeField]
        private Transform chatContainer;

        [SerializeField]
        private GameObject chatBubble;

        private Sequence showChatSequence;

        private void Start()
        {
            // Starts hidden; the sequences scale it up from zero.
            this.chatContainer.localScale = Vector3.zero;
        }

        public void ShowEmote(Emote emote)
        {
            if (this.showChatSequence != null && this.showChatSequence.IsPlaying())
            {
                this.showChatSequence.Kill();
            }
            this.showChatSequence = DOTween.Sequence();

            // Only a visible bubble gets the quick shrink, so contents never change while on
            // screen.
            if (this.chatContainer.localScale.magnitude > 0)
            {
                this.showChatSequence.Append(this.chatContainer.DOScale(0, this.bubbleQuickCloseDuration));
            }

            this.showChatSequence.AppendCallback(() => this.UpdateChatBubbleContents(emote));

            this.showChatSequence.Append(this.chatContainer.DOScale(1, this.bubbleOpenAnimDuration).SetEase(Ease.OutBack));

            // A positive override sets the total on-screen time. Open and close take one animation
            // duration each, so an override of 2.0 with 0.25 gives a hold of 1.5. Otherwise the
            // default hold is used.
            float modevalue = emote.OverrideDuration > 0 ? emote.OverrideDuration - this.bubbleOpenAnimDuration * 2f : this.bubbleDefaultHoldOpenDuration;
            this.showChatSequence.AppendInterval(modevalue);

            this.showChatSequence.Append(this.chatContainer.DOScale(0, this.bubbleOpenAnimDuration).SetEase(Ease.InBack));
        }

        public void UpdateChatBubbleContents(Emote emote)
        {
            // Animated emotes show the Spine object; text emotes show the text and the bubble
            // background instead.
            this.chatEmoteSpine.gameObject.SetActive(emote.IsAnimated);
            this.chatText.gameObject.SetActive(emote.IsAnimated == false);
            this.chatBubble.SetActive(emote.IsAnimated == false);

            if (emote.IsAnimated)
            {
                this.chatEmoteSpine.SkeletonData = emote.EmoteSkeletonDataAsset;
            }
            else
            {
                this.chatText.ContentId = emote.EmoteTextContentId;
            }
        }

        public void UpdateSkin(string skinName)
        {
            this.chatEmoteSpine.UpdateSkin(skinName);
        }
    }
}
