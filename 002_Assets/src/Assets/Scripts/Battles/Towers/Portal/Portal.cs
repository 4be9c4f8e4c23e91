/*
 * On the server, each shot from this tower first kills any existing exit portal, then records the
 * object spawned by the shot's SpawnReaction as the new exit in a synced field. The field is
 * cleared when that exit dies. Destroying this portal kills its exit unless the app is closing.
 */
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Battles.Towers.Abilities;
using Assets.Scripts.Battles.Towers.Missiles;
using Assets.Scripts.Utilities;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers.Portal
{
    /// <summary>
    /// Allows entities to teleport to the exit portal.
    /// </summary>
    public partial class Portal : DJNetworkBehaviour
    {
        [ComponentRef]
        private ShootAbility shoot;

        public GameObjectEvent OnTeleport = new GameObjectEvent();

        [SyncVar]
        private GameObject exitPortal;
        public GameObject ExitPortal
        {
            get { return exitPortal; }
        }

        private void DestroyOldPortal()
        {
            if (exitPortal != null)
            {
                // The effect RPC is sent before the field is cleared, since the client handler
                // reads exitPortal to find the effect component.
                if (NetworkServer.active)
                {
                    RpcTriggerDeathEffect();
                }
                exitPortal.GetComponent<HealthProxy>().Origin.Kill();
                exitPortal = null;
            }
        }

        [ClientRpc]
        private void RpcTriggerDeathEffect()
        {
            if (exitPortal != null)
            {
                exitPortal.GetComponent<ExitPortalDeathEffect>().TriggerDeathEffect();
            }
        }

        //Have to explicitly listen, instaead of just having other things do their own listening, because otherwise the NET_ID isn't set when the function starts firing.
        private void OnShoot(GameObject projectile)
        {
            DestroyOldPortal();
            projectile.GetComponent<SpawnReaction>().OnSpawn += (go) =>
            {
                // The portal may be destroyed before the spawn or before the exit's death; Unity's
                // null check on this skips the update in that case.
                if (this == null)
                {
                    return;
                }
                exitPortal = go;
                go.GetComponent<HealthProxy>().Origin.OnDeath.Add(() =>
                {
                    if (this == null)
                    {
                        return;
                    }
                    exitPortal = null;
                });
            };
        }

        private void OnDestroy()
        {
            if (!App.Closing)
            {
                DestroyOldPortal();
            }
        }

        private void Start()
        {
            if (NetworkServer.active)
            {
                // Only the server hooks shots, so exit tracking happens there and reaches clients
                // through the SyncVar.
                shoot.OnShoot += OnShoot;
            }
        }
    }
}
