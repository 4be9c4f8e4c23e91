/*
 * A component holding only two serialized settings: a default endpoint string and a keep-alive
 * time.
 */
using RalneVia;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Assets.Scripts.NetworkComms
{
    public class MatchmakerRegistration : DJBehaviour
    {
        [SerializeField]
        private string defaultEndpoint = "localhost:7000";
        [SerializeField]
        private float keepAliveTime = 5;
    }
}
