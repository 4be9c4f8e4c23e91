/*
 * Sets X and Y scale once at Start in proportion to screen height: scaleFactor 0.001 at 1080
 * pixels gives 1.08, and Z stays 1.
 */
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.UI.Tutorial
{
    public class HandScaler : DJBehaviour
    {
        [SerializeField]
        private float scaleFactor = 1;

        private void Start()
        {
            UpdateScale();
        }

        private void UpdateScale()
        {
            float scale = scaleFactor * Screen.height;
            var newScale = new Vector3(scale, scale, 1);
            transform.localScale = newScale;
        }
    }
}
