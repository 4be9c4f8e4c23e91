/*
 * Inspector-callable helpers that flip, set or clear this GameObject's own active state; Toggle
 * reads activeSelf, not the hierarchy.
 */
namespace Assets.Scripts.Utilities
{
    using RalneVia;
    using UnityEngine;

    public class ToggleActive : DJBehaviour
    {
        public void Toggle()
        {
            this.gameObject.SetActive(!this.gameObject.activeSelf);
        }

        public void Enable()
        {
            this.gameObject.SetActive(true);
        }

        public void Disable()
        {
            this.gameObject.SetActive(false);
        }
    } 
}
