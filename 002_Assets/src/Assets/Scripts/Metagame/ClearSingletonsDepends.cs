/*
 * Calls the singleton registry's ClearDepends as soon as this component awakes.
 */
using RalneVia;

namespace Assets.Scripts.Metagame
{
    public class ClearSingletonsDepends : DJBehaviour
    {
        protected override void Awake()
        {
            base.Awake();
            Singletons.ClearDepends();
        }
    }
}
