/*
 * Registers itself as a singleton and turns variable frame time into fixed-size steps.
 * CurrentFixedDt is fixedDeltaTime scaled by timeScale, and it is static so other code can read
 * the current step.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Battles;
using RalneVia;
using RalneVia.SingletonSystem;
using RalneVia.Utils;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Scripts.Utilities {
    public class FramerateManager : DJBehaviour, Singleton {
        private float acc;
        public static float CurrentFixedDt;

        public event Action<float> OnPhysicsStep;

        private void Update() {
            CurrentFixedDt = Time.fixedDeltaTime * Time.timeScale;

            acc += Time.deltaTime;
            // Fires OnPhysicsStep once per whole step and carries the remainder forward. For
            // example, a 0.02 step with 0.05 accumulated fires twice and keeps 0.01.
            while (acc >= CurrentFixedDt) {
                OnPhysicsStep.Fire(CurrentFixedDt);
                acc -= CurrentFixedDt;
            }
        }

        protected override void Awake() {
            base.Awake();

            Singletons.Register<FramerateManager>(this);
        }

        private void OnDestroy() {
            if (App.Closing) {
                return;
            }
            Singletons.Remove<FramerateManager>();
        }
    }


}
