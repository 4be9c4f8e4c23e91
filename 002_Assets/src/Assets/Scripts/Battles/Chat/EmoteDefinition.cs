/*
 * Purchasable product asset that bundles a list of emotes.
 */
namespace Assets.Scripts.Battles.Chat
{
    using System.Collections.Generic;
    using Assets.Scripts.InAppPurchase;
    using UnityEngine;

    [CreateAssetMenu(menuName = "Data/Emote Definition")]
    public class EmoteDefinition : ProductDefinition
    {
        [SerializeField]
        private List<Emote> emotes;

        public List<Emote> Emotes
        {
            get { return this.emotes; }
        }
    }
}
