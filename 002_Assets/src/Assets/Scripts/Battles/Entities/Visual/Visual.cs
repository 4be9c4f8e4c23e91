using Assets.Scripts.Battles.Entities.Bootstrapping;
using Assets.Scripts.Battles.Entities.Bootstrapping.Data;
using Assets.Scripts.Utilities.ComponentFiltering;
using RalneVia;
using RalneVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Battles.Entities.Visual
{
    /** The Base Visual class for other visuals to inherit from.
     * We separate this into its own class to avoid name clashes when adding components.
     */
    [DisplayTag]
    public partial class Visual : DJBehaviour, IBootstrappable
    {
        [SerializeField] private GameObject visualPrefab;

        [SerializeField] protected BootstrapId visualId = null;


        /// <summary>
        /// The prefab becomes a child that keeps its local transform. It is registered under
        /// visualId so other components can look it up by that id.
        /// </summary>
        public void Bootstrap(Bootstrapper boot)
        {
            var visualInstance = Instantiate(visualPrefab, transform, false);
            boot.Register(visualId, visualInstance);
        }
    }
}
