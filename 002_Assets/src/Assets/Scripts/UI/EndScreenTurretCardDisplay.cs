/*
 * Builds the end screen's turret cards for both players into two containers, each with a top and a
 * bottom row. SetUpLists stores both turret ID lists and the local player's ID, and must run
 * before GenerateTurretCards. GenerateTurretCards spawns a card for each turret that is not
 * excluded, and sets the card's icon and rarity frame. It then labels each card with the level
 * found in the owning player's entities. The playerDict field carries the current owner's entities
 * from GenerateTurretCards into LocalizeLevel.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Data;
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Teams;
using Assets.Scripts.PlayFab;
using Assets.Scripts.UI.RarityMapping;
using RalneVia;
using UnityEngine;


namespace Assets.Scripts.UI
{
    /// <summary>
    /// Inspector-set pair of row objects for one side. Cards fill TopRow first and then BottomRow.
    /// </summary>
    [System.Serializable]
    public class ContainerDisplay
    {
        public GameObject TopRow;
        public GameObject BottomRow;
    }
    
    partial class EndScreenTurretCardDisplay : DJBehaviour
    {
        /// <summary>
        /// Turrets whose UnityID is in this list get no card and do not count toward filling the
        /// top row.
        /// </summary>
        [SerializeField] private EntityId[] ExclusionTurrets;
        
        [SerializeField] private ContainerDisplay leftContainerDisplay;
        [SerializeField] private ContainerDisplay rightContainerDisplay;
        [SerializeField] private RarityFrameMapping frameMapping;
        [SerializeField] private GameObject turretCardObject;
        /// <summary>
        /// Number of cards placed in the top row before switching to the bottom row. The bottom row
        /// has no limit.
        /// </summary>
        [SerializeField] private int cardsPerRow = 4;
        [SerializeField] private PlaceholderId levelPlaceHolder;

        private string[] myTurrets;
        private string[] enemyTurrets;
        private string myId;
        private string otherId;

        [SingletonRef] private EntityDB entityDb;
        
        [SingletonRef] private PlayFabPlayers playFabPlayers;

        [SingletonRef] private LocalizationManager localizationManager;

        /// <summary>
        /// Entities of the player whose cards are being built. It is swapped between the two loops
        /// so that LocalizeLevel reads the right owner's levels.
        /// </summary>
        private Dictionary<string, Entity> playerDict;
        
        public void SetUpLists(string[] myList, string[] theirList, string id)
        {
            myTurrets = myList;
            enemyTurrets = theirList;
            myId = id;
        }

        public void GenerateTurretCards(TeamID myTeam)
        {
            Transform currentParent = null;
            // The local side goes in the left container when it is TeamOne and in the right one
            // otherwise. The opponent gets the remaining container further down.
            var targetContainer = myTeam == TeamID.TeamOne ? leftContainerDisplay : rightContainerDisplay;
            currentParent = targetContainer.TopRow.transform;
            // Each side's cards at their levels in the owner's entities (the opponent is the other player the entity database holds)
            otherId = entityDb.PlayerEntities.Keys.FirstOrDefault(id => id != myId);
            playerDict = EntitiesOf(myId);
            
            
            int cardCount = 0;
            
            foreach (var turretString in myTurrets)
            {
                var turret = entityDb.All[turretString];
                if (ExclusionTurrets.Contains(turret.UnityID))
                {
                    continue;
                }

                var newCard = Instantiate(turretCardObject, currentParent);

                var endCard = newCard.GetComponent<EndScreenTurretCard>();
                
                endCard.CardIcon.sprite = turret.UnityID.Icon;
                endCard.CardFrame.sprite = frameMapping.GetPureFrame(turret.Definition.Rarity);
                LocalizeLevel(endCard, turretString);

                // Example with cardsPerRow 4 and 10 shown turrets: the fourth card resets the
                // count and moves on to BottomRow, giving 4 cards on top and 6 below. Later resets
                // keep BottomRow.
                cardCount++;
                if (cardCount == cardsPerRow)
                {
                    cardCount = 0;
                    currentParent = targetContainer.BottomRow.transform;
                }
            }
            
            // The opponent's cards repeat the same steps in the other container, with the row
            // count restarted from zero.
            targetContainer = myTeam != TeamID.TeamOne ? leftContainerDisplay : rightContainerDisplay;
            currentParent = targetContainer.TopRow.transform;
            // otherId is null when the database holds no key other than myId. EntitiesOf then
            // yields an empty dictionary, and every opponent card shows level 1.
            playerDict = EntitiesOf(otherId);
            
            
            cardCount = 0;
            
            foreach (var turretString in enemyTurrets)  
{
                var turret = entityDb.All[turretString];
                if (ExclusionTurrets.Contains(turret.UnityID))
                {
                    continue;
                }

                var newCard = Instantiate(turretCardObject, currentParent);
                
                var endCard = newCard.GetComponent<EndScreenTurretCard>();
                
                endCard.CardIcon.sprite = turret.UnityID.Icon;
                endCard.CardFrame.sprite = frameMapping.GetPureFrame(turret.Definition.Rarity);
                LocalizeLevel(endCard, turretString);

                cardCount++;
                if (cardCount == cardsPerRow)
                {
                    cardCount = 0;
                    currentParent = targetContainer.BottomRow.transform;
                }
            }
        }

        /// <summary>
        /// Never returns null, so the lookup in LocalizeLevel works even for a missing or unknown
        /// owner.
        /// </summary>
        private Dictionary<string, Entity> EntitiesOf(string id)
        {
            Dictionary<string, Entity> entities;
            return id != null && entityDb.PlayerEntities.TryGetValue(id, out entities) ? entities : new Dictionary<string, Entity>();
        }

        /// <summary>
        /// Relies on playerDict having been set by GenerateTurretCards. A turret that is not in
        /// that dictionary keeps the default level 1.
        /// </summary>
        public void LocalizeLevel(EndScreenTurretCard turretCard, string entityId)
        {
            int level = 1;
            
            var textSetter = turretCard.CardLevelTextSetter;

            Entity turretEntity = null;
            playerDict.TryGetValue(entityId, out turretEntity);

            if (turretEntity != null)
            {
                level = turretEntity.PlayerData.CustomData.Level.Value;

            }

            // The lambda captures level, so later refreshes of the text keep showing this value.
            textSetter.LocalPlaceholderMap[levelPlaceHolder] = () => localizationManager.GetLocalizedStringFromNumber(level, "N0");
            textSetter.OnUpdateLocalization();
        }
    }
}
