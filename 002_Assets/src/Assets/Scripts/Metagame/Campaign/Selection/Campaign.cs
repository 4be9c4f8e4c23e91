using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Players.Ai;
using Assets.Scripts.Utilities;
using UnityEngine;

namespace Assets.Scripts.Metagame.Campaign.Selection
{
    // A campaign is an object describing the parameters of an AI battle
    // Currently, entities spawned and structure of the battle (number of hearts, how the battle ends)
    // Every campaign has a specific level number which can be selected
    [CreateAssetMenu(menuName = "Data/Campaign/Campaign")]
    public class Campaign : DJScriptableObject
    {
        // The level associated with this campaign
        // Must be unique from other campaigns
        [SerializeField] private int level;

        // The AI associated with this campaign (null if PvP)
        [SerializeField] private ScriptedAiDefinition ai;

        // Whether or not the player can choose towers for this campaign (aka no presets)
        [SerializeField] private bool playerSelectedTowersEnabled;

        // If the player has presets forced we can choose what entities the player gets for the campaign
        [SerializeField] private EntityId[] playerSelectedEntities;

        // Simple location for any special prefabs we must instantiate for this campaign (eg serpent tutorial monitor)
        [SerializeField] private PrefabSpawnEntry[] prefabs;

        // AI tutorial can change values the player and the entities 
        
        [SerializeField] private EntityStatMod[] playerMods;
        /// <summary>
        /// These are stat mods for the AI side of this campaign, kept apart from playerMods. Each
        /// EntityStatMod still carries its own Type, and ApplyStatModifiers uses it to limit a mod
        /// to human or AI players. With an Entity set, the mod changes that entity's stat;
        /// otherwise it changes the player's stat.
        /// </summary>
        [SerializeField] private EntityStatMod[] aiMods;
    }
}
