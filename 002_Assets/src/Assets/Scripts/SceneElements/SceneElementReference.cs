using System;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.Activating;

using UnityEngine;

namespace Assets.Scripts.SceneElements
{
    /// <summary>
    /// The asset instance is the key in SceneElements; the GameObject behind it is resolved at
    /// runtime.
    /// </summary>
    [CreateAssetMenu(menuName = "Data/Scene Element Reference")]
    public class SceneElementReference : DJScriptableObject, IActivatablePointer
    {
        /// <summary>
        /// The requestor is ignored; the result is whatever is registered for this reference now,
        /// or null.
        /// </summary>
        public object Get(object requestor)
        {
            return SceneElements.Get(this);
        }

        /// <summary>
        /// Calls back with the scene element once it is registered (at once if it already is)
        /// </summary>
        public void Depend(Action<GameObject> callback)
        {
            SceneElements.Depend(this, callback);
        }
    }

}
