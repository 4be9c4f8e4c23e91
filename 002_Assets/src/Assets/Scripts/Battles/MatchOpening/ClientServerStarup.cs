/*
 * Switches on the server object tree only when a server is running and the client tree only when a
 * client is; on a host both are on.
 */
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.MatchOpening
{
    public partial class ClientServerStartup : DJBehaviour
    {
        [SerializeField] private GameObject serverRoot;
        [SerializeField] private GameObject clientRoot;

        protected override void Awake()
        {
            serverRoot.SetActive(NetworkServer.active);
            clientRoot.SetActive(NetworkClient.active);
        }
    }
}
