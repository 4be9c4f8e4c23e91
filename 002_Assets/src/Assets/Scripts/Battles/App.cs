/*
 * Keeps two static values: Closing, set when the application quits, and PixelsPerUnit, read from
 * the main camera cached in Awake.
 */
using RalneVia.Utils;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.Battles
{
    public class App : DJBehaviour
    {
        public static bool Closing { get; private set; }
        private static Camera sceneCamera;
        private void OnApplicationQuit()
        {
            Closing = true;
        }

        public static float PixelsPerUnit
        {
            // Orthographic size is half the view height in units, so 1080 pixels over a size of 5
            // gives 1080 / (5 * 2) = 108.
            get { return Screen.height / (sceneCamera.orthographicSize * 2); }
        }

        protected override void Awake()
        {
            base.Awake();
            sceneCamera = Camera.main;
        }
    }
}
