using UnityEngine;

namespace ZALNOZA.ZALROVIO.Internal.Generated
{
    // These CompilerHints classes are solely here to increase the likelihood of
    // UnityEngine.PreserveBuildProcessor including a predator's required methods
    // where the predator (generated delay cached adapters) are never referenced
    // anywhere by our code but rather only instantiated by reflection and e.g.
    // UnityEngine.JsonUtility.FromJsonOverwrite().
    static class CompilerHints2
    {
        /// <summary>
        /// Nothing in this class calls this private method; building each closed type here lets the
        /// build keep DelayedCachedActionAdapter for these type arguments.
        /// </summary>
        private static void Hint()
        {
            // Object resolves to UnityEngine.Object, since System is not imported.
            var a = new DelayedCachedActionAdapter<Object>();
            var b = new DelayedCachedActionAdapter<bool>();
            var c = new DelayedCachedActionAdapter<string>();
            var d = new DelayedCachedActionAdapter<int>();
            var e = new DelayedCachedActionAdapter<float>();
            var f = new DelayedCachedActionAdapter<Vector2>();
            var g = new DelayedCachedActionAdapter<Vector3>();
            var h = new DelayedCachedActionAdapter<Vector4>();
            var i = new DelayedCachedActionAdapter<Color>();
            var j = new DelayedCachedActionAdapter<Quaternion>();
            var k = new DelayedCachedActionAdapter<Object>();
        }
    }
}
