/*
 * On the server only, asks the MapSelector singleton, through Singletons.Depend, to spawn the map
 * named by the serialized mapId.
 */
using Assets.Scripts.Battles.Maps;
using Assets.Scripts.Maps;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles
{
    public class MapSetter : DJBehaviour
    {
        [SerializeField]
        private MapID mapId;

        void Start()
        {
            if(NetworkServer.active)
            Singletons.Depend<MapSelector>(s => s.ServerSetMap(mapId.name) );
        }
    }
}
