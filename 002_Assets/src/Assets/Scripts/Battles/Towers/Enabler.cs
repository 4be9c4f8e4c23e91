/*
 * Puts configured objects into fixed active states when the entity dies and holds them there
 * afterwards. Once dead, SetActive ignores requests for any object listed in activeOnDeath, while
 * other objects still toggle normally. Health comes from the override if assigned, otherwise from
 * this object's HealthProxy.
 */
using Assets.Scripts.Battles.Entities.Healths;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Towers
{
    [System.Serializable]
    public partial class ActiveEntry
    {
        public bool Active;
        public GameObject GameObject;
    }

    public class Enabler : DJBehaviour
    {
        public void SetActive(GameObject go, bool active)
        {
            foreach (var entry in activeOnDeath)
            {
                // Before death enforceOnDeath is false, so every request passes through.
                if (entry.GameObject == go && enforceOnDeath)
                {
                    return;
                }
            }

            go.SetActive(active);
        }

        [SerializeField] private HealthProxy healthProxyOverride;

        [SerializeField] private ActiveEntry[] activeOnDeath;

        private bool enforceOnDeath;

        private void Start()
        {
            var health = healthProxyOverride == null ? GetComponent<HealthProxy>() : healthProxyOverride;
            health.Origin.OnDeath.Add(() =>
            {
                enforceOnDeath = true;
                foreach (var entry in activeOnDeath)
                {
                    entry.GameObject.SetActive(entry.Active);
                }
            });
        }
    }
}
