using UnityEngine;

namespace Assets.Scripts.Utilities.Evaluators
{
    /// <summary>
    /// A component that stands for another object, such as a proxy of an entity, and gives the object it stands for.
    /// </summary>
    public interface IGameObject
    {
        /// <summary>
        /// The object stood for, which may differ from this component's own GameObject.
        /// </summary>
        GameObject GameObject { get; }
    }
}
