/*
 * Prepares a Player before Init. When the localData developer option is on, it replaces the
 * player's title data entity definitions and entity stats with dictionaries parsed from two
 * bundled JSON assets. Either way, it then calls player.Init.
 */
using System.Collections.Generic;
using RalneVia;
using HeliumMetagame.DataModels;
using HeliumMetagame.DataModels.Entities;
using HeliumMetagame.Util;
using PlayFab.Json;
using UnityEngine;
using Assets.Scripts.Developer;

namespace Assets.Scripts.Metagame
{
    public class PlayerLoader : DJBehaviour
    {
        //Jsons containing information about user ships/companions.
        [SerializeField] private TextAsset entitiesJson;
        [SerializeField] private TextAsset entityStatsJson;
        [SerializeField] private DeveloperOption localData;

        public void LoadPlayer(Player player)
        {
            if (localData.Value)
            {
                LoadLocal(player);
            }

            player.Init();
        }
        
        /// <summary>
        /// Both JSON texts must be objects keyed by string ids; the parsed dictionaries replace the
        /// TitleData references rather than merging into them.
        /// </summary>
        private void LoadLocal(Player player)
        {
            var entities = JsonWrapper.DeserializeObject<Dictionary<string, EntityDefinition>>(entitiesJson.text);
            var entityStats = JsonWrapper.DeserializeObject<Dictionary<string, StringEntityStats>>(entityStatsJson.text);

            player.TitleData.Entities = entities;
            player.TitleData.EntityStats = entityStats;
        }
    }
}
