using RalneVia;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.MatchOpening
{
    public partial class ClientServerStartup : DJBehaviour
    {
        protected override void Awake()
        {
            serverRoot.SetActive(NetworkServer.active);
            clientRoot.SetActive(NetworkClient.active);
        }
    }
}
