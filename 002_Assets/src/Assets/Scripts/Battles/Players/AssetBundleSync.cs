/*
 * Round trip for entity loading: the server's LoadEntities sends the entity string to every
 * client. Each client loads it through EntityDB and, when the load callback fires, sends a command
 * back so the server marks the referenced player's entry as AssetBundlesAreReady.
 */
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Entities.Data;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;
using Assets.Scripts.Utilities;

namespace Assets.Scripts.Battles.Players
{
    public class AssetBundleSync : DJNetworkBehaviour
    {
        [SingletonRef]
        EntityDB db;

        [ServerCallback]
        public void LoadEntities(string entities)
        {
            RpcLoadEntities(entities);
        }

        [Command]
        private void CmdOnEntitiesLoaded()
        {
            GetComponent<PlayerReference>().Player.GetComponent<PlayerID>().PlayerEntry.AssetBundlesAreReady = true;
        }

        private void OnEntitiesLoaded()
        {
            CmdOnEntitiesLoaded();
        }

        [ClientRpc]
        private void RpcLoadEntities(string entities)
        {
            db.LoadUsedEntities(entities, OnEntitiesLoaded);
        }
    }
}
