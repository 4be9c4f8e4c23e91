using UnityEngine;

namespace ZALNOZA.ZALROVIO.Internal.Generated
{
    // These CompilerHints classes are solely here to increase the likelihood of
    // UnityEngine.PreserveBuildProcessor including a predator's required methods
    // where the predator (generated delay adapters) are never referenced
    // anywhere by our code but rather only instantiated by reflection and e.g.
    // UnityEngine.JsonUtility.FromJsonOverwrite().
    static class CompilerHints1
    {
        /// <summary>
        /// Nothing in this class calls this private method; each new expression only puts that
        /// closed generic type into compiled code so it is kept for these type arguments.
        /// </summary>
        private static void Hint()
        {
            // Object here is UnityEngine.Object, because System is not imported.
            var a = new DelayedActionAdapter<Object>();
            var b = new DelayedActionAdapter<bool>();
            var c = new DelayedActionAdapter<string>();
            var d = new DelayedActionAdapter<int>();
            var e = new DelayedActionAdapter<float>();
            var f = new DelayedActionAdapter<Vector2>();
            var g = new DelayedActionAdapter<Vector3>();
            var h = new DelayedActionAdapter<Vector4>();
            var i = new DelayedActionAdapter<Color>();
            var j = new DelayedActionAdapter<Quaternion>();
            var k = new DelayedActionAdapter<Object>();
        }
    }
}
