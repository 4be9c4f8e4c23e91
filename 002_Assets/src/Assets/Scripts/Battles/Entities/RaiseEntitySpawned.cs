/*
 * Reports an entity's life stages to the global spawner, with dropped raised in Start. Without a
 * build timer, spawned is raised at once in OnEnable; with one, placed and spawned come from the
 * timer's events.
 */
using Assets.Scripts.Battles.Players;
using Assets.Scripts.Battles.Towers;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Entities {
    public partial class RaiseEntitySpawned : DJBehaviour {
        public GameObject Player { get; set; }

        [SingletonRef]
        GlobalEntitySpawner spawner;

        [OptionalRef]
        BuildTimer build;

        void Start() {
            spawner.RaiseOnEntityDropped(gameObject);
        }

        void OnPlaced() {
            spawner.RaiseOnEntityPlaced(gameObject);

        }

        void OnBuilt() {
            spawner.RaiseOnEntitySpawned(gameObject);

            // Player is set from outside; when present, its EntitySpawner is told as well.
            if (Player) {
                Player.GetComponent<EntitySpawner>().RaiseOnSpawned(gameObject);
            }
        }

        void OnEnable() {
            if (build != null) {
                build.OnAfterPlaced.Event += OnPlaced;
                build.OnBuiltBothOneTime.Event += OnBuilt;
            } else {
                // OnEnable runs before Start, so for these entities spawned is reported before
                // dropped, and again on every re-enable.
                spawner.RaiseOnEntitySpawned(gameObject);
            }
        }

        void OnDisable() {
            if (build != null) {
                build.OnAfterPlaced.Event -= OnPlaced;
                build.OnBuiltBothOneTime.Event -= OnBuilt;
            }
        }
    }
}
