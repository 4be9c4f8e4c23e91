/*
 * Asset holding camera settings whose three zoom levels are scaled by the screen aspect ratio each
 * time they are read. Only the vertical offset is returned unchanged.
 */
namespace Assets.Scripts.Battles.CameraComponents
{
    using Assets.Scripts.Utilities;
    using UnityEngine;

    [CreateAssetMenu(fileName = "CameraData", menuName = "Data/CameraData")]
    public class CameraData : DJScriptableObject
    {
        [SerializeField]
        private float cameraRootVerticalOffsetAtStart;

        [SerializeField]
        private float normalZoomLevel = 9f;

        [SerializeField]
        private float zoomOutLevel = 12f;

        [SerializeField]
        private float entranceSequenceZoomLevel = 13f;

        public float CameraRootVerticalOffsetAtStart
        {
            get { return this.cameraRootVerticalOffsetAtStart; }
        }

        public float NormalZoomLevel
        {
            // Scales by height over width, so a portrait screen gets a larger orthographic size
            // than a landscape one. For example, at 1920x1080 the default 9 becomes 9 * 0.5625 =
            // 5.0625.
            get { return this.normalZoomLevel * ((float)Screen.height / Screen.width); }
        }

        public float ZoomOutLevel
        {
            get { return this.zoomOutLevel * ((float)Screen.height / Screen.width); }
        }

        public float EntranceSequenceZoomLevel
        {
            get { return this.entranceSequenceZoomLevel * ((float)Screen.height / Screen.width); }
        }
    }
}
