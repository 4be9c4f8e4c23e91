/*
 * Draws a laser for a shooting tower. On the server, Start subscribes to the ShootAbility event;
 * each shot is forwarded to clients by RPC and simulated locally. The simulation turns off the
 * missile's own physics step, waits a frame, then replays its path through MissileDrawer. Each
 * jump in the path starts a new LineRenderer, and the sampled points are copied into the
 * renderers.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Battles.Entities;
using Assets.Scripts.Battles.Towers.Missiles;
using Assets.Scripts.Utilities;
using UnityEngine;
using RalneVia;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Towers.Abilities
{
    public class LaserAbility : DJNetworkBehaviour
    {
        [SerializeField]
        private int laserLength = 250;
        [SerializeField]
        private LineRenderer[] lines;

        public EmptyEvent OnActivate;
        public EmptyEvent OnShoot;

        [ComponentRef]
        private ShootAbility shoot;

        /// <summary>
        /// One point buffer per LineRenderer, each sized laserLength, with counts holding how many
        /// points of each are used.
        /// </summary>
        private Vector3[][] samples;
        private int[] counts;
        private int curLine;
        private int curSample;

        private void OnShootNew(GameObject go)
        {
            if (NetworkServer.active)
            {
                RpcOnShootNew(go);
            }
            StartCoroutine(SimulateLaser(go));
        }

        [ClientRpc]
        private void RpcOnShootNew(GameObject go)
        {
            OnShootNew(go);
        }

        /// <summary>
        /// Appends a sampled point to the current line. A jump moves to the next line and restarts
        /// its point index, so the path breaks into separate renderers.
        /// </summary>
        void SampleCallback(int sample, Vector2 position, bool jump, List<RaycastHit2D> hits)
        {
            if (jump)
            {
                curSample = 0;
                curLine++;
            }
            counts[curLine]++;
            samples[curLine][curSample] = position;
            curSample++;
        }

        private IEnumerator SimulateLaser(GameObject go)
        {
            var step = go.GetComponent<LocalPhysicsStep>();
            // The missile's LocalPhysicsStep is disabled so its path is drawn from the simulation
            // instead of advanced by that component.
            step.enabled = false;

            yield return null;
            curLine = 0;
            curSample = 0;
            // Counters are reset because the buffers are reused for every shot.
            for (int i = 0; i < counts.Length; i++)
            {
                counts[i] = 0;
            }

            var drawer = go.GetComponent<MissileDrawer>();
            // Simulates laserLength steps, each one fixed-timestep frame scaled by timeScale.
            drawer.Simulate(laserLength, Time.fixedDeltaTime * Time.timeScale, SampleCallback);
            for (int i = 0; i < samples.Length; i++)
            {
                // positionCount limits each renderer to the points filled this shot, even though
                // the whole buffer is passed in.
                lines[i].positionCount = counts[i];
                lines[i].SetPositions(samples[i]);
            }

            OnShoot.Invoke();
        }

        private void Start()
        {
            samples = new Vector3[lines.Length][];
            counts = new int[lines.Length];
            for (int i = 0; i < samples.Length; i++)
            {
                samples[i] = new Vector3[laserLength];
            }
            if (NetworkServer.active)
            {
                shoot.OnShoot += OnShootNew;
            }
        }
    }

}
