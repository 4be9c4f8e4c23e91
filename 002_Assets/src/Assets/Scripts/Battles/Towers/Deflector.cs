/*
 * Raises OnDeflect on the server and, through RpcRaiseOnDeflect, on every client, so listeners on
 * both sides see each deflection.
 */
using RalneVia;
using RalneVia.Utils;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers
{
    public class Deflector : DJNetworkBehaviour
    {
        public event System.Action OnDeflect;

        public void RaiseOnDeflect()
        {
            if(NetworkServer.active)
            {
                RpcRaiseOnDeflect();
            }

            OnDeflect.Fire();
        }

        [ClientRpc]
        public void RpcRaiseOnDeflect()
        {
            RaiseOnDeflect();
        }
    }
}
