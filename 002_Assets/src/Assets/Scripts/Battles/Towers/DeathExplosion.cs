/*
 * When Health reports death on the server, Explode runs there and, through RpcExplode, on each
 * client. Each run builds a temporary parent scaled by visualSize and places the explosion prefab
 * at its centre. It then stamps the terrain through D2dManager with explosionSize and destroys the
 * parent after timeBeforeDestruction seconds.
 */
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Battles.Maps;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers
{
    /// <summary>
    /// Spawns an explosion visual and stamps the terrain when the entity dies
    /// </summary>
    public partial class DeathExplosion : DJNetworkBehaviour
    {
        [SerializeField]
        [Space]
        [Header("Scale")]
        private float explosionSize;

        [SerializeField]
        private float visualSize;

        [SerializeField]
        [Space]
        [Header("Time")]
        private float timeBeforeDestruction = 5;

        [SerializeField]
        private GameObject explosionPrefab;

        [ComponentRef]
        private Health health = null;

        private void Explode(Vector2 position)
        {
            if(NetworkServer.active)
            {
                RpcExplode(position);
            }

            // The parent carries the scale, so the prefab keeps its own local scale inside it; for
            // example, a visualSize of 2 doubles the visual.
            var parent = new GameObject("DeathExplosion");
            parent.transform.position = position;
            parent.transform.localScale = new Vector3(this.visualSize, this.visualSize, this.visualSize);
            var visual = Instantiate(explosionPrefab, parent.transform, false);
            visual.transform.localPosition = Vector3.zero;

            Singletons.Depend<D2dManager>(d2d =>
            {
                d2d.Stamp(position, explosionSize, true);
            });
            Destroy(parent, timeBeforeDestruction);
        }

        [ClientRpc]
        private void RpcExplode(Vector2 position)
        {
            Explode(position);
        }

        private void OnDeath()
        {
            // Clients ignore their own death event and explode only when the server's RPC arrives.
            if(NetworkServer.active)
            {
                Explode(transform.position);
            }
        }

        private void OnEnable()
        {
            health.OnDeathEvt += OnDeath;
        }

        private void OnDisable()
        {
            health.OnDeathEvt -= OnDeath;
        }
    }
}
