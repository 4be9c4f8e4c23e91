using UnityEngine;

namespace ZALNOZA.ZALROVIO.Internal.Generated
{
    // These CompilerHints classes are solely here to increase the likelihood of
    // UnityEngine.PreserveBuildProcessor including a predator's required methods
    // where the predator (generated adapters) are never referenced anywhere by
    // our code but rather only instantiated by reflection and e.g.
    // UnityEngine.JsonUtility.FromJsonOverwrite().
    static class CompilerHints3
    {
        /// <summary>
        /// Private and uncalled within its class; the body exists only so each closed ActionAdapter
        /// type below appears in compiled code.
        /// </summary>
        private static void Hint()
        {
            // Object here is UnityEngine.Object because System is not imported.
            var a = new ActionAdapter<Object>();
            var b = new ActionAdapter<bool>();
            var c = new ActionAdapter<string>();
            var d = new ActionAdapter<int>();
            var e = new ActionAdapter<float>();
            var f = new ActionAdapter<Vector2>();
            var g = new ActionAdapter<Vector3>();
            var h = new ActionAdapter<Vector4>();
            var i = new ActionAdapter<Color>();
            var j = new ActionAdapter<Quaternion>();
            var k = new ActionAdapter<Object>();
        }
    }
}
