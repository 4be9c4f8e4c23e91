/*
 * Per-frame smoothing of the camera toward TargetPosition, with ShakeOffset added on top. It is
 * registered as a singleton for the object's lifetime.
 */
namespace Assets.Scripts.Battles.CameraComponents
{
    using RalneVia;
    using RalneVia.SingletonSystem;
    using UnityEngine;

    public partial class CameraLerp : DJBehaviour, Singleton
    {
        [SerializeField]
        private float lerpSpeed;

        public Vector2 TargetPosition { get; set; }

        public Vector2 ShakeOffset { get; set; }

        private void LateUpdate()
        {
            // The shake is added after the lerp, so it is not smoothed. Because the result is
            // written back to localPosition, the next frame lerps from the shaken position.
            Vector3 newPosition = Vector3.Lerp(this.transform.localPosition, (Vector3)TargetPosition, this.lerpSpeed * Time.deltaTime) + (Vector3)ShakeOffset;
            this.transform.localPosition = newPosition;
        }

        public void SnapToTarget()
        {
            // Jumps straight to the target and does not add ShakeOffset.
            this.transform.localPosition = (Vector3)TargetPosition;
        }

        protected override void Awake()
        {
            base.Awake();
            
            this.Singletons.Register(this);
        }

        private void OnDestroy()
        {
            this.Singletons.Remove<CameraLerp>();
        }
    }
}
