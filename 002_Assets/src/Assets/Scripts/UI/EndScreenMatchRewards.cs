/*
 * Shows the local player's skill rating change and any crate reward after a match. Start
 * subscribes ShowRewards to MatchRewardComponent's OnRewarded, or deactivates this object when no
 * such singleton exists. ShowSkillChange picks the left or right rating panel from the local
 * player's flipped team. It chooses content and colour by the sign of the change and fills the
 * Dynamic placeholder with its magnitude. ShowCrateReward looks up the crate by its ID, shows its
 * localized name and sprite, and reveals the reward header.
 */
using System;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.Metagame;
using RalneVia;
using RalneVia.Utils;
using HeliumMetagame;
using HeliumMetagame.Actions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    public partial class EndScreenMatchRewards : DJBehaviour
    {
        [SerializeField] private GameObject leftRatingRoot;
        [SerializeField] private GameObject rightRatingRoot;
        [SerializeField] private GameObject rewardHeader;
        [SerializeField] private GameObject crateRewardRoot;
        [SerializeField] private LocalizedTextSetter leftTextSetter;
        [SerializeField] private LocalizedTextSetter rightTextSetter;

        [SerializeField] private LocalizedTextSetter crateRewardText;

        [SerializeField] private PlayfabItemList playfabItems;
        [SerializeField] private Image crateRewardIcon;

        /// <summary>
        /// The sign is carried by the choice of content, and the placeholder only receives the
        /// magnitude. For example, a change of -12 uses minusDynamicContent, negativeColor and the
        /// value 12.
        /// </summary>
        [SerializeField] private ContentId plusDynamicContent;
        [SerializeField] private ContentId minusDynamicContent;
        [SerializeField] private ContentId neutralContent;
        [SerializeField] private Color positiveColor;
        [SerializeField] private Color negativeColor;
        [SerializeField] private Color neutralColor;
        
        [SingletonRef] private LocalPlayer localPlayer;

        private void ShowRewards(MatchRewardAction rewards)
        {
            ShowSkillChange(rewards);
			
            if (rewards.CrateRewarded != null)
            {
                ShowCrateReward(rewards.CrateRewarded.Type);
            }
        }
        
        private void ShowSkillChange(MatchRewardAction reward)
        {
            // The team is read from the LocalPlayer's Team component at the moment the reward
            // arrives.
            TeamID localTeamID = Singletons.Get<LocalPlayer>().GetComponent<Team>().TeamIdentifier;
            
            int change = reward.SkillRatingChange;
            
            // A zero change hides both rating panels and leaves the text untouched.
            if (change == 0)
            {
                leftRatingRoot.SetActive(false);
                rightRatingRoot.SetActive(false);
                return;
            }
            
            LocalizedTextSetter setter;
            TextMeshProUGUI ratingText = null;
            // TeamOne after flipping uses the left panel, and any other team uses the right.
            if (localTeamID.CameraFlipped() == TeamID.TeamOne)
            {
                leftRatingRoot.SetActive(true);
                setter = leftTextSetter;
                // The colour is set on the TextMeshProUGUI that sits on the setter's own object.
                ratingText = setter.gameObject.GetComponent<TextMeshProUGUI>();
            }
            else
            {
                rightRatingRoot.SetActive(true);
                setter = rightTextSetter;
                ratingText = setter.gameObject.GetComponent<TextMeshProUGUI>();
            }

            if (change > 0)
            {
                setter.ContentId = plusDynamicContent;
                ratingText.color = positiveColor;
            }
            else if (change == 0)
            {
                setter.ContentId = neutralContent;
                ratingText.color = neutralColor;
            }
            else
            {
                setter.ContentId = minusDynamicContent;
                ratingText.color = negativeColor;
            }
            
            // The captured change is reported as its absolute value, so the text never carries a
            // minus sign itself.
            setter.AddReplacementAndUpdate(PlaceholderId.Dynamic, () => Mathf.Abs(change));
        }
        
        private void ShowCrateReward(string crateID)
        {
            Debug.Log($"In ShowCrateReward : {crateID}");
            if (crateID!=null)
            {
                Debug.Log("CrateId was not null");
                var player = ClientPlayerLoader.Player;

                // The crate ID is matched by name in the item list, and that item supplies the
                // localized name content and the icon sprite.
                var rewardCrateItem = playfabItems.FindByName(crateID);
                crateRewardText.ContentId = rewardCrateItem.NameContent;
                crateRewardText.OnUpdateLocalization();
                crateRewardIcon.sprite = rewardCrateItem.Sprite;
                
                // The reward header is only switched on when a crate was granted.
                rewardHeader.SetActive(true);
                crateRewardRoot.SetActive(true);
            }
            else
            {
                Debug.Log("CrateId was null");
                crateRewardRoot.SetActive(false);
            }
        }
        
        private void Start()
        {
            var rewardComp = Singletons.TryGet<MatchRewardComponent>();
			
            // Without a reward component in the scene, this object hides itself and never
            // subscribes.
            if(rewardComp == null)
            {
                gameObject.SetActive(false);
                return;
            }
            
            rewardComp.OnRewarded.Event += ShowRewards;
        }
    }
}
