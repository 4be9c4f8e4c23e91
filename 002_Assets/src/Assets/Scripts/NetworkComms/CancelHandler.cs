using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.NetworkComms
{
    public class CancelHandler : DJBehaviour
    {
        private NetworkingManager manager;
    }
}
