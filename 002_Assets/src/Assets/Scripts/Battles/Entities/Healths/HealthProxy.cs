/*
 * Proxy for Health; users reach the Health through its Origin.
 */
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.ComponentFiltering;

namespace Assets.Scripts.Battles.Entities.Healths {
    public class HealthProxy : ComponentProxy<Health> {
    }
}
