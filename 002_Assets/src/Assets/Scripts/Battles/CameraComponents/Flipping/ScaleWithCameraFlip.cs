/*
 * Mirrors this object's local scale when the camera flip event reports true. The x and z flags
 * choose which axes are negated, so with both off nothing changes. A false report does nothing,
 * and the scale is not restored later.
 */
namespace Assets.Scripts.Battles.CameraComponents.Flipping
{
    using RalneVia;
    using UnityEngine;

    public class ScaleWithCameraFlip : DJBehaviour
    {
        /// <summary>
        /// For most things, we want flipping on the X axis (Z is facing the camera)
        /// </summary>
        [SerializeField]
        private bool z = false;

        [SerializeField]
        private bool x = true;

        protected override void Awake()
        {
            base.Awake();

            CameraFlipSetting.OnFlipSet += flip =>
            {
                if (flip)
                {
                    Vector3 localScale = this.transform.localScale;

                    if (this.x)
                    {
                        // Negates the current value rather than setting -1, so any existing scale
                        // size is kept.
                        localScale.x *= -1;
                    }

                    if (this.z)
                    {
                        localScale.z *= -1;
                    }

                    this.transform.localScale = localScale;
                }
            };
        }
    }
}
