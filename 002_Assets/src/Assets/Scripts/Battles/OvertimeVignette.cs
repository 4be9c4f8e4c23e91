/*
 * Tints every child sprite with the overtime colour when the match goes to overtime, and restores
 * the default colour when the match ends, whichever team wins.
 */
using Assets.Scripts.Battles.Teams;
using RalneVia;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Scripts.Battles
{
    public class OvertimeVignette : DJBehaviour
    {
        private SpriteRenderer[] sprites;

        [SerializeField, FormerlySerializedAs("color")]
        private Color overtimeColor = Color.red;

        [SerializeField] private Color defaultColor = Color.black;

        protected override void Awake()
        {
            base.Awake();
            // Renderers are collected once here, so children added later are never recoloured.
            sprites = GetComponentsInChildren<SpriteRenderer>();
        }

        private void Start()
        {
            Singletons.Depend<GameLifeCycle>(lc => lc.OnMatchOvertime += OnOvertime);
            // Both handlers are subscribed once the GameLifeCycle singleton is available.
            Singletons.Depend<GameLifeCycle>(lc => lc.OnMatchEnd += OnMatchEnd);
        }

        private void OnOvertime()
        {
            foreach (SpriteRenderer sprite in sprites)
            {
                sprite.color = overtimeColor;
            }
        }

        private void OnMatchEnd(TeamID team)
        {
            foreach (SpriteRenderer sprite in sprites)
            {
                sprite.color = defaultColor;
            }
        }
    }
}
