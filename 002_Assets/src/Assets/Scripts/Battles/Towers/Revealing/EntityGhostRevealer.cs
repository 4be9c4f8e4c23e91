/*
 * On the server only, waits the configured delay after the build timer reports the entity placed,
 * then asks the EntityRevealer to reveal it; clients never start the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RalneVia;
using RalneVia.Utils;

namespace Assets.Scripts.Battles.Towers.Revealing
{
    public class EntityGhostRevealer : DJBehaviour
    {
        [SerializeField]
        private float delay;

        [ComponentRef]
        private EntityRevealer revealer;
        [ComponentRef]
        private BuildTimer builder;



        private void Start()
        {
            if(UnityEngine.Networking.NetworkServer.active)
                builder.OnAfterPlaced.Event += () => StartCoroutine(Reveal());
        }

        IEnumerator Reveal()
        {
            yield return new WaitForSeconds(delay);
            revealer.Reveal();
        }
    }
}
