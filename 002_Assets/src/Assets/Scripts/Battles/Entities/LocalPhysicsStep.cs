/*
 * While enabled, relays the global framerate manager's physics step to per-entity listeners,
 * logging any exception with the object's name instead of letting it reach the manager.
 */
using System;
using Assets.Scripts.Utilities;
using RalneVia;
using RalneVia.Utils;

namespace Assets.Scripts.Battles.Entities {
    public class LocalPhysicsStep : DJBehaviour {
        public DJEvent<float> OnPhysicsStep = new DJEvent<float>();

        FramerateManager framerate;

        public void RaiseOnPhysicsStep(float dt) {
            try {
                OnPhysicsStep.Fire(dt);
            } catch (Exception e) {
                LogError("Exception in physics step for %\n%", name, e);
            }
        }

        void OnEnable() {
            // The manager is fetched once and reused on later enables.
            if (framerate == null) {
                framerate = Singletons.Get<FramerateManager>();
            }

            framerate.OnPhysicsStep += RaiseOnPhysicsStep;
        }
        void OnDisable() {
            framerate.OnPhysicsStep -= RaiseOnPhysicsStep;

        }
    }
}
