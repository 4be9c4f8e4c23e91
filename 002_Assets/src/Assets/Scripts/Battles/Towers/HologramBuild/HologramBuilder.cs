/*
 * Drops a hologram platform at the builder's destination on clients. When the EntityBuilder
 * starts, the target is recorded; on arrival, Drop creates the platform unless the target's entity
 * id is blacklisted, in which case the built entity's scanner is flipped instead. The platform is
 * then detached from the builder and handed the built entity, or destroyed if there is none.
 */
using System.Linq;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Maps;
using Assets.Scripts.Battles.Towers.Builders;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers.HologramBuild
{
    public partial class HologramBuilder : DJBehaviour
    {
        [SerializeField]
        private EntityId[] blacklist;

        [SerializeField]
        private GameObject platformPrefab;
        private GameObject target;
        private GameObject hologram;

        [ComponentRef]
        private EntityBuilder builder;

        private void Start()
        {
            if (!NetworkClient.active)
            {
                return;
            }

            builder.OnStartBuilder.Add(OnStart);
            builder.OnArrive.Add(Drop);
        }

        private void OnStart(GameObject targ)
        {
            target = targ;
        }

        private void Create()
        {
            EntityReference entity = target.GetComponent<EntityReference>();

            // A blacklisted target leaves hologram null, which Drop reads as the signal to flip
            // the scanner instead.
            if (blacklist.Any(b => entity.UnityID == b))
            {
                hologram = null;
                return;
            }

            hologram = Instantiate(platformPrefab, transform, false);
        }

        private void Drop()
        {
            if (target == null)
            {
                LogWarning("Null target for hologram builder, meaning the target was destroyed.  This is likely due to invalid AOI since placement");
                return;
            }
            Create();

            if (hologram == null)
            {
                HologramScannerSync scanner = builder.BuildCommand.Entity.GetComponent<HologramScannerSync>();
                scanner.FlipScan();
                return;
            }

            // Unparenting means the platform no longer moves with the builder.
            hologram.transform.parent = null;

            if (builder.BuildCommand.Entity == null)
            {
                Destroy(hologram);
                return;
            }

            hologram.GetComponent<HologramPlatform>().Drop(builder.BuildCommand.Entity);
        }

        private void OnDestroy()
        {
            // Skipped while the app is closing or off clients, where Start never registered
            // anything.
            if (App.Closing || !NetworkClient.active)
            {
                return;
            }

            builder.OnArrive.Remove(Drop);
        }
    }
}
