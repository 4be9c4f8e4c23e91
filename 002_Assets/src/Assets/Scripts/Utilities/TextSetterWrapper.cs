/*
 * Exposes the serialized LocalizedTextSetter reference read-only so other code can reach it
 * through this component.
 */
namespace Assets.Scripts.Utilities
{
    using RalneVia;
    using UnityEngine;
    using Assets.External.Localization.Scripts.Localization.Components;

    public class TextSetterWrapper : DJBehaviour
    {
        [SerializeField] private LocalizedTextSetter textSetter;

        public LocalizedTextSetter TextSetter
        {
            get
            {
                return this.textSetter;
            }
        }
    } 
}
