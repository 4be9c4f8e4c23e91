/*
 * Holds a serialized reference of type T and exposes it for reading and writing through Origin. A
 * concrete subclass must fix T before Unity can attach it as a component.
 */
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Utilities
{
    public class ComponentProxy<T> : DJBehaviour
    {
        [SerializeField]
        private T origin;

        public T Origin
        {
            get
            {
                return origin;
            }

            set
            {
                origin = value;
            }
        }
    }
}
