using UnityEngine;

namespace Assets.Scripts.Utilities.Evaluators
{
    /// <summary>
    /// Reads the transform data of an object reference: a Transform, a GameObject, or a component on one.
    /// </summary>
    public static class TransformEvaluator
    {
        /// <summary>
        /// Accepts a Transform, GameObject or Component; any other type throws on the cast, and
        /// null throws when reading transform.
        /// </summary>
        public static VTransform VEvaluate(Object target)
        {
            Transform transform = target as Transform;
            if (transform == null)
            {
                GameObject go = target as GameObject;
                transform = go != null ? go.transform : ((Component)target).transform;
            }

            return new VTransform(transform);
        }
    }
}
