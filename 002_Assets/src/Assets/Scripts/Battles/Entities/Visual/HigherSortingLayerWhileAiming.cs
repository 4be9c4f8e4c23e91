/*
 * Moves the listed bootstrapped towers onto a separate sorting layer while the Aimer shows its
 * arc, and moves them back when it stops. OnEnable subscribes OnPressed to the arc event, and
 * OnDisable removes it. Each call renames the layer of the first SortingGroup found under every
 * registered tower.
 */
using Assets.Scripts.Battles.Entities.Bootstrapping;
using Assets.Scripts.Battles.Entities.Bootstrapping.Data;
using Assets.Scripts.Battles.Towers;
using RalneVia;
using RalneVia.Utils;
using UnityEngine;
using UnityEngine.Rendering;

namespace Assets.Scripts.Battles.Entities.Visual {
    public class HigherSortingLayerWhileAiming : DJBehaviour {

        [SerializeField]
        private BootstrapId[] bootstrapIds;

        [ComponentRef]
        private Bootstrapper boot = null;
        
        [ComponentRef]
        private Aimer aimer = null;

        [SerializeField]
        private string selectedTowerLayerName  = "TowerSelected";
        [SerializeField]
        private string defaultLayerName = "Default";

        private void OnPressed(bool pressed)
        {
            foreach (var id in bootstrapIds)
            {
                var tower = boot.TryGet(id);
                // Ids that TryGet cannot resolve are skipped rather than failing.
                if (tower == null) continue;

                var sortGroup = tower.GetComponentInChildren<SortingGroup>();
                // When pressed is false, the layer becomes the configured default name, not
                // whatever layer the group had before.
                if (pressed) sortGroup.sortingLayerName = selectedTowerLayerName;
                else sortGroup.sortingLayerName = defaultLayerName;

            }
        }

        void OnEnable()
        {
            aimer.OnShowArc += OnPressed;
        }

        void OnDisable()
        {
            aimer.OnShowArc -= OnPressed;
        }
    }
}
