/*
 * Serializable emote data: either localized text, or an animated emote with a sprite and Spine
 * skeleton data, plus an optional display duration.
 */
namespace Assets.Scripts.Battles.Chat
{
    using System;
    using RalneVia.DJLogging;
    using global::Spine.Unity;
    using External.Localization.Scripts.Localization.Data;
    using UnityEngine;

    [Serializable]
    public class Emote
    {
        [SerializeField]
        private ContentId emoteTextContentId;

        [SerializeField]
        private Sprite emoteSprite;

        [SerializeField]
        private SkeletonDataAsset emoteSkeletonDataAsset;

        [SerializeField]
        private float overrideDuration;
        
        /// <summary>
        /// Asserts that exactly one of the text id and the skeleton data is set, and that the
        /// sprite is present exactly when the skeleton is. The result depends only on whether
        /// skeleton data exists.
        /// </summary>
        public bool IsAnimated
        {
            get
            {
                DJLog.Assert((this.emoteTextContentId == null) != (this.emoteSkeletonDataAsset == null) &&
                    ((this.emoteSkeletonDataAsset == null) == (this.emoteSprite == null)), "An emote must have either a ContentId (for text) or an emote sprite and SkeletonDataAsset (for an animation).");
                
                return this.emoteSkeletonDataAsset != null;
            }
        }

        public ContentId EmoteTextContentId
        {
            get { return this.emoteTextContentId; }
        }

        public Sprite EmoteSprite
        {
            get { return this.emoteSprite; }
        }

        public SkeletonDataAsset EmoteSkeletonDataAsset
        {
            get { return this.emoteSkeletonDataAsset; }
        }

        /// <summary>
        /// Zero or below makes ChatUI use its default hold time.
        /// </summary>
        public float OverrideDuration
        {
            get { return this.overrideDuration; }
        }
    }
}
