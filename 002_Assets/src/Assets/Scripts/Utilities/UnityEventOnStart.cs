/*
 * Invokes the inspector-wired OnStart event once, when Unity calls Start.
 */
namespace Assets.Scripts.Utilities
{
    using RalneVia;
    using UnityEngine.Events;

    public class UnityEventOnStart : DJBehaviour
    {
        public UnityEvent OnStart;
        private void Start()
        {
            this.OnStart.Invoke();
        }
    } 
}
