/*
 * On a non-simulated hit, the server asks the D2dManager to spawn a land block just off the hit
 * surface, scaled by an optional stat, and the component then disables itself.
 */
using Assets.Scripts.Battles.BattleData;
using Assets.Scripts.Battles.Entities.Healths;
using Assets.Scripts.Battles.Maps;
using Assets.Scripts.Battles.Missiles;
using Assets.Scripts.Battles.Stats;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers.Missiles
{
    /// <summary>
    /// Spawns mountain block prefab
    /// </summary>
    public class SpawnLandReaction : MissileReaction
    {
        [SerializeField]
        private float normalOffset;
        [SerializeField] private Stat scaleStat;
        [ComponentRef]
        private StatLoader statLoader;

        private StatValue scaleValue;

        public override void Start()
        {
            scaleValue = statLoader.Get(scaleStat);
        }

        protected override void React(RaycastHit2D hit, bool simulating)
        {
            if (simulating)
            {
                return;
            }
            if (NetworkServer.active)
            {
                // Pushes the spawn point out along the surface normal: a hit at (2, 3) with normal
                // (0, 1) and normalOffset 0.5 gives (2, 3.5).
                var position = hit.point + hit.normal * normalOffset;

                float localScale = 1f;
                // Without a loaded scale stat the block keeps scale 1.
                if (scaleValue != null)
                {
                    localScale = scaleValue.Value;
                }

                Singletons.Depend<D2dManager>(d =>
                {
                    d.SpawnLandBlock(position, localScale);
                });
            }

            // Disabled on clients as well as on the server after the first non-simulated hit.
            enabled = false;
        }

        private void UNetVersion()
        {
        }
    }
}
