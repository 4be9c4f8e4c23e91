/*
 * Attaches a copy of an effect prefab to target objects and mirrors each call to clients. A
 * server-side call sends a ClientRpc that re-enters the same public method on every client. Each
 * target gets at most one effect from this component, because targets are remembered in
 * affectedObjects and are removed neither by DestroyAllEffects nor when a timed effect expires.
 * Only untimed effects are kept in activeEffects, so DestroyAllEffects removes only those.
 */
using System.Collections.Generic;
using Assets.Scripts.Battles.Entities.Bootstrapping;
using Assets.Scripts.Battles.Entities.Bootstrapping.Data;
using Assets.Scripts.Battles.Towers;
using RalneVia;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Scripts.Battles.Spells
{
    public partial class AddEffectToGameObject : DJNetworkBehaviour
    {
        [SerializeField]
        private GameObject effectPrefab;
        [SerializeField]
        private BootstrapId parentId;
        [SerializeField, Header("If spine")]
        private bool isSpine;
        [SerializeField, Header("If sprite")]
        private Sprite effectSprite;
        [SerializeField]
        private Color color;
        [SerializeField]
        private float radius = 1f;

        private List<GameObject> activeEffects = new List<GameObject>();
        private List<GameObject> affectedObjects = new List<GameObject>();

        public void AddEffect(GameObject go)
        {   
            // Make sure we don't stack effects
            if (affectedObjects.Contains(go))
            {
                return;
            }
            affectedObjects.Add(go);

            if (NetworkServer.active)
            {
                RpcAddEffect(go);
            }
            // The server also builds its own copy after sending the RPC.
            var newEffect = AddEffectCommon(go);
            activeEffects.Add(newEffect);
        }

        [ClientRpc]
        private void RpcAddEffect(GameObject go)
        {
            AddEffect(go);
        }

        public void AddEffectTimed(GameObject go, float duration)
        {
            // Make sure we don't stack effects
            if (affectedObjects.Contains(go))
            {
                return;
            }
            affectedObjects.Add(go);

            if (NetworkServer.active)
            {
                RpcAddEffectTimed(go, duration);
            }
            var newEffect = AddEffectCommon(go);
            // Unity destroys timed effects after the duration. They never enter activeEffects.
            Destroy(newEffect, duration);
        }

        [ClientRpc]
        private void RpcAddEffectTimed(GameObject go, float duration)
        {
            AddEffectTimed(go, duration);
        }

        private GameObject AddEffectCommon(GameObject go)
        {
            // The target must have a Bootstrapper that resolves parentId to a child. Passing false
            // keeps the prefab's local position, rotation and scale under that parent.
            var newEffect = Instantiate(effectPrefab, go.GetComponent<Bootstrapper>().Get(parentId).transform, false);
            
            if (!isSpine)
            {
                var spriteRenderer = newEffect.GetComponent<SpriteRenderer>();
                if (spriteRenderer != null)
                {
                    spriteRenderer.color = color;
                    spriteRenderer.sprite = effectSprite;
                }

                // The scale is uniform. For example, a radius of 2 makes the effect twice the
                // prefab's unit size.
                newEffect.transform.localScale = Vector3.one * radius;
            }
            else if (isSpine)
            {
                // Spine effects are not tinted or scaled. They are shifted by the negative of the
                // target's BuildingOffset collider radius vector, so the target needs that
                // component.
                newEffect.transform.localPosition = -go.GetComponent<BuildingOffset>().ColliderRadiusVector;
            }

            return newEffect;
        }

        public void DestroyAllEffects()
        {
            if (NetworkServer.active)
            {
                RpcDestroyAllEffects();
            }

            foreach (var effect in activeEffects)
            {
                // An effect can already be gone, for example when its parent object was destroyed.
                // Unity's null check skips it, and the list is left as it is.
                if (effect)
                {
                    Destroy(effect);
                }
            }
        }

        [ClientRpc]
        private void RpcDestroyAllEffects()
        {
            DestroyAllEffects();
        }
    }
}
