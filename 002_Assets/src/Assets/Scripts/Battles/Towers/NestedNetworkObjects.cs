using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles.Towers
{
    /// <summary>
    /// Because Unity UNet's behavior is odd about networked child objects. If you parent a networked object (say a missile) 
    /// to another networked object (say a tower), when you destroy the parent the child gets destroyed too - even if the child
    /// has already been unparented without its knowledge.
    /// </summary>
    public partial class NestedNetworkObjects : DJBehaviour
    {
        [SerializeField]
        private GameObject[] objects;

        /// <summary>
        /// Returns the serialized array itself, so changes made by callers alter this component's
        /// list.
        /// </summary>
        public GameObject[] Objects
        {
            get { return objects; }
        }
    }
}
