/*
 * Turns this object 180 degrees around the y axis and mirrors its local z position when the camera
 * flip event reports true. A false report leaves the transform untouched.
 */
namespace Assets.Scripts.Battles.CameraComponents.Flipping
{
    using RalneVia;
    using UnityEngine;

    public class PivotWithCameraFlip : DJBehaviour
    {
        protected override void Awake()
        {
            base.Awake();

            CameraFlipSetting.OnFlipSet.Event += flipped =>
            {
                if (flipped)
                {
                    Vector3 euler = this.transform.eulerAngles;
                    Vector3 pos = this.transform.localPosition;

                    pos.z *= -1;
                    euler.y += 180;

                    this.transform.eulerAngles = euler;
                    this.transform.localPosition = pos;
                }
            };
        }
    }
}
