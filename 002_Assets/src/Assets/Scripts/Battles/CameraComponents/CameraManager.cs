/*
 * Singleton entry point to the battle camera. In Awake it caches the ScreenShake, CameraLerp and
 * CameraZoom components found on the assigned camera, so other code reaches them through one
 * registered object.
 */
namespace Assets.Scripts.Battles.CameraComponents
{
    using Assets.Scripts.Battles.Effects;
    using RalneVia;
    using RalneVia.SingletonSystem;
    using UnityEngine;

    public class CameraManager : DJBehaviour, Singleton
    {
        [SerializeField]
        private Camera cam;

        public Camera Camera
        {
            get { return this.cam; }
        }

        public ScreenShake ScreenShake { get; private set; }

        public CameraLerp CameraLerp { get; private set; }

        public CameraZoom CameraZoom { get; private set; }

        protected override void Awake()
        {
            base.Awake();

            // Each lookup needs the component to sit on the same GameObject as cam, or the
            // property stays null.
            this.ScreenShake = cam.GetComponent<ScreenShake>();
            this.CameraLerp = cam.GetComponent<CameraLerp>();
            this.CameraZoom = cam.GetComponent<CameraZoom>();
            
            this.Singletons.Register(this);
        }

        private void OnDestroy()
        {
            // Removal is skipped while the app is closing.
            if (App.Closing == false)
            {
                this.Singletons.Remove<CameraManager>();
            }
        }
    }
}
