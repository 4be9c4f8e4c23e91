/*
 * Maps each rarity definition to its frame sprites, label color and related data, stored as an
 * inspector-edited array in a ScriptableObject asset. Each getter goes through GetMapping, which
 * scans the array in order.
 */
using HeliumMetagame.DataModels.Entities;
using System;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.RarityMapping {
    [Serializable]
    public class FrameMapping
    {
        public ContentId label;
        /// <summary>
        /// GetMapping compares this lookup key with ==.
        /// </summary>
        public EntityRarityDefinition RarityDefinition;
        public Sprite ActiveSprite;
        public Sprite PureFrame;
        public Color labelColor;
        public int inlineIconIndex;
        public string playfabItemId;
    }

    [CreateAssetMenu(fileName = "RarityFrameMapping", menuName = "Data/RarityFrames/RarityFrameMapping")]
    public class RarityFrameMapping : DJScriptableObject
    {
        [SerializeField]
        private FrameMapping[] Frames;
        
        public Sprite GetFrame(EntityRarityDefinition rarity)
        {
            return GetMapping(rarity).ActiveSprite;
        }
        
        public Sprite GetPureFrame(EntityRarityDefinition rarity)
        {
            return GetMapping(rarity).PureFrame;
        }

        /// <summary>
        /// Linear search that returns the first entry whose RarityDefinition equals the argument,
        /// so any later duplicates are never used; with no match, it logs and returns null.
        /// </summary>
        public FrameMapping GetMapping(EntityRarityDefinition rarity)
        {
            foreach (var mapping in Frames)
            {
                if (mapping.RarityDefinition == rarity)
                {
                    return mapping;
                }
            }

            Debug.Log("Unable to find mapping for rarity "+rarity);
            return null;
        }
        
        public Color GetColor(EntityRarityDefinition rarity)
        {
            return GetMapping(rarity).labelColor;
        }
    }
}
