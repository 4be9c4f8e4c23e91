/*
 * Gives a turret a smoke effect that can be switched on and off on clients. Once the turret head
 * is bootstrapped, the smoke prefab is placed under it at offset with emission off. ShowSmoke and
 * HideSmoke then toggle that emission.
 */
using Assets.Scripts.Battles.Entities.Bootstrapping;
using Assets.Scripts.Battles.Entities.Bootstrapping.Data;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Effects
{
    public partial class MachineGunTurretSmoke : DJBehaviour, IBootstrappable
    {
        [SerializeField]
        private GameObject smokePrefab;
        [SerializeField] 
        private Vector3 offset;
        [SerializeField] 
        private BootstrapId turretHead;
        
        private ParticleSystem                   ps;
        private ParticleSystem.EmissionModule    emissionModule;

        public void Bootstrap(Bootstrapper boot)
        {
            if (NetworkClient.active)
            {
                boot.Depend(turretHead, head =>
                {
                    GameObject created = Instantiate(smokePrefab, Vector3.zero, Quaternion.identity, head.transform);
                    created.transform.localPosition = offset;
                    ps = created.GetComponent<ParticleSystem>();
                    // The emission module is a handle onto the particle system, so keeping it lets
                    // ShowSmoke and HideSmoke change the spawned system later.
                    emissionModule = ps.emission;
                    emissionModule.enabled = false;
                });
            }
        }

        public void ShowSmoke()
        {
            if (NetworkClient.active)
            {
                emissionModule.enabled = true;
            }
        }

        public void HideSmoke()
        {
            if (NetworkClient.active)
            {
                emissionModule.enabled = false;
            }
        }
    }
}
