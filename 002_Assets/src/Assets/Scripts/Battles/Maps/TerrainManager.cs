/*
 * Singleton that turns changes to destructible terrain into one OnTerrainChanged event carrying a
 * position and radius. When MapSelector reports the spawned map, it hooks every D2dDestructible
 * under that map so each world-space alpha change raises the event, then raises it once with zero
 * position and radius.
 */
using Assets.Scripts.Battles.MatchManagement;
using Assets.Scripts.Battles.Players;
using RalneVia;
using RalneVia.SingletonSystem;
using UnityEngine;

using Assets.Scripts.Maps;

namespace Assets.Scripts.Battles.Maps
{
    public class TerrainManager : DJBehaviour, Singleton
    {
        public delegate void TerrainChange(Vector2 position, float radius);

        public event TerrainChange OnTerrainChanged;

        public void RaiseOnTerrainChanged(Vector2 position, float radius)
        {
            // Nothing is raised when no listener has subscribed.
            if (OnTerrainChanged != null)
            {
                OnTerrainChanged(position, radius);
            }
        }

        protected override void Awake()
        {
            base.Awake();
            Singletons.Register(this);

            Singletons.Depend<MapSelector>(ms =>
            {
                ms.OnMapSpawned.Event += OnMapSpawned;
            });
        }

        private void OnMapSpawned(GameObject map)
        {
            var terrains = map.GetComponentsInChildren<Destructible2D.D2dDestructible>();
            foreach (var terrain in terrains)
            {
                // Only the size's x becomes the radius; the debug lines draw half the size along
                // each axis for five seconds.
                terrain.OnAlphaDataModifiedWorld += (pos, size) =>
                {
                    Debug.DrawLine(pos, pos + (Vector2.right * size.x / 2f), Color.magenta, 5f);
                    Debug.DrawLine(pos, pos + (Vector2.up * size.y / 2f), Color.yellow, 5f);

                    RaiseOnTerrainChanged(pos, size.x);
                };
            }

            // Raised once after hooking so listeners can react to the newly spawned map.
            RaiseOnTerrainChanged(Vector2.zero, 0);
        }

        private void OnDestroy()
        {
            if (!App.Closing)
            {
                Singletons.Remove<TerrainManager>();
            }
        }

        public void OnClear()
        {
        }
    }
}
